using System;

namespace YACEAutomation
{
	/// <summary>
	/// Message formats
	/// </summary>
	[Serializable]
	public enum MessageFormat
	{
		Info,
		Warning,
		Error
	}

	/// <summary>
	/// Choose message grpahics
	/// </summary>
	[Serializable]
	public enum MessageChoose
	{
		Ok,
		YesNo,
		OkCancel
	}

	/// <summary>
	/// Message result
	/// </summary>
	[Serializable]
	public enum MessageResult
	{
		None,
		Ok,
		Yes,
		No,
		Cancel,
		Ignored
	}

	/// <summary>
	/// Speed mode
	/// </summary>
	[Serializable]
	public enum Speed
	{
		Normal,
		Maximum,
		Half,
		Quarter,
		Tens
	}

	/// <summary>
	/// Joysticksturkturen
	/// </summary>
	[Serializable]
	[Flags]
	public enum JoystickContact
	{
		JoystickNone = 0,
		/// <summary>
		/// Each contact is its own bit, so states combine; Up plus Fire is 0x11.
		/// </summary>
		JoystickUp = 0x01,
		JoystickDown = 0x02,
		JoystickLeft = 0x04,
		JoystickRight = 0x08,
		JoystickFire = 0x10
	}

	/// <summary>
	/// Joystick port
	/// </summary>
	[Serializable]
	public enum JoystickPort
	{
		/// <summary>
		/// Numbering starts at 1, so 0, the default value of this enum, names no port.
		/// </summary>
		Port1 = 1,
		Port2 = 2
	}
}

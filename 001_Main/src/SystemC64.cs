using System;

namespace YACEAutomation
{
	/// <summary>
	/// C64 class
	/// </summary>
	[ScriptElement("Commodore 64"), Serializable]
	public class SystemC64 : SystemBase
	{
		/// <summary>
		/// Kept alongside the base's EmulationSystem reference because the C64-only calls below
		/// need the Computer type. Like the base fields, it is not serialized.
		/// </summary>
		[NonSerialized]
		private YACERuntime.Computer m_computer;

		/// <summary>
		/// C64 constructor
		/// </summary>
		/// <param name="computer">Reference to the computer</param>
		public SystemC64(YACERuntime.Computer computer) :
			base(computer)
		{
			// The same object is passed to the base constructor, so Computer must be usable as an
			// EmulationSystem.
			m_computer = computer;
		}

		/// <summary>
		/// Sends keystrokes equivalent ascii text to the C64s keyboard buffer
		/// </summary>
		/// <remarks>
		/// Currently, these chars are not supported:
		/// Home, Clear, Insert, Delete, STOP, Editmode, Cursors,
		/// Function keys, RunStop, Restore and Commodore key
		/// </remarks>
		/// <param name="asciiText">C64 text with line breaks</param>
		[ScriptElementCode("C64.sendText(\"{0}\");", "RUN\\n|LOAD\"*\",8,1\\n|LOAD\"$\",8\\n")]
		[ScriptElement("Send simulated keystrokes to the keyboard")]
		[ScriptElementParam("asciiText", "ASCII Text")]
		public void sendText(string asciiText)
		{
			// send to computer
			m_computer.sendAsciiText(asciiText);
		}

		/// <summary>
		/// Pushes key down
		/// </summary>
		[ScriptElementCode("C64.setKeyboard(0x4002); // E")]
		[ScriptElement("Pushes key down")]
		[ScriptElementParam("code", "Keyboardcode")]
		public void setKeyboard(uint code)
		{
			// Press and release share one Computer call and differ only in the flag. A key stays
			// down until releaseKeyboard is called with the same code.
			m_computer.setKeyboard(true, code);
		}

		/// <summary>
		/// Releases down key
		/// </summary>
		[ScriptElementCode("C64.releaseKeyboard(0x4002);")]
		[ScriptElement("Releases key up")]
		[ScriptElementParam("code", "Keyboardcode")]
		public void releaseKeyboard(uint code)
		{
			m_computer.setKeyboard(false, code);
		}

		/// <summary>
		/// Sets Joysticks contacts
		/// </summary>
		/// <param name="port">Port1 or Port2</param>
		/// <param name="joystick">Joystick contacts, you can join the contacts with the "|" operator</param>
		[ScriptElementCode("C64.setJoystick(JoystickPort.{0}, JoystickContact.JoystickLeft|JoystickContact.JoystickRight);", "Port1|Port2")]
		[ScriptElement("Set Joystick contacts")]
		[ScriptElementParam("port", "JoystickPort.Port1, Port2")]
		[ScriptElementParam("joystick", "JoystickContact.JoystickLeft, JoystickRight, JoystickUp, JoystickDown, JoystickFire")]
		public void setJoystick(JoystickPort port, JoystickContact joystick)
		{
			// Both casts go by numeric value, so JoystickPort and JoystickContact must keep the
			// same values and bit flags as the runtime's port numbers and Joystick enum.
			m_computer.setJoystick((int)port, (YACERuntime.Joystick)joystick);
		}

		/// <summary>
		/// Releases Joystick
		/// </summary>
		/// <param name="port">Port1 or Port2</param>
		/// <param name="joystick">Joystick contacts, you can join the contacts with the "|" operator</param>
		[ScriptElementCode("C64.releaseJoystick(JoystickPort.{0}, JoystickContact.JoystickLeft|JoystickContact.JoystickRight);", "Port1|Port2")]
		[ScriptElement("Release Joystick contacts")]
		[ScriptElementParam("port", "JoystickPort.Port1, Port2")]
		[ScriptElementParam("joystick", "JoystickContact.JoystickLeft, JoystickRight, JoystickUp, JoystickDown, JoystickFire")]
		public void releaseJoystick(JoystickPort port, JoystickContact joystick)
		{
			m_computer.releaseJoystick((int)port, (YACERuntime.Joystick)joystick);
		}

		/// <summary>
		/// Enable VIC movement trace, system will stop after very frame
		/// </summary>
		[ScriptElementCode("C64.enableScreenTrace();")]
		[ScriptElement("Enable VIC debugger")]
		[ScriptElementRemark("System will stop after every frame")]
		public void enableScreenTrace()
		{
			m_computer.enableScreenTrace(true);
		}

		/// <summary>
		/// Disables VIC movement trace
		/// </summary>
		[ScriptElementCode("C64.disableScreenTrace();")]
		[ScriptElement("Disable VIC debugger")]
		public void disableScreenTrace()
		{
			m_computer.enableScreenTrace(false);
		}

		/// <summary>
		/// Enables breakpoint for the movement trace
		/// </summary>
		/// <param name="rasterline">Rasterline of the screen to trace (0..311)</param>
		[ScriptElementCode("C64.setRasterlineBreakpoint(50);")]
		[ScriptElement("Set a breakpoint for a specific rasterline")]
		[ScriptElementParam("rasterline", "0-311")]
		public void setRasterlineBreakpoint(int rasterline)
		{
			// The 0-311 range stated in the parameter docs is not checked before the value is
			// handed on.
			m_computer.enableScreenLineBreak(rasterline, true);
		}

		/// <summary>
		/// Disables breakpoint for the movement trace
		/// </summary>
		/// <param name="rasterline">Rasterline of the screen to trace (0..311)</param>
		[ScriptElementCode("C64.clearRasterlineBreakpoint(50);")]
		[ScriptElement("Clears a breakpoint for a specific rasterline")]
		[ScriptElementParam("rasterline", "0-311")]
		public void clearRasterlineBreakpoint(int rasterline)
		{
			m_computer.enableScreenLineBreak(rasterline, false);
		}

		/// <summary>
		/// Installs a REU (RAM Expansion Unit) on the C64
		/// </summary>
		/// <param name="sizeKB">Size in KBytes, 0 removes the REU</param>
		[ScriptElementCode("C64.setREU({0});", "0|64|128|256|512")]
		[ScriptElement("Installs a REU (RAM Expansion Unit) with the given size")]
		[ScriptElementParam("sizeKB", "Size in KBytes (0,64,128,256,512). 0 removes the REU")]
		public void setREU(int sizeKB)
		{
			// Negative sizes are ignored without error. Zero and positive sizes, including ones
			// outside the listed 64-512 options, are passed on unchanged.
			if (sizeKB >= 0)
			{
				m_computer.setREU(sizeKB);
			}
		}

		/// <summary>
		/// Creates a screenshot and saves it as bitmap
		/// </summary>
		/// <param name="filenameAndPath">Path and filename (file will always be overwritten)</param>
		[ScriptElementCode("C64.createSnapshot(\"Screen.bmp\");")]
		[ScriptElement("Creates a snapshot as bitmap file")]
		[ScriptElementParam("filenameAndPath", "Name of the filename and the path, file will always be overriden")]
		public void createSnapshot(string filenameAndPath)
		{
			m_computer.saveNextFrame(filenameAndPath);
		}

		/// <summary>
		/// Sends MIDI data to the MIDI cartridge
		/// </summary>
		/// <param name="data">MIDI command e.g. 0x94 (Statusbyte for "Note On" at channel 3)</param>
		[ScriptElementCode("C64.injectMidiData(0x90)")]
		[ScriptElement("Send data to the input of the MIDI cartridge")]
		[ScriptElementParam("data", "Statusbyte e.g. 0x92 for 'Note On' at channel 3")]
		public void injectMidiData(byte data)
		{
			// One byte is sent per call, so a three-byte message such as Note On with its note and
			// velocity takes three calls.
			m_computer.injectMidiData(data);
		}
	}
}

using System;
using System.Linq;
using YACERuntime;

namespace YACEAutomation
{
	/// <summary>
	/// Script class from this class the custom scripts must inherit
	/// </summary>
	/// <example>
	/// void onStart()
	/// {
    ///		int a = 0;
	///		a = a + 2;
	///
	/// 	C64.sendText("RUN\n");
	/// }
	/// </example>
	[ScriptElement("Script class"), Serializable]
	public class ScriptBase : MarshalByRefObject
	{
		/// <summary>
		/// These stay null until init is called, so App, Global, C64, Drive8 and Drive9 return null
		/// to any code that runs before it.
		/// </summary>
		private SystemC64 m_systemC64;
		private System1541 m_drive8;
		private System1541 m_drive9;
		private SystemGlobal m_systemGlobal;
		private SystemApp m_systemApp;

		/// <summary>
		/// Initializes the object
		/// </summary>
		/// <param name="systemGlobal">Global emulator functions</param>
		/// <param name="systemC64">C64 functions</param>
		/// <param name="drive8">Disc drive functions</param>
		/// <param name="drive9">Disc drive functions</param>
		/// <param name="systemApp">Application functions</param>
		public void init(SystemGlobal systemGlobal, SystemC64 systemC64, System1541 drive8, System1541 drive9, SystemApp systemApp)
		{
			// The references are stored as given without checks; a null argument only surfaces
			// when a script uses the matching property.
			m_systemGlobal = systemGlobal;
			m_systemC64 = systemC64;
			m_drive8 = drive8;
			m_drive9 = drive9;
			m_systemApp = systemApp;
		}

		/// <summary>
		/// Application functions
		/// </summary>
		[ScriptElement("Provides Application functions")]
		protected SystemApp App
		{
			get { return m_systemApp; }
		}

		/// <summary>
		/// Global computer functions
		/// </summary>
		[ScriptElement("Provides emulator global functions")]
		protected SystemGlobal Global
		{
			get { return m_systemGlobal; }
		}

		/// <summary>
		/// C64 functions
		/// </summary>
		[ScriptElement("Provides computer specific functions")]
		protected SystemC64 C64
		{
			get { return m_systemC64; }
		}

		/// <summary>
		/// Disc drive functions
		/// </summary>
		[ScriptElement("Provides disc drive specific functions")]
		protected System1541 Drive8
		{
			get { return m_drive8; }
		}

		/// <summary>
		/// Disc drive functions
		/// </summary>
		[ScriptElement("Provides disc drive specific functions")]
		protected System1541 Drive9
		{
			get { return m_drive9; }
		}

		/// <summary>
		/// Generic callback for variable return and ignored from the script itself
		/// </summary>
		/// <returns></returns>
		public virtual object onScript()
		{
			// The base result is the string "OK"; an override may return any object.
			return "OK";
		}
		
		/// <summary>
		/// Start callback, called when we load the script
		/// </summary>
		[ScriptElement("Called when the script was loaded")]
		public virtual void onStart()
		{
		}

		/// <summary>
		/// Stop callback, called when we unload the script
		/// </summary>
		[ScriptElement("Called before the script is unloaded")]
		public virtual void onStop()
		{
		}

		/// <summary>
		/// Called when a breakpoint regarding the rendering engine was reached
		/// </summary>
		/// <param name="system">Name of the computer, currently "C64" is only supported</param>
		/// <param name="address">Current PC counter value</param>
		/// <param name="rasterline">Current rasterline</param>
		/// <param name="rasterCycle">Current raster half cycle</param>
		/// <param name="reason">Breakpoint reason</param>
		/// <param name="message"></param>
		/// <remarks>
		/// Breakpoints are only active, if the yaccee-settings file is configured accordingly
		/// </remarks>
		[ScriptElement("Called when any breakpoint condition is reached")]
		[ScriptElementParam("system", "Name of the system, that triggered the breakpoint. (C64, 1541-8, 1541-9)")]
		[ScriptElementParam("address", "CPU operation address")]
		[ScriptElementParam("rasterline", "Current rasterline (only on C64)")]
		[ScriptElementParam("rasterCycle", "Current raster half cycle (only on C64)")]
		[ScriptElementParam("reason", "Trigger of the breakpoint")]
		[ScriptElementParam("message", "")]
		[ScriptElementRemark("Possible values for reasons are: Operation, MemoryRead, MemoryWrite, Rasterline, Frame, Cycle, User, Save")]
		public virtual void onBreak(string system, int address, int rasterline, int rasterCycle, string reason, string message)
		{
		}

		/// <summary>
		/// Informs the script about certain states
		/// </summary>
		/// <param name="system">String to determine the source of the info (system supports more than one computer or disc drive, a common value is "1541-8")</param>
		/// <param name="infoType">Enumeration that describes what kind of info</param>
		/// <param name="infoData">Value of the info</param>
		[ScriptElement("Called when a system info occured")]
		[ScriptElementRemark("This callback delivers informations about diverse state e.g. like current track number of disc drive")]
		[ScriptElementParam("system", "Name of the system, that triggered the breakpoint. (C64, 1541-8, 1541-9)")]
		[ScriptElementParam("infoType", "Enumeration 'InfoType' with one of this values: Undefined,DriveTrack,DriveLED,DriveMotor,DiscModified,DiscChanged")]
		[ScriptElementParam("infoData", "Value according to the 'infoType'. Can be int (e.g. track number or bool e.g. LED on or off)")]
		public virtual void onInfo(string system, InfoType infoType, object infoData)
		{

		}

		/// <summary>
		/// Called when button with the corresponding id was pressed
		/// </summary>
		/// <param name="buttonIndex">Index of the button 0, 1 or 2</param>
		[ScriptElement("Called when a user button is pressed")]
		[ScriptElementParam("buttonIndex", "0, 1 or 2")]
		public virtual void onButton(int buttonIndex)
		{
		}

		/// <summary>
		/// Called when a frame was rendered, can be used for screencapturing
		/// </summary>
		[ScriptElement("Called when a frame was rendered")]
		public virtual void onFrameEnd()
		{
		}

		/// <summary>
		/// Defines the buttons available in the automation window, maximum are 3, set to null to hide the button
		/// </summary>
		/// <returns></returns>
		[ScriptElement("Return the names of the user buttons (maximum 3)")]
		[ScriptElementRemark("Setting a name to null, hides the button.")]
		[ScriptElementCode("return new string[]{\"\",\"\",\"\"};")]
		public virtual string[] Buttons
		{
			get
			{
				// Null here supplies no button names at all; a returned array names up to three
				// buttons, and a null entry hides that button.
				return null;
			}
		}

		/// <summary>
		/// Members are numbered 0 to 5 by declaration order, so inserting or reordering changes the
		/// values onInfo overrides receive. Undefined is 0 and thus the default value.
		/// </summary>
		public enum InfoType
		{
			Undefined,
			DriveTrack,
			DriveLED,
			DriveMotor,
			DiscModified,
			DiscChanged
		}
	}
}

namespace YACEAutomation
{
	/// <summary>
	/// Applicaton control interface
	/// </summary>
	public interface ISystemAppCallback
	{
		/// <summary>
		/// Shows message
		/// </summary>
		/// <param name="messageFormat"></param>
		/// <param name="messageChoose"></param>
		/// <param name="caption"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		MessageResult showMessage(MessageFormat messageFormat, MessageChoose messageChoose, string caption, string message);

		/// <summary>
		/// start capture
		/// </summary>
		/// <param name="filenameAndPath"></param>
		/// <param name="maxLengthSeconds"></param>
		void startCapture(string filenameAndPath, int maxLengthSeconds);

		/// <summary>
		/// start capture
		/// </summary>
		/// <param name="maxLengthSeconds"></param>
		void startCapture(int maxLengthSeconds);

		/// <summary>
		/// Stops capture
		/// </summary>
		void stopCapture();

		/// <summary>
		///  Unloads the script
		/// </summary>
		void unloadScript();

		/// <summary>
		/// Loads a script C#
		/// </summary>
		/// <param name="fileNameAndPath"></param>
		void loadScriptCS(string fileNameAndPath);

		/// <summary>
		/// Loads a script VB
		/// </summary>
		/// <param name="fileNameAndPath"></param>
		void loadScriptVB(string fileNameAndPath);
		
		/// <summary>
		/// Saves the emulators state to disc
		/// </summary>
		/// <param name="fileName">Full path of the snapshot to save</param>
		void saveState(string fileName);

		/// <summary>
		/// Loads the emulators state into the emulator
		/// </summary>
		/// <param name="fileName">Full path of the snapshot to load</param>
		void loadState(string fileName);
		
		/// <summary>
		/// Loads a content into emulator
		/// </summary>
		/// <param name="fileNameAndPath">File and path</param>
		void load(string fileNameAndPath);

		/// <summary>
		/// Loads a content into emulator,  searches for file in different directories
		/// </summary>
		/// <param name="fileName"></param>
		bool searchAndLoad(string fileName);

		/// <summary>
		/// Selected floppy drive
		/// </summary>
		int SelectedDrive { get; set; }

		/// <summary>
		/// Selected joystick id 1
		/// </summary>
		int SelectedJoystickId1 { get; set; }

		/// <summary>
		/// Selected joystick id 2
		/// </summary>
		int SelectedJoystickId2 { get; set; }
	}
}

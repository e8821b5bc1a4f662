/*
 * Builds a WPF settings window that edits a shared Configuration tree: the constructor fetches or
 * creates the ROM, Logging, Server, MIDI, Gamebase and 3D (Mono/Stereo) contexts, and each public
 * property reads or writes one key in one of them. Most setters write the key, save the whole
 * configuration and raise PropertyChanged, so bindings and the stored file stay in step. The ROM
 * path setters also re-run the ROM checks and set NeedsRestart. When the window loads it
 * enumerates display modes into mono and stereo lists and maps the saved modes back to list
 * positions. A ROMFinder reports download start, progress, errors, per-file results and completion
 * through events that update the progress controls and the ROM paths.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Text;
using YACERuntime;


namespace TalvaTec
{
    /// <summary>
    /// Interaction logic for configurationWindow.xaml
    /// </summary>
    public partial class ConfigurationWindow : Window, INotifyPropertyChanged
    {
        #region private attributes

        /// <summary>
        /// Opens file and folder dialogs and web pages for the buttons; created with this window as
        /// its owner.
        /// </summary>
        private FileSelectManager m_fileSelectManager;

        private string m_systemPath;
        private string m_documentPath;

        /// <summary>
        /// Number of files still missing, taken from the last download-start event and shown by
        /// each progress update.
        /// </summary>
        private int    m_missingFiles = 0;

		// Downloader
		private ROMFinder m_romFinder;

        // configuration.
        private Configuration m_config;

        // Separate UI relevant settings.
        private Configuration m_configRom;
        /// <summary>
        /// Parent context of m_config3DMono and m_config3DStereo; also holds the ExclusivFullscreen
        /// flag.
        /// </summary>
        private Configuration m_config3D;
        /// <summary>
        /// Stores Width, Height, FpsNumerator and FpsDenumerator of the selected non-stereo
        /// fullscreen mode.
        /// </summary>
        private Configuration m_config3DMono;	// object that represents the MONO config
        /// <summary>
        /// Stores the same four keys as the mono context, but for the selected stereo mode.
        /// </summary>
        private Configuration m_config3DStereo;	// object that represents the Stereo config
        private Configuration m_configGamebase;
        private Configuration m_configLog;
        /// <summary>
        /// Holds Autopause, Password, Port, TCPNoDelay and TCPBuffer; ServerActive is kept in the
        /// root context instead.
        /// </summary>
        private Configuration m_configServer;
        /// <summary>
        /// Channel numbers are stored one lower and transpose values twelve lower than the
        /// properties show.
        /// </summary>
        private Configuration m_configMidi;

        #endregion

        /// <summary>
        /// All contexts must exist before InitializeComponent, because every property getter
        /// dereferences its context field without a null check.
        /// </summary>
        public ConfigurationWindow(Configuration configuration, string documentPath)
        {
            // Any ROM path change made through this window sets this to true.
            NeedsRestart = false;
            m_config     = configuration;
            m_documentPath = documentPath;

			// ROM settings
			m_configRom = m_config.getContext ("ROM");
			// Each section follows get-or-create, so a fresh configuration gains empty contexts
			// instead of leaving null fields.
			if (m_configRom == null) {
				m_configRom = m_config.createContext("ROM");
			}

            // Logging settings
            m_configLog = m_config.getContext("Logging");
            if (m_configLog == null)
            {
                m_configLog = m_config.createContext("Logging");
            }

            // Server settings
            m_configServer = m_config.getContext("Server");
            if (m_configServer == null)
            {
                m_configServer = m_config.createContext("Server");
            }

            // MIDI settings
            m_configMidi = m_config.getContext("MIDI");
            if (m_configMidi == null)
            {
                m_configMidi = m_config.createContext("MIDI");
            }

            // Gamebase settings
            m_configGamebase = m_config.getContext("Gamebase");
            if (m_configGamebase == null)
            {
                m_configGamebase = m_config.createContext("Gamebase");
            }

            // 3D settings
            m_config3D = m_config.getContext("3D");
			// Mono and Stereo are nested under 3D, so the 3D context must be resolved first.
			if (m_config3D == null) {
				m_config3D = m_config.createContext("3D");
			}

			m_config3DMono = m_config3D.getContext("Mono");
			if (m_config3DMono == null) {
				m_config3DMono = m_config3D.createContext("Mono");
			}

			m_config3DStereo = m_config3D.getContext("Stereo");
			if (m_config3DStereo == null) {
				m_config3DStereo = m_config3D.createContext("Stereo");
			}

			// Seeds the three URL keys only when they are absent; a key the user has cleared to an
			// empty string is kept.
			if (m_configGamebase.readString("GamebaseUrl1") == null) {
				m_configGamebase.writeString("GamebaseUrl1", "http://gamebase64.hardabasht.com/games");
			}
			if (m_configGamebase.readString("GamebaseUrl2") == null) {
				m_configGamebase.writeString("GamebaseUrl2", "");
			}
			if (m_configGamebase.readString("GamebaseUrl3") == null) {
				m_configGamebase.writeString("GamebaseUrl3", "");
			}

			// read executeable paht
			string executeblePath = Process.GetCurrentProcess ().MainModule.FileName;
			// The directory holding the running executable.
			m_systemPath = Path.GetDirectoryName (executeblePath);

			// No second argument is passed to the file-select helper.
			m_fileSelectManager = new FileSelectManager (this, null);

			// romFinder
			m_romFinder = new ROMFinder(this.Dispatcher, m_documentPath);
			// The ROM finder is created with this window's Dispatcher, and these five handlers
			// change UI controls directly.
			m_romFinder.OnDownloadDone += new ROMFinder.DownloadDoneDelegate (romFinder_OnDownloadDone);
			m_romFinder.OnDownloadProgress += new ROMFinder.DownloadProgressDelegate (romFinder_OnDownloadProgress);
			m_romFinder.OnDownloadError += new ROMFinder.DownloadErrorDelegate (romFinder_OnDownloadError);
			m_romFinder.OnDownloadStart += new ROMFinder.DownloadStartDelegate (romFinder_OnDownloadStart);
			m_romFinder.OnDownloadEnd += new ROMFinder.DownloadEndDelegate (romFinder_OnDownloadEnd);

			// Called last, after all fields are set, so the named controls used by the ROM finder
			// handlers exist once the window is shown.
			InitializeComponent();
        }

		/// <summary>
		/// Returns the window to its idle state: hides the progress grid and restores the button
		/// label toggled by buttonDownloadRoms_Click.
		/// </summary>
		private void romFinder_OnDownloadEnd()
		{
			this.gridProgress.Visibility = Visibility.Hidden;
			this.buttonDownloadRoms.Content = "Download";
		}

		private void romFinder_OnDownloadStart(int missingFiles, string destFileName)
		{
			// Only the count is kept; the destination file name is ignored here.
			m_missingFiles = missingFiles;
		}

		private void romFinder_OnDownloadError(Exception downloadException)
		{
			// Shows the exception message in the same text block that CheckRoms uses, so the next
			// ROM check overwrites it.
			this.textBlockErrors.Text = downloadException.Message;
		}

		private void romFinder_OnDownloadProgress(int progressPercentage)
		{
			// The text shows the missing-file count from the last start event, not the percentage;
			// the percentage drives the bar.
			this.textBlockDownload.Text = string.Format("{0}", m_missingFiles);
			this.progressBarDownload.Value = progressPercentage;
		}

		/// <summary>
		/// Routes each finished file to the ROM property for its type; the property setter saves,
		/// validates and marks a restart.
		/// </summary>
		private void romFinder_OnDownloadDone(string destFileName, ROMFinder.ROMType romType, bool canceled)
		{
			// A canceled download stores nothing, so the previous ROM path stays in effect.
			if (canceled)
				return;

			switch (romType) {
			case ROMFinder.ROMType.Basic:
				BasicRomFile = destFileName;
				NotifyPropertyChanged ("BasicRomFile");
				break;
			case ROMFinder.ROMType.Kernal:
				KernalRomFile = destFileName;
				NotifyPropertyChanged ("KernalRomFile");
				break;
			case ROMFinder.ROMType.Chars:
				CharRomFile = destFileName;
				NotifyPropertyChanged ("CharRomFile");
				break;
			case ROMFinder.ROMType.DriveC000:
				Rom1541C000File = destFileName;
				NotifyPropertyChanged ("Rom1541C000File");
				break;
			case ROMFinder.ROMType.DriveE000:
				Rom1541E000File = destFileName;
				NotifyPropertyChanged ("Rom1541E000File");
				break;
			}
		}

		#region select/download ROM

		/// <summary>
		/// Shared click handler for the five ROM select buttons; the sender's identity picks which
		/// ROM property receives the chosen file.
		/// </summary>
		private void buttonSelectRom_Click (object sender, RoutedEventArgs e)
		{
			// The dialog starts in the My Computer special folder and offers all files, .rom and
			// .zip filters.
			String romFile = m_fileSelectManager.OpenFileSelectDialogWithZip (
				Environment.GetFolderPath(Environment.SpecialFolder.MyComputer),
				"All|*.*|ROM (*.rom)|*.rom|ZIP (*.zip)|*.zip");

			// A null result means no file was chosen, and the stored paths remain unchanged.
			if (romFile == null)
				return;
			
			if (sender == this.buttonSelectKernalRom)
			{
				KernalRomFile = romFile;
			}
			else if (sender == this.buttonSelectBasicRom)
			{
				BasicRomFile = romFile;
			}
			else if (sender == this.buttonSelectCharRom)
			{
				CharRomFile = romFile;
			}
			else if (sender == this.buttonSelect1541C000Rom)
			{
				Rom1541C000File = romFile;
			}
			else if (sender == this.buttonSelect1541E000Rom)
			{
				Rom1541E000File = romFile;
			}

		}

		/// <summary>
		/// Shared handler for the five per-ROM download buttons; every branch opens the same web
		/// page through the file-select helper.
		/// </summary>
		private void buttonDownloadRom_Click (object sender, RoutedEventArgs e)
		{
			if (sender == this.buttonDownloadKernalRom)
			{
				m_fileSelectManager.navigate ("http://www.emulator-home.example/7.html");
			}
			else if (sender == this.buttonDownloadBasicRom)
			{
				m_fileSelectManager.navigate ("http://www.emulator-home.example/7.html");
			}
			else if (sender == this.buttonDownloadCharRom)
			{
				m_fileSelectManager.navigate ("http://www.emulator-home.example/7.html");
			}
			else if (sender == this.buttonDownload1541C000Rom)
			{
				m_fileSelectManager.navigate ("http://www.emulator-home.example/7.html");
			}
			else if (sender == this.buttonDownload1541E000Rom)
			{
				m_fileSelectManager.navigate ("http://www.emulator-home.example/7.html");
			}
		}

		/// <summary>
		/// Stores the result only for a successful download of a file, not of a folder path.
		/// </summary>
		private void downloadKernalRomDone (string fileOrPath, bool isPath, bool success)
		{
			if (isPath == false) {
				if (success) {
					KernalRomFile = fileOrPath;
				}
			}
		}

		/// <summary>
		/// Same rule as the Kernal callback: set BasicRomFile only on success when the result is a
		/// file.
		/// </summary>
		private void downloadBasicRomDone (string fileOrPath, bool isPath, bool success)
		{
			if (isPath == false) {
				if (success) {
					BasicRomFile = fileOrPath;
				}
			}
		}

		/// <summary>
		/// Same rule as the Kernal callback: set CharRomFile only on success when the result is a
		/// file.
		/// </summary>
		private void downloadCharRomDone (string fileOrPath, bool isPath, bool success)
		{
			if (isPath == false) {
				if (success) {
					CharRomFile = fileOrPath;
				}
			}
		}

		/// <summary>
		/// Same rule as the Kernal callback: set Rom1541C000File only on success when the result is
		/// a file.
		/// </summary>
		private void download1541C000RomDone (string fileOrPath, bool isPath, bool success)
		{
			if (isPath == false) {
				if (success) {
					Rom1541C000File = fileOrPath;
				}
			}
		}

		/// <summary>
		/// Same rule as the Kernal callback: set Rom1541E000File only on success when the result is
		/// a file.
		/// </summary>
		private void download1541E000RomDone (string fileOrPath, bool isPath, bool success)
		{
			if (isPath == false) {
				if (success) {
					Rom1541E000File = fileOrPath;
				}
			}
		}

		#endregion

        /// <summary>
        /// The folder dialog starts at the current LogPath; cancelling it (a null result) leaves
        /// LogPath unchanged.
        /// </summary>
        private void buttonSelectTraceFilePath_Click (object sender, RoutedEventArgs e)
        {
			String path = m_fileSelectManager.OpenFolderSelectDialog ("Choose folder for the trace files", LogPath);

			if (path != null) {
				LogPath = path;
			}
        }


        /// <summary>
        /// The folder dialog starts at the current DiskImagesPath; a null result keeps the current
        /// value.
        /// </summary>
        private void buttonSelectDiscImagePath_Click(object sender, RoutedEventArgs e)
        {
			String path = m_fileSelectManager.OpenFolderSelectDialog ("Choose folder for diskimages and programs", DiskImagesPath);

			if (path != null) {
				DiskImagesPath = path;
			}
        }

        /// <summary>
        /// A missing key reads as false.
        /// </summary>
        public bool ExclusivFullscreen
        {
            get
            {
                bool? exclusivFullscreen = m_config3D.readBool("ExclusivFullscreen");
                return exclusivFullscreen.HasValue && exclusivFullscreen.Value;
            }
            set
            {
                m_config3D.writeBool("ExclusivFullscreen", value);
                m_config.save();
                NotifyPropertyChanged("ExclusivFullscreen");
            }
        }

		#region ROM Files

		/// <summary>
		/// Each ROM path setter follows the same order: write the key, save, notify, refresh the
		/// error text through CheckRoms, then flag that a restart is needed.
		/// </summary>
		public string KernalRomFile {
			get {
				return m_configRom.readString ("Kernal");
			}
			set {
				m_configRom.writeString ("Kernal", value);
				m_config.save ();
				NotifyPropertyChanged ("KernalRomFile");
				CheckRoms ();
				NeedsRestart = true;
			}
		}

		public string BasicRomFile {
			get {
				return m_configRom.readString ("Basic");
			}
			set {
				m_configRom.writeString ("Basic", value);
				m_config.save ();
				NotifyPropertyChanged ("BasicRomFile");
				CheckRoms ();
				NeedsRestart = true;
			}
		}

		public string CharRomFile {
			get {
				return m_configRom.readString ("Char");
			}
			set {
				m_configRom.writeString ("Char", value);
				m_config.save ();
				NotifyPropertyChanged ("CharRomFile");
				CheckRoms ();
				NeedsRestart = true;
			}
		}

		public string Rom1541C000File {
			get {
				return m_configRom.readString ("1541.C000");
			}
			set {
				m_configRom.writeString ("1541.C000", value);
				m_config.save ();
				NotifyPropertyChanged ("Rom1541C000File");
				CheckRoms ();
				NeedsRestart = true;
			}
		}

		public string Rom1541E000File {
			get {
				return m_configRom.readString ("1541.E000");
			}
			set {
				m_configRom.writeString ("1541.E000", value);
				m_config.save ();
				NotifyPropertyChanged ("Rom1541E000File");
				CheckRoms ();
				NeedsRestart = true;
			}
		}

		/// <summary>
		/// Refreshes textBlockErrors from the validation text: an empty result clears it, and any
		/// hard error turns the text dark red.
		/// </summary>
		private void CheckRoms()
		{
			bool error = false;

			string errors = CheckRoms (out error);

			if (string.IsNullOrEmpty (errors)) {
				textBlockErrors.Text = "";
			} else {
				textBlockErrors.Text = errors;
			}

			if (error) {
				textBlockErrors.Foreground = System.Windows.Media.Brushes.DarkRed;
			} else {
				textBlockErrors.Foreground = System.Windows.Media.Brushes.Black;
			}

		}

		/// <summary>
		/// Read by the caller after the dialog closes; only this class can set it.
		/// </summary>
		public bool NeedsRestart { get; private set; } = false;

		/// <summary>
		/// Reads the five paths straight from the ROM context and runs each through checkRomFile,
		/// collecting every message in one builder; hasError is true if any check set it.
		/// </summary>
		private string CheckRoms (out bool hasError)
		{
			hasError = false;

			String kernalRomFile = m_configRom.readString ("Kernal");
			String basicRomFile = m_configRom.readString ("Basic");
			String charRomFile = m_configRom.readString ("Char");
			String rom1541C000File = m_configRom.readString ("1541.C000");
			String rom1541E000File = m_configRom.readString ("1541.E000");

			StringBuilder sb = new StringBuilder ();
			// Expected first eight bytes of each ROM file, compared byte by byte in checkRomFile.
			byte[] firstKernalBytes = { 0x85, 0x56, 0x20, 0x0F, 0xBC, 0xA5, 0x61, 0xC9 };
			byte[] firstBasicBytes = { 0x94, 0xE3, 0x7B, 0xE3, 0x43, 0x42, 0x4D, 0x42 };
			byte[] firstCharBytes = { 0x3C, 0x66, 0x6E, 0x6E, 0x60, 0x62, 0x3C, 0x00 };
			byte[] firstRom1541C000Bytes = { 0x97, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA };
			byte[] firstRom1541E000Bytes = { 0x85, 0xA9, 0x20, 0x20, 0x9D, 0xDD, 0x20, 0x04 };

			hasError = false;
			checkRomFile (ref hasError, kernalRomFile, sb, firstKernalBytes, "Kernal", 8192);
			checkRomFile (ref hasError, basicRomFile, sb, firstBasicBytes, "Basic", 8192);
			// The Char ROM is expected to be 4096 bytes; the other four ROMs are expected to be
			// 8192.
			checkRomFile (ref hasError, charRomFile, sb, firstCharBytes, "Char", 4096);
			checkRomFile (ref hasError, rom1541C000File, sb, firstRom1541C000Bytes, "1541 $C000", 8192);
			checkRomFile (ref hasError, rom1541E000File, sb, firstRom1541E000Bytes, "1541 $E000", 8192);

			return sb.ToString ();
		}

		/// <summary>
		/// Runs up to four checks in order (set, exists, exact size, leading bytes) and stops at
		/// the first failure, so each ROM adds at most one line.
		/// </summary>
		private static void checkRomFile (ref bool error, string romFile, StringBuilder sb, byte[] firstBytes, string romName, long expectedSize)
		{
			// Null or empty paths count as an error with a "not set" message.
			if (string.IsNullOrEmpty (romFile)) {
				error = true;
				sb.AppendFormat ("The {0} ROM File isn't set", romName);
				sb.AppendLine ();
				return;
			}

			if (File.Exists (romFile) == false) {
				error = true;
				sb.AppendFormat ("The {0} ROM File '{1}' doesn't exits", romName, romFile);
				sb.AppendLine ();
				return;
			}

			FileInfo fi = new FileInfo (romFile);
			// The size must match exactly; for example, a 4096-byte file given as Kernal fails
			// here, because 8192 is expected.
			if (fi.Length != expectedSize) {
				error = true;
				sb.AppendFormat ("The {0} ROM File '{1}' has an invalid size[{2}]. Size should be {3} Bytes", romName, romFile, fi.Length, expectedSize);
				sb.AppendLine ();
				return;
			}


			byte[] testBytes = new byte[8];
			using (FileStream fs = File.OpenRead(romFile)) {
				// The byte comparison runs only when a single Read returns all eight bytes.
				if (fs.Read (testBytes, 0, 8) == 8) {
					for (int f = 0; f < 8; f++) {
						// The first differing byte adds one content message and ends the loop;
						// this branch appends text but leaves error unchanged.
						if (testBytes [f] != firstBytes [f]) {
							sb.AppendFormat ("The {0} ROM File '{1}' doesn't seems to have valid content", romName, romFile);
							sb.AppendLine ();
							break;
						}
					}
				}
			}

		}

		#endregion

		#region Logging Settings

		/// <summary>
		/// Folder chosen for trace files; stored in the Logging context.
		/// </summary>
		public String LogPath
		{
			get
			{
				return m_configLog.readString("LogPath");
			}
			set
			{
				m_configLog.writeString("LogPath", value);
				m_config.save();
				NotifyPropertyChanged("LogPath");
			}
		}

		#endregion

		#region Disk Images Settings

		/// <summary>
		/// Stored in the root context, not in a sub-context.
		/// </summary>
		public String DiskImagesPath
		{
			get
			{
				return m_config.readString("DiskImagesPath");
			}
			set
			{
				m_config.writeString("DiskImagesPath", value);
				m_config.save();
				NotifyPropertyChanged("DiskImagesPath");
			}
		}

		public bool UnzipFiles
		{
			get
			{
				// A missing key reads as true, so unzipping is on by default.
				bool? unzip = m_config.readBool("UnzipFiles");
                if (!unzip.HasValue)
                    return true;
				return unzip.Value;
			}
			set
			{
				m_config.writeBool("UnzipFiles", value);
				m_config.save();
				NotifyPropertyChanged("UnzipFiles");
			}
		}

		#endregion

		#region Gamebase Settings

		/// <summary>
		/// Gamebase setters save through the Gamebase context rather than the root configuration.
		/// </summary>
		public String GamebaseConnection
		{
			get
			{
				return m_configGamebase.readString ("GamebaseConnection");
			}

			set
			{
				m_configGamebase.writeString ("GamebaseConnection", value);
				m_configGamebase.save ();
				NotifyPropertyChanged("GamebaseConnection");
			}
		}

		public String GamebaseUrl1
		{
			get
			{
				return m_configGamebase.readString ("GamebaseUrl1");
			}

			set
			{
				m_configGamebase.writeString ("GamebaseUrl1", value);
				m_configGamebase.save ();
				NotifyPropertyChanged("GamebaseUrl1");
			}
		}

		public String GamebaseUrl2
		{
			get
			{
				return m_configGamebase.readString ("GamebaseUrl2");
			}

			set
			{
				m_configGamebase.writeString ("GamebaseUrl2", value);
				m_configGamebase.save ();
				NotifyPropertyChanged("GamebaseUrl2");
			}
		}

		public String GamebaseUrl3
		{
			get
			{
				return m_configGamebase.readString ("GamebaseUrl3");
			}

			set
			{
				m_configGamebase.writeString ("GamebaseUrl3", value);
				m_configGamebase.save ();
				NotifyPropertyChanged("GamebaseUrl3");
			}
		}

		#endregion

		#region Timing settings

		public bool TimingNanoSeconds
		{
            get
            {
                // The configuration key is NanoSecondTiming, not the property name; a missing key
                // reads as true.
                bool? nanoseconds = m_config.readBool("NanoSecondTiming");
                if (!nanoseconds.HasValue)
                    return true;
                return nanoseconds.Value;
            }
            set
			{
				m_config.writeBool("NanoSecondTiming", value);
				m_config.save();
				NotifyPropertyChanged("TimingNanoSeconds");
			}
		}

		#endregion

		#region Server settings

		public bool ServerActive
		{
			get
			{
				// Read from the root context, not from m_configServer; a missing key means active.
				bool? active = m_config.readBool("ServerActive");
				if (!active.HasValue)
					return true;
				return active.Value;
			}
			set
			{
				m_config.writeBool("ServerActive", value);
				m_config.save();
				NotifyPropertyChanged("ServerActive");
			}
		}

		public bool ServerAutopause
		{
			get
			{
				// A missing key reads as true.
				bool? autopause = m_configServer.readBool("Autopause");
				if (!autopause.HasValue)
					return true;
				return autopause.Value;
			}
			set
			{
				m_configServer.writeBool("Autopause", value);
				m_config.save();
				NotifyPropertyChanged("ServerAutopause");
			}
		}

		/// <summary>
		/// Stored as a plain string in the Server context.
		/// </summary>
		public String ServerPassword
		{
			get
			{
				return m_configServer.readString("Password");
			}
			set
			{
				m_configServer.writeString("Password", value);
				m_config.save();
				NotifyPropertyChanged("ServerPassword");
			}
		}

		/// <summary>
		/// Exposed as a string for a text box; the config keeps an int, and a missing key shows
		/// "8080".
		/// </summary>
		public String ServerPort
		{
			get
			{
				int? port = m_configServer.readInt("Port");
                if (port.HasValue == false)
                {
                    return "8080";
                }
				return port.ToString();
			}
			set
			{
                int port = 8080;
                // Only text that parses as an int is stored; for "abc" nothing is written, but the
                // change notification still fires, so bindings reread the stored port.
                if (Int32.TryParse(value, out port))
                {
                    m_configServer.writeInt("Port", port);
                    m_config.save();
                }
				NotifyPropertyChanged("ServerPort");
			}
		}

		public bool ServerTCPNoDelay
		{
			get
			{
				// A missing key reads as false.
				bool? tcpNoDelay = m_configServer.readBool("TCPNoDelay");
				if (!tcpNoDelay.HasValue)
					return false;
				return tcpNoDelay.Value;
			}
			set
			{
				m_configServer.writeBool("TCPNoDelay", value);
				m_config.save();
				NotifyPropertyChanged("ServerTCPNoDelay");
			}
		}

		/// <summary>
		/// String view of the int key TCPBuffer; a missing key shows "0".
		/// </summary>
		public String ServerTCPBuffer
		{
			get
			{
				int? tcpBuffer = m_configServer.readInt("TCPBuffer");
				if (tcpBuffer.HasValue == false)
					return "0";
				return tcpBuffer.ToString();
			}
			set
			{
                int tcpBuffer = 0;
                // Text that does not parse leaves the stored buffer as it was, and the
                // notification still fires.
                if (Int32.TryParse(value, out tcpBuffer))
                {
                    m_configServer.writeInt("TCPBuffer", tcpBuffer);
                    m_config.save();
                }
				NotifyPropertyChanged("ServerTCPBuffer");
			}
		}

		#endregion

		#region MIDI settings

		/// <summary>
		/// The stored value is one lower than the property: a stored 2 reads as 3, and setting 3
		/// stores 2; a missing key reads as 0.
		/// </summary>
		public int MidiChannelConfig
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelConfig");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelConfig", value - 1);
			}
		}

		/// <summary>
		/// Same offset of one as MidiChannelConfig.
		/// </summary>
		public int MidiChannelOsc1Play
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelOsc1Play");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelOsc1Play", value - 1);
			}
		}

		/// <summary>
		/// Same offset of one as MidiChannelConfig.
		/// </summary>
		public int MidiChannelOsc2Play
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelOsc2Play");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelOsc2Play", value - 1);
			}
		}

		/// <summary>
		/// Same offset of one as MidiChannelConfig.
		/// </summary>
		public int MidiChannelOsc3Play
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelOsc3Play");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelOsc3Play", value - 1);
			}
		}

		/// <summary>
		/// Same offset of one as MidiChannelConfig.
		/// </summary>
		public int MidiChannelOsc1Control
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelOsc1Control");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelOsc1Control", value - 1);
			}
		}

		/// <summary>
		/// Same offset of one as MidiChannelConfig.
		/// </summary>
		public int MidiChannelOsc2Control
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelOsc2Control");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelOsc2Control", value - 1);
			}
		}

		/// <summary>
		/// Same offset of one as MidiChannelConfig.
		/// </summary>
		public int MidiChannelOsc3Control
		{
			get
			{
				int? channel = m_configMidi.readInt("ChannelOsc3Control");
				if (!channel.HasValue)
					return 0;
				return channel.Value + 1;
			}
			set
			{
				m_configMidi.writeInt("ChannelOsc3Control", value - 1);
			}
		}

		/// <summary>
		/// Stored twelve lower than the property: setting 12 stores 0, and a stored -2 reads as 10;
		/// a missing key reads as 12, which is the "  0" entry in TransposeValues.
		/// </summary>
		public int Osc1Transpose
		{
			get
			{
				int? transpose = m_configMidi.readInt("Osc1Transpose");
				if (!transpose.HasValue)
					return 12;
				return transpose.Value + 12;
			}
			set
			{
				m_configMidi.writeInt("Osc1Transpose", value - 12);
			}
		}
		/// <summary>
		/// Same offset of twelve as Osc1Transpose.
		/// </summary>
		public int Osc2Transpose
		{
			get
			{
				int? transpose = m_configMidi.readInt("Osc2Transpose");
				if (!transpose.HasValue)
					return 12;
				return transpose.Value + 12;
			}
			set
			{
				m_configMidi.writeInt("Osc2Transpose", value - 12);
			}
		}

		/// <summary>
		/// Same offset of twelve as Osc1Transpose.
		/// </summary>
		public int Osc3Transpose
		{
			get
			{
				int? transpose = m_configMidi.readInt("Osc3Transpose");
				if (!transpose.HasValue)
					return 12;
				return transpose.Value + 12;
			}
			set
			{
				m_configMidi.writeInt("Osc3Transpose", value - 12);
			}
		}

		/// <summary>
		/// Unlike the channel and transpose properties, the cartridge values are stored without
		/// offset, and their setters raise PropertyChanged.
		/// </summary>
		public int MidiCartridgeRegisterControl
		{
			get
			{
				int? register = m_configMidi.readInt("MidiCartRegControl");
				if (!register.HasValue)
					return 0;
				return register.Value;
			}
			set
			{
				m_configMidi.writeInt("MidiCartRegControl", value);
				NotifyPropertyChanged("MidiCartridgeRegisterControl");
			}
		}

		public int MidiCartridgeRegisterStatus
		{
			get
			{
				int? register = m_configMidi.readInt("MidiCartRegStatus");
				if (!register.HasValue)
					return 0;
				return register.Value;
			}
			set
			{
				m_configMidi.writeInt("MidiCartRegStatus", value);
				NotifyPropertyChanged("MidiCartridgeRegisterStatus");
			}
		}

		public int MidiCartridgeRegisterTx
		{
			get
			{
				int? register = m_configMidi.readInt("MidiCartRegTx");
				if (!register.HasValue)
					return 0;
				return register.Value;
			}
			set
			{
				m_configMidi.writeInt("MidiCartRegTx", value);
				NotifyPropertyChanged("MidiCartridgeRegisterTx");
			}
		}

		public int MidiCartridgeRegisterRx
		{
			get
			{
				int? register = m_configMidi.readInt("MidiCartRegRx");
				if (!register.HasValue)
					return 0;
				return register.Value;
			}
			set
			{
				m_configMidi.writeInt("MidiCartRegRx", value);
				NotifyPropertyChanged("MidiCartridgeRegisterRx");
			}
		}

		/// <summary>
		/// A missing key reads as 0.
		/// </summary>
		public int MidiCartridgeFrequency
		{
			get
			{
				int? frequency = m_configMidi.readInt("MidiCartFreq");
				if (!frequency.HasValue)
					return 0;
				return frequency.Value;
			}
			set
			{
				m_configMidi.writeInt("MidiCartFreq", value);
				NotifyPropertyChanged("MidiCartridgeFrequency");
			}
		}

		/// <summary>
		/// A missing key reads as 0.
		/// </summary>
		public int MidiCartridgeIRQ
		{
			get
			{
				int? irq = m_configMidi.readInt("MidiCartIRQ");
				if (!irq.HasValue)
					return 0;
				return irq.Value;
			}
			set
			{
				m_configMidi.writeInt("MidiCartIRQ", value);
				NotifyPropertyChanged("MidiCartridgeIRQ");
			}
		}

        /// <summary>
        /// Exposes the shared static array itself, so every window instance sees the same array.
        /// </summary>
        public string[] TransposeValues
        {
            get
            {
                return s_transposeValues;
            }
        }

        public string[] MidiChannelValues
        {
            get
            {
                return s_midiChannelValues;
            }
        }
        public string[] MidiCartridgeRegisters
        {
            get
            {
                return s_midiCartridgeRegisters;
            }
        }
        public string[] MidiCartridgeFrequencies
        {
            get
            {
                return s_midiCartridgeFrequencies;
            }
        }
        public string[] MidiCartridgeIRQs
        {
            get
            {
                return s_midiCartridgeIRQs;
            }
        }

		#endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Guards against the case where no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Turns a mode index from the display-mode enumeration into its position in the given
        /// list; returns -1 if no mode in the list has that ModeIndex.
        /// </summary>
        private int GetSelectedDisplayModeListIndex(
            System.Collections.Generic.IEnumerable<DisplayMode> 
            graphicsModes, int displayModeIndex)
        {
            IEnumerable<DisplayMode> items = 
                (from mode in graphicsModes where (mode.ModeIndex == displayModeIndex) select mode);

            if (items != null)
            {
                DisplayMode mode = items.FirstOrDefault();
                if (mode != null)
                {
                    return mode.ListIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// Loads the saved mono and stereo modes, fills both mode lists, then selects matching
        /// entries; the ROM check runs even if the 3D calls throw.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
			int? fpsWidth = m_config3DMono.readInt("Width");
			int? fpsHeight = m_config3DMono.readInt("Height");
			int? fpsNumerator = m_config3DMono.readInt("FpsNumerator");
			int? fpsDenumerator = m_config3DMono.readInt("FpsDenumerator");

			int? fpsWidthStereo = m_config3DStereo.readInt("Width");
			int? fpsHeightStereo = m_config3DStereo.readInt("Height");
			int? fpsNumeratorStereo = m_config3DStereo.readInt("FpsNumerator");
			int? fpsDenumeratorStereo = m_config3DStereo.readInt("FpsDenumerator");

			try
			{
				HasStereo = RenderWindow3D.HasStereoscopicDisplay();
				// Must run before the lookups below, because GetSelectedDisplayModeListIndex
				// searches the freshly filled lists.
				QueryDisplayModes();

				int displayModeIndex = -1;
				// If any of the four saved values is missing, all four -1 values are passed to
				// FindDisplayMode instead.
				if (fpsWidth.HasValue && fpsHeight.HasValue && fpsNumerator.HasValue && fpsDenumerator.HasValue)
				{
					displayModeIndex = RenderWindow3D.FindDisplayMode(fpsWidth.Value, fpsHeight.Value, fpsNumerator.Value, fpsDenumerator.Value, false);
				}
				else
				{
					displayModeIndex = RenderWindow3D.FindDisplayMode(-1, -1, -1, -1, false);
				}

				// Setting this property also writes the chosen mode back to the Mono context and
				// saves.
				SelectedFullscreenGraphicsModeIndex = GetSelectedDisplayModeListIndex(GraphicsModesMono, displayModeIndex);

				// Same lookup as the mono mode, but with the stereo flag set, against the Stereo
				// context.
				if (fpsWidthStereo.HasValue && fpsHeightStereo.HasValue && fpsNumeratorStereo.HasValue && fpsDenumeratorStereo.HasValue)
				{
					displayModeIndex = RenderWindow3D.FindDisplayMode(fpsWidthStereo.Value, fpsHeightStereo.Value, fpsNumeratorStereo.Value, fpsDenumeratorStereo.Value, true);
				}
				else
				{
					displayModeIndex = RenderWindow3D.FindDisplayMode(-1, -1, -1, -1, true);
				}

				SelectedStereoGraphicsModeIndex = GetSelectedDisplayModeListIndex(GraphicsModesStereo, displayModeIndex);
			}
			catch (Exception)
			{
			}

			CheckRoms();

        }

		/// <summary>
		/// A dependency property rather than a config key: set at load from HasStereoscopicDisplay
		/// and false by default.
		/// </summary>
		public bool HasStereo
		{
			get { return (bool)GetValue(HasStereoProperty); }
			set { SetValue(HasStereoProperty, value); }
		}

		/// <summary>
		/// 25 entries from -12 to +12, so index 12 is the "  0" entry.
		/// </summary>
		private static string[] s_transposeValues = new string[] {
            "-12", "-11", "-10", " -9", " -8", " -7", " -6", " -5", " -4", " -3", " -2", " -1", "  0", " +1", " +2", " +3", " +4", " +5", " +6", " +7", " +8", " +9", "+10", "+11", "+12"
        };
        /// <summary>
        /// 18 entries: "Off", "All", then channels 1 to 16.
        /// </summary>
        private static string[] s_midiChannelValues = new string[] {
            "Off", "All", " 1", " 2", " 3", " 4", " 5", " 6", " 7", " 8", " 9", "10", "11", "12", "13", "14", "15", "16"
        };
        /// <summary>
        /// 16 register labels, from "0xDE00" to "0xDE0F".
        /// </summary>
        private static string[] s_midiCartridgeRegisters = new string[] {
            "0xDE00", "0xDE01", "0xDE02", "0xDE03", "0xDE04", "0xDE05", "0xDE06", "0xDE07", "0xDE08", "0xDE09", "0xDE0A", "0xDE0B", "0xDE0C", "0xDE0D", "0xDE0E", "0xDE0F"
        };

        private static string[] s_midiCartridgeFrequencies = new string[] {
            "1Mhz+Divider", "2Mhz"
        };

        private static string[] s_midiCartridgeIRQs = new string[] {
            "IRQ", "NMI"
        };

        public static readonly DependencyProperty HasStereoProperty = DependencyProperty.Register(
            "HasStereo", typeof(bool), typeof(ConfigurationWindow), new PropertyMetadata(false));

        /// <summary>
        /// Refilled by QueryDisplayModes; each entry's ListIndex equals its position in its own
        /// list.
        /// </summary>
        ObservableCollection<DisplayMode> m_displayListMono = new ObservableCollection<DisplayMode>();
        ObservableCollection<DisplayMode> m_displayListStereo = new ObservableCollection<DisplayMode>();

        public ObservableCollection<DisplayMode> GraphicsModesMono
        {
            get { return m_displayListMono; }
        }

        public ObservableCollection<DisplayMode> GraphicsModesStereo
        {
            get { return m_displayListStereo; }
        }

        private int m_selectedFullscreenGraphicsModeIndex;
        /// <summary>
        /// Stores the list position, then, if a mono mode has that ListIndex, copies its size and
        /// frame-rate fraction into the Mono context and saves; for -1 nothing is written but the
        /// change is still raised.
        /// </summary>
        public int SelectedFullscreenGraphicsModeIndex
        {
            get { return m_selectedFullscreenGraphicsModeIndex; }
            set
            {
                m_selectedFullscreenGraphicsModeIndex = value;
                IEnumerable<DisplayMode> items =
                    (from mode in GraphicsModesMono where (mode.ListIndex == m_selectedFullscreenGraphicsModeIndex) select mode);
                if (items != null)
                {
                    DisplayMode mode = items.FirstOrDefault();
                    if (mode != null)
                    {
						m_config3DMono.writeInt("Width", mode.Width);
						m_config3DMono.writeInt("Height", mode.Height);
						m_config3DMono.writeInt("FpsNumerator", mode.Numerator);
						m_config3DMono.writeInt("FpsDenumerator", mode.Denumerator);
                        m_config.save();
                    }
                }
                NotifyPropertyChanged("SelectedFullscreenGraphicsModeIndex");
            }
        }

        private int m_selectedStereoGraphicsModeIndex;

        /// <summary>
        /// Same behaviour as the fullscreen selection, but for the stereo list and the Stereo
        /// context.
        /// </summary>
        public int SelectedStereoGraphicsModeIndex
        {
            get { return m_selectedStereoGraphicsModeIndex; }
            set
            {
				m_selectedStereoGraphicsModeIndex = value;
				IEnumerable<DisplayMode> items =
					(from mode in GraphicsModesStereo where (mode.ListIndex == m_selectedStereoGraphicsModeIndex) select mode);
				if (items != null)
				{
					DisplayMode mode = items.FirstOrDefault();
					if (mode != null)
					{
						m_config3DStereo.writeInt("Width", mode.Width);
						m_config3DStereo.writeInt("Height", mode.Height);
						m_config3DStereo.writeInt("FpsNumerator", mode.Numerator);
						m_config3DStereo.writeInt("FpsDenumerator", mode.Denumerator);
						m_config.save();
					}
				}
				NotifyPropertyChanged("SelectedStereoGraphicsModeIndex");
            }
        }


        /// <summary>
        /// Enumerates modes from index 0 until GetDisplayMode returns false, skipping unusable
        /// ones. Example: usable mono at 0, stereo at 1, mono at 2 yields mono entries (ListIndex
        /// 0, mode 0) and (1, mode 2), and stereo entry (0, mode 1).
        /// </summary>
        private void QueryDisplayModes()
        {
            int index = 0;
            int width = 0;
            int height = 0;
            int fpsNumerator = 0;
            int fpsDenumerator = 0;
            bool stereo = false;
            bool useable = false;

			// Both lists are cleared first, so calling this again does not add duplicate entries.
			m_displayListStereo.Clear ();
			m_displayListMono.Clear ();

			while (RenderWindow3D.GetDisplayMode(index, out width, out height, out fpsNumerator, out fpsDenumerator, out stereo, out useable )==true)
            {
                if (useable)
                {
                    if (stereo)
                    {
                        m_displayListStereo.Add(new DisplayMode(m_displayListStereo.Count, index, width, height, fpsNumerator, fpsDenumerator, stereo));
                    }
                    else
                    {
                        m_displayListMono.Add(new DisplayMode(m_displayListMono.Count, index, width, height, fpsNumerator, fpsDenumerator, stereo));
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// One button toggles between starting and cancelling; the end event hides the progress
        /// grid and resets the label.
        /// </summary>
        private void buttonDownloadRoms_Click (object sender, RoutedEventArgs e)
        {
			if (m_romFinder.IsRunning) {
				m_romFinder.Cancel ();
				this.buttonDownloadRoms.Content = "Download";
			} else {
				this.gridProgress.Visibility = Visibility.Visible;
				this.buttonDownloadRoms.Content = "Cancel";

				m_romFinder.StartDownloadFiles ();
			}
        }



        /// <summary>
        /// Sets LogPath to a Logs folder under the document path, which saves it, then creates the
        /// folder if it does not exist.
        /// </summary>
        private void buttonSetDefaultsLogging_Click (object sender, RoutedEventArgs e)
        {
			LogPath = Path.Combine (m_documentPath, "Logs");

			if (!Directory.Exists (LogPath)) {
				Directory.CreateDirectory (LogPath);
			}
        }

		/// <summary>
		/// Same pattern as the logging default, using a Discs folder under the document path.
		/// </summary>
		private void buttonSetDefaultsDiskimages_Click (object sender, RoutedEventArgs e)
        {
			DiskImagesPath = Path.Combine (m_documentPath, "Discs");

			if (!Directory.Exists (DiskImagesPath)) {
				Directory.CreateDirectory (DiskImagesPath);
			}

        }

        /// <summary>
        /// Each assignment goes through its property setter, so each value is saved and notified on
        /// its own.
        /// </summary>
        private void buttonSetDefaultsServer_Click (object sender, RoutedEventArgs e)
        {
            ServerAutopause = true;
            ServerPort = "8080";
            ServerTCPNoDelay = true;
			ServerTCPBuffer = "2000";
        }

        /// <summary>
        /// Preset buttons each set all six cartridge values through their setters; this preset and
        /// the Namesoft preset differ only in the IRQ value.
        /// </summary>
        private void buttonMidiCartridgeDefaultSequentialCircuits_Click(object sender, RoutedEventArgs e)
        {
            MidiCartridgeRegisterControl = 0;
            MidiCartridgeRegisterStatus = 2;
            MidiCartridgeRegisterTx = 1;
            MidiCartridgeRegisterRx = 3;
            MidiCartridgeIRQ = 0;
            MidiCartridgeFrequency = 0;
        }

        /// <summary>
        /// Uses the same number for control and status (8) and for transmit and receive (9), with
        /// both remaining values at 0.
        /// </summary>
        private void buttonMidiCartridgeDefaultPassport_Click(object sender, RoutedEventArgs e)
        {
            MidiCartridgeRegisterControl = 8;
            MidiCartridgeRegisterStatus = 8;
            MidiCartridgeRegisterTx = 9;
            MidiCartridgeRegisterRx = 9;
            MidiCartridgeIRQ = 0;
            MidiCartridgeFrequency = 0;
        }

        /// <summary>
        /// This preset alone sets the frequency to 1.
        /// </summary>
        private void buttonMidiCartridgeDefaultPassportDatel_Click(object sender, RoutedEventArgs e)
        {
            MidiCartridgeRegisterControl = 4;
            MidiCartridgeRegisterStatus = 6;
            MidiCartridgeRegisterTx = 5;
            MidiCartridgeRegisterRx = 7;
            MidiCartridgeIRQ = 0;
            MidiCartridgeFrequency = 1;
        }

		
        /// <summary>
        /// Same register values as the first preset, but with the IRQ value set to 1.
        /// </summary>
        private void buttonMidiCartridgeDefaultPassportNamesoft_Click(object sender, RoutedEventArgs e)
        {
            MidiCartridgeRegisterControl = 0;
            MidiCartridgeRegisterStatus = 2;
            MidiCartridgeRegisterTx = 1;
            MidiCartridgeRegisterRx = 3;
            MidiCartridgeIRQ = 1;
            MidiCartridgeFrequency = 0;
		}


        /// <summary>
        /// Chooses a .mdb file, starting in the common programs folder; cancelling keeps the
        /// current connection.
        /// </summary>
        private void buttonSelectGamebaseConnection_Click(object sender, RoutedEventArgs e)
        {
			String gamesbaseLocation = m_fileSelectManager.OpenFileSelectDialog (Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Database (*.mdb)|*.mdb");
			if (gamesbaseLocation == null)
				return;
            // Builds an ODBC connection string with the chosen file as DBQ; the doubled braces in
            // the format string produce literal braces around the driver name.
            GamebaseConnection = string.Format("Driver={{Microsoft Access Driver (*.mdb, *.accdb)}};DBQ={0}", gamesbaseLocation);
		}
    }
}

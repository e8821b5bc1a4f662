namespace TalvaTec.Properties {
    using System;
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalvaTec.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string ActivateScriptTooltip {
            get {
                return ResourceManager.GetString("ActivateScriptTooltip", resourceCulture);
            }
        }
        
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        public static string AddressTooltip {
            get {
                return ResourceManager.GetString("AddressTooltip", resourceCulture);
            }
        }
        
        public static string AllFilesFilter {
            get {
                return ResourceManager.GetString("AllFilesFilter", resourceCulture);
            }
        }
        
        public static string AllreadyRecording {
            get {
                return ResourceManager.GetString("AllreadyRecording", resourceCulture);
            }
        }
        
        public static string ATooltip {
            get {
                return ResourceManager.GetString("ATooltip", resourceCulture);
            }
        }
        
        public static string AutopauseTooltip {
            get {
                return ResourceManager.GetString("AutopauseTooltip", resourceCulture);
            }
        }
        
        public static string ButtonUser1 {
            get {
                return ResourceManager.GetString("ButtonUser1", resourceCulture);
            }
        }
        
        public static string ButtonUser2 {
            get {
                return ResourceManager.GetString("ButtonUser2", resourceCulture);
            }
        }
        
        public static string ButtonUser3 {
            get {
                return ResourceManager.GetString("ButtonUser3", resourceCulture);
            }
        }
        
        public static string ByCracker {
            get {
                return ResourceManager.GetString("ByCracker", resourceCulture);
            }
        }
        
        public static string ByDifficulty {
            get {
                return ResourceManager.GetString("ByDifficulty", resourceCulture);
            }
        }
        
        public static string ByGenre {
            get {
                return ResourceManager.GetString("ByGenre", resourceCulture);
            }
        }
        
        public static string ByName {
            get {
                return ResourceManager.GetString("ByName", resourceCulture);
            }
        }
        
        public static string ByParentGenre {
            get {
                return ResourceManager.GetString("ByParentGenre", resourceCulture);
            }
        }
        
        public static string ByPublisher {
            get {
                return ResourceManager.GetString("ByPublisher", resourceCulture);
            }
        }
        
        public static string ByYear {
            get {
                return ResourceManager.GetString("ByYear", resourceCulture);
            }
        }
        
        public static string Capture {
            get {
                return ResourceManager.GetString("Capture", resourceCulture);
            }
        }
        
        public static string CaptureAsTooltip {
            get {
                return ResourceManager.GetString("CaptureAsTooltip", resourceCulture);
            }
        }
        
        public static string CaptureScreenTooltip {
            get {
                return ResourceManager.GetString("CaptureScreenTooltip", resourceCulture);
            }
        }
        
        public static string CaptureTooltip {
            get {
                return ResourceManager.GetString("CaptureTooltip", resourceCulture);
            }
        }
        
        public static string Cartridge {
            get {
                return ResourceManager.GetString("Cartridge", resourceCulture);
            }
        }
        
        public static string CartridgeLoadHint {
            get {
                return ResourceManager.GetString("CartridgeLoadHint", resourceCulture);
            }
        }
        
        public static string ChangeTraceSettingsTooltip {
            get {
                return ResourceManager.GetString("ChangeTraceSettingsTooltip", resourceCulture);
            }
        }
        
        public static string ChooseRecordingCodec {
            get {
                return ResourceManager.GetString("ChooseRecordingCodec", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string ClearDisasm {
            get {
                return ResourceManager.GetString("ClearDisasm", resourceCulture);
            }
        }
        
        public static string Commands {
            get {
                return ResourceManager.GetString("Commands", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string CompressedRecording {
            get {
                return ResourceManager.GetString("CompressedRecording", resourceCulture);
            }
        }
        
        public static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", resourceCulture);
            }
        }
        
        public static string Configurations {
            get {
                return ResourceManager.GetString("Configurations", resourceCulture);
            }
        }
        
        public static string ConfigureTooltip {
            get {
                return ResourceManager.GetString("ConfigureTooltip", resourceCulture);
            }
        }
        
        public static string Console {
            get {
                return ResourceManager.GetString("Console", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string ContinueTooltip {
            get {
                return ResourceManager.GetString("ContinueTooltip", resourceCulture);
            }
        }
        
        public static string Control {
            get {
                return ResourceManager.GetString("Control", resourceCulture);
            }
        }
        
        public static string ControlSIDTooltip {
            get {
                return ResourceManager.GetString("ControlSIDTooltip", resourceCulture);
            }
        }
        
        public static string CopyrightROM {
            get {
                return ResourceManager.GetString("CopyrightROM", resourceCulture);
            }
        }
        
        public static string CRTTooltip {
            get {
                return ResourceManager.GetString("CRTTooltip", resourceCulture);
            }
        }
        
        public static string Current {
            get {
                return ResourceManager.GetString("Current", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string Disassemble {
            get {
                return ResourceManager.GetString("Disassemble", resourceCulture);
            }
        }
        
        public static string DisassembleOnBreak {
            get {
                return ResourceManager.GetString("DisassembleOnBreak", resourceCulture);
            }
        }
        
        public static string DiscChangedHint {
            get {
                return ResourceManager.GetString("DiscChangedHint", resourceCulture);
            }
        }
        
        public static string Discdrives {
            get {
                return ResourceManager.GetString("Discdrives", resourceCulture);
            }
        }
        
        public static string DiscModifiedHint {
            get {
                return ResourceManager.GetString("DiscModifiedHint", resourceCulture);
            }
        }
        
        public static string Disk8 {
            get {
                return ResourceManager.GetString("Disk8", resourceCulture);
            }
        }
        
        public static string Disk9 {
            get {
                return ResourceManager.GetString("Disk9", resourceCulture);
            }
        }
        
        public static string DiskAndPrograms {
            get {
                return ResourceManager.GetString("DiskAndPrograms", resourceCulture);
            }
        }
        
        public static string Diskdrive {
            get {
                return ResourceManager.GetString("Diskdrive", resourceCulture);
            }
        }
        
        public static string Display3DNotActive {
            get {
                return ResourceManager.GetString("Display3DNotActive", resourceCulture);
            }
        }
        
        public static string Display3DTooltip {
            get {
                return ResourceManager.GetString("Display3DTooltip", resourceCulture);
            }
        }
        
        public static string DisplayResolutions {
            get {
                return ResourceManager.GetString("DisplayResolutions", resourceCulture);
            }
        }
        
        public static string DisplayStereoTooltip {
            get {
                return ResourceManager.GetString("DisplayStereoTooltip", resourceCulture);
            }
        }
        
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        public static string DownloadTooltip {
            get {
                return ResourceManager.GetString("DownloadTooltip", resourceCulture);
            }
        }
        
        public static string Drive8 {
            get {
                return ResourceManager.GetString("Drive8", resourceCulture);
            }
        }
        
        public static string Drive9 {
            get {
                return ResourceManager.GetString("Drive9", resourceCulture);
            }
        }
        
        public static string DriveLED {
            get {
                return ResourceManager.GetString("DriveLED", resourceCulture);
            }
        }
        
        public static string DriveMotor {
            get {
                return ResourceManager.GetString("DriveMotor", resourceCulture);
            }
        }
        
        public static string DriveOnOff {
            get {
                return ResourceManager.GetString("DriveOnOff", resourceCulture);
            }
        }
        
        public static string Drives {
            get {
                return ResourceManager.GetString("Drives", resourceCulture);
            }
        }
        
        public static string DriveSector {
            get {
                return ResourceManager.GetString("DriveSector", resourceCulture);
            }
        }
        
        public static string DriveTrack {
            get {
                return ResourceManager.GetString("DriveTrack", resourceCulture);
            }
        }
        
        public static string EditScriptTooltip {
            get {
                return ResourceManager.GetString("EditScriptTooltip", resourceCulture);
            }
        }
        
        public static string EjectCartridgeTooltip {
            get {
                return ResourceManager.GetString("EjectCartridgeTooltip", resourceCulture);
            }
        }
        
        public static string EjectDiscTooltip {
            get {
                return ResourceManager.GetString("EjectDiscTooltip", resourceCulture);
            }
        }
        
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorOpenMidiPort {
            get {
                return ResourceManager.GetString("ErrorOpenMidiPort", resourceCulture);
            }
        }
        
        public static string ExclusivFullscreen {
            get {
                return ResourceManager.GetString("ExclusivFullscreen", resourceCulture);
            }
        }
        
        public static string ExclusivFullscreenTooltip {
            get {
                return ResourceManager.GetString("ExclusivFullscreenTooltip", resourceCulture);
            }
        }
        
        public static string FailedOpenServer {
            get {
                return ResourceManager.GetString("FailedOpenServer", resourceCulture);
            }
        }
        
        public static string FileError {
            get {
                return ResourceManager.GetString("FileError", resourceCulture);
            }
        }
        
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string FullscreenMode {
            get {
                return ResourceManager.GetString("FullscreenMode", resourceCulture);
            }
        }
        
        public static string FullscreenModeTooltip {
            get {
                return ResourceManager.GetString("FullscreenModeTooltip", resourceCulture);
            }
        }
        
        public static string GamebaseConnection {
            get {
                return ResourceManager.GetString("GamebaseConnection", resourceCulture);
            }
        }
        
        public static string GamebaseConnectionHint {
            get {
                return ResourceManager.GetString("GamebaseConnectionHint", resourceCulture);
            }
        }
        
        public static string GamebaseConnectionSelect {
            get {
                return ResourceManager.GetString("GamebaseConnectionSelect", resourceCulture);
            }
        }
        
        public static string GamebaseConnectionTooltip {
            get {
                return ResourceManager.GetString("GamebaseConnectionTooltip", resourceCulture);
            }
        }
        
        public static string GamebaseDownload1 {
            get {
                return ResourceManager.GetString("GamebaseDownload1", resourceCulture);
            }
        }
        
        public static string GamebaseDownload2 {
            get {
                return ResourceManager.GetString("GamebaseDownload2", resourceCulture);
            }
        }
        
        public static string GamebaseDownload3 {
            get {
                return ResourceManager.GetString("GamebaseDownload3", resourceCulture);
            }
        }
        
        public static string GamebaseDownloadTooltip {
            get {
                return ResourceManager.GetString("GamebaseDownloadTooltip", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        public static string InsertEmptyDiscTooltip {
            get {
                return ResourceManager.GetString("InsertEmptyDiscTooltip", resourceCulture);
            }
        }
        
        public static string InterlacedTooltip {
            get {
                return ResourceManager.GetString("InterlacedTooltip", resourceCulture);
            }
        }
        
        public static string InvalidAdrValue {
            get {
                return ResourceManager.GetString("InvalidAdrValue", resourceCulture);
            }
        }
        
        public static string InvalidDecValue {
            get {
                return ResourceManager.GetString("InvalidDecValue", resourceCulture);
            }
        }
        
        public static string InvalidHexValue {
            get {
                return ResourceManager.GetString("InvalidHexValue", resourceCulture);
            }
        }
        
        public static string JoystickCursor {
            get {
                return ResourceManager.GetString("JoystickCursor", resourceCulture);
            }
        }
        
        public static string JoystickHint {
            get {
                return ResourceManager.GetString("JoystickHint", resourceCulture);
            }
        }
        
        public static string JoystickNumpad {
            get {
                return ResourceManager.GetString("JoystickNumpad", resourceCulture);
            }
        }
        
        public static string Joystickports {
            get {
                return ResourceManager.GetString("Joystickports", resourceCulture);
            }
        }
        
        public static string Keyboard {
            get {
                return ResourceManager.GetString("Keyboard", resourceCulture);
            }
        }
        
        public static string LegalOwner {
            get {
                return ResourceManager.GetString("LegalOwner", resourceCulture);
            }
        }
        
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        public static string LoadAs {
            get {
                return ResourceManager.GetString("LoadAs", resourceCulture);
            }
        }
        
        public static string LoadCartridge {
            get {
                return ResourceManager.GetString("LoadCartridge", resourceCulture);
            }
        }
        
        public static string LoadCartridgeTooltip {
            get {
                return ResourceManager.GetString("LoadCartridgeTooltip", resourceCulture);
            }
        }
        
        public static string LoadDiscProgramStateTooltip {
            get {
                return ResourceManager.GetString("LoadDiscProgramStateTooltip", resourceCulture);
            }
        }
        
        public static string LoadDrive {
            get {
                return ResourceManager.GetString("LoadDrive", resourceCulture);
            }
        }
        
        public static string LoadDrive8 {
            get {
                return ResourceManager.GetString("LoadDrive8", resourceCulture);
            }
        }
        
        public static string LoadDrive9 {
            get {
                return ResourceManager.GetString("LoadDrive9", resourceCulture);
            }
        }
        
        public static string LoadDriveTooltip {
            get {
                return ResourceManager.GetString("LoadDriveTooltip", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string LoadMemory {
            get {
                return ResourceManager.GetString("LoadMemory", resourceCulture);
            }
        }
        
        public static string LoadMemoryTooltip {
            get {
                return ResourceManager.GetString("LoadMemoryTooltip", resourceCulture);
            }
        }
        
        public static string LoadPreset3D {
            get {
                return ResourceManager.GetString("LoadPreset3D", resourceCulture);
            }
        }
        
        public static string LoadPreset3DTooltip {
            get {
                return ResourceManager.GetString("LoadPreset3DTooltip", resourceCulture);
            }
        }
        
        public static string LoadState {
            get {
                return ResourceManager.GetString("LoadState", resourceCulture);
            }
        }
        
        public static string LoadStateTooltip {
            get {
                return ResourceManager.GetString("LoadStateTooltip", resourceCulture);
            }
        }
        
        public static string LogFile1541_8 {
            get {
                return ResourceManager.GetString("LogFile1541_8", resourceCulture);
            }
        }
        
        public static string LogFile1541_9 {
            get {
                return ResourceManager.GetString("LogFile1541_9", resourceCulture);
            }
        }
        
        public static string LogFileC64 {
            get {
                return ResourceManager.GetString("LogFileC64", resourceCulture);
            }
        }
        
        public static string LogFilePaths {
            get {
                return ResourceManager.GetString("LogFilePaths", resourceCulture);
            }
        }
        
        public static string LogFiles {
            get {
                return ResourceManager.GetString("LogFiles", resourceCulture);
            }
        }
        
        public static string Logger {
            get {
                return ResourceManager.GetString("Logger", resourceCulture);
            }
        }
        
        public static string MarkBadlines {
            get {
                return ResourceManager.GetString("MarkBadlines", resourceCulture);
            }
        }
        
        public static string MarkReady {
            get {
                return ResourceManager.GetString("MarkReady", resourceCulture);
            }
        }
        
        public static string Midi {
            get {
                return ResourceManager.GetString("Midi", resourceCulture);
            }
        }
        
        public static string MidiCartridge {
            get {
                return ResourceManager.GetString("MidiCartridge", resourceCulture);
            }
        }
        
        public static string MidiCartridgeTooltip {
            get {
                return ResourceManager.GetString("MidiCartridgeTooltip", resourceCulture);
            }
        }
        
        public static string MidiChannel {
            get {
                return ResourceManager.GetString("MidiChannel", resourceCulture);
            }
        }
        
        public static string MidiControlRegister {
            get {
                return ResourceManager.GetString("MidiControlRegister", resourceCulture);
            }
        }
        
        public static string MidiDefaultTooltip {
            get {
                return ResourceManager.GetString("MidiDefaultTooltip", resourceCulture);
            }
        }
        
        public static string MidiError {
            get {
                return ResourceManager.GetString("MidiError", resourceCulture);
            }
        }
        
        public static string MidiPortActive {
            get {
                return ResourceManager.GetString("MidiPortActive", resourceCulture);
            }
        }
        
        public static string MidiReceive {
            get {
                return ResourceManager.GetString("MidiReceive", resourceCulture);
            }
        }
        
        public static string MIDIReceivePort {
            get {
                return ResourceManager.GetString("MIDIReceivePort", resourceCulture);
            }
        }
        
        public static string MIDIReceivePortTooltip {
            get {
                return ResourceManager.GetString("MIDIReceivePortTooltip", resourceCulture);
            }
        }
        
        public static string MidiReceiveRegister {
            get {
                return ResourceManager.GetString("MidiReceiveRegister", resourceCulture);
            }
        }
        
        public static string MidiSend {
            get {
                return ResourceManager.GetString("MidiSend", resourceCulture);
            }
        }
        
        public static string MIDISendPort {
            get {
                return ResourceManager.GetString("MIDISendPort", resourceCulture);
            }
        }
        
        public static string MIDISendPortTooltip {
            get {
                return ResourceManager.GetString("MIDISendPortTooltip", resourceCulture);
            }
        }
        
        public static string MidiSidTooltip {
            get {
                return ResourceManager.GetString("MidiSidTooltip", resourceCulture);
            }
        }
        
        public static string MidiStateRegister {
            get {
                return ResourceManager.GetString("MidiStateRegister", resourceCulture);
            }
        }
        
        public static string MidiTransmitRegister {
            get {
                return ResourceManager.GetString("MidiTransmitRegister", resourceCulture);
            }
        }
        
        public static string Mouse {
            get {
                return ResourceManager.GetString("Mouse", resourceCulture);
            }
        }
        
        public static string Mouse1531 {
            get {
                return ResourceManager.GetString("Mouse1531", resourceCulture);
            }
        }
        
        public static string MouseTooltip {
            get {
                return ResourceManager.GetString("MouseTooltip", resourceCulture);
            }
        }
        
        public static string News {
            get {
                return ResourceManager.GetString("News", resourceCulture);
            }
        }
        
        public static string NoDiscInDrive {
            get {
                return ResourceManager.GetString("NoDiscInDrive", resourceCulture);
            }
        }
        
        public static string NoDriveSelected {
            get {
                return ResourceManager.GetString("NoDriveSelected", resourceCulture);
            }
        }
        
        public static string NoFileSelected {
            get {
                return ResourceManager.GetString("NoFileSelected", resourceCulture);
            }
        }
        
        public static string NoParent {
            get {
                return ResourceManager.GetString("NoParent", resourceCulture);
            }
        }
        
        public static string NoSearch {
            get {
                return ResourceManager.GetString("NoSearch", resourceCulture);
            }
        }
        
        public static string NoSystemSelected {
            get {
                return ResourceManager.GetString("NoSystemSelected", resourceCulture);
            }
        }
        
        public static string NothingSelected {
            get {
                return ResourceManager.GetString("NothingSelected", resourceCulture);
            }
        }
        
        public static string NotRecording {
            get {
                return ResourceManager.GetString("NotRecording", resourceCulture);
            }
        }
        
        public static string NTSCTooltip {
            get {
                return ResourceManager.GetString("NTSCTooltip", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string OpenConsoleTooltip {
            get {
                return ResourceManager.GetString("OpenConsoleTooltip", resourceCulture);
            }
        }
        
        public static string OpenFolder {
            get {
                return ResourceManager.GetString("OpenFolder", resourceCulture);
            }
        }
        
        public static string OpenFolderTooltip {
            get {
                return ResourceManager.GetString("OpenFolderTooltip", resourceCulture);
            }
        }
        
        public static string OpenTooltip {
            get {
                return ResourceManager.GetString("OpenTooltip", resourceCulture);
            }
        }
        
        public static string Parent {
            get {
                return ResourceManager.GetString("Parent", resourceCulture);
            }
        }
        
        public static string ParentTooltip {
            get {
                return ResourceManager.GetString("ParentTooltip", resourceCulture);
            }
        }
        
        public static string PasswordMinimum {
            get {
                return ResourceManager.GetString("PasswordMinimum", resourceCulture);
            }
        }
        
        public static string PasswordTooltip {
            get {
                return ResourceManager.GetString("PasswordTooltip", resourceCulture);
            }
        }
        
        public static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }
        
        public static string PauseTooltip {
            get {
                return ResourceManager.GetString("PauseTooltip", resourceCulture);
            }
        }
        
        public static string PCTooltip {
            get {
                return ResourceManager.GetString("PCTooltip", resourceCulture);
            }
        }
        
        public static string Preset3DFileFilter {
            get {
                return ResourceManager.GetString("Preset3DFileFilter", resourceCulture);
            }
        }
        
        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        public static string Product {
            get {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }
        
        public static string ProgramLoadedHint {
            get {
                return ResourceManager.GetString("ProgramLoadedHint", resourceCulture);
            }
        }
        
        public static string QuickCommand {
            get {
                return ResourceManager.GetString("QuickCommand", resourceCulture);
            }
        }
        
        public static string Record {
            get {
                return ResourceManager.GetString("Record", resourceCulture);
            }
        }
        
        public static string RecordAs {
            get {
                return ResourceManager.GetString("RecordAs", resourceCulture);
            }
        }
        
        public static string RequireRestart {
            get {
                return ResourceManager.GetString("RequireRestart", resourceCulture);
            }
        }
        
        public static string RequireRestartTitle {
            get {
                return ResourceManager.GetString("RequireRestartTitle", resourceCulture);
            }
        }
        
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        public static string ResetSystem {
            get {
                return ResourceManager.GetString("ResetSystem", resourceCulture);
            }
        }
        
        public static string REUTooltip {
            get {
                return ResourceManager.GetString("REUTooltip", resourceCulture);
            }
        }
        
        public static string RunControl {
            get {
                return ResourceManager.GetString("RunControl", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }
        
        public static string SaveDisc {
            get {
                return ResourceManager.GetString("SaveDisc", resourceCulture);
            }
        }
        
        public static string SavePreset3D {
            get {
                return ResourceManager.GetString("SavePreset3D", resourceCulture);
            }
        }
        
        public static string SavePreset3DTooltip {
            get {
                return ResourceManager.GetString("SavePreset3DTooltip", resourceCulture);
            }
        }
        
        public static string SaveProjectFilter {
            get {
                return ResourceManager.GetString("SaveProjectFilter", resourceCulture);
            }
        }
        
        public static string SaveState {
            get {
                return ResourceManager.GetString("SaveState", resourceCulture);
            }
        }
        
        public static string Script {
            get {
                return ResourceManager.GetString("Script", resourceCulture);
            }
        }
        
        public static string ScriptActivate {
            get {
                return ResourceManager.GetString("ScriptActivate", resourceCulture);
            }
        }
        
        public static string ScriptEdit {
            get {
                return ResourceManager.GetString("ScriptEdit", resourceCulture);
            }
        }
        
        public static string ScriptFileFilter {
            get {
                return ResourceManager.GetString("ScriptFileFilter", resourceCulture);
            }
        }
        
        public static string ScriptRemove {
            get {
                return ResourceManager.GetString("ScriptRemove", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string SearchTooltip {
            get {
                return ResourceManager.GetString("SearchTooltip", resourceCulture);
            }
        }
        
        public static string SelectDrive {
            get {
                return ResourceManager.GetString("SelectDrive", resourceCulture);
            }
        }
        
        public static string SendCommandTooltip {
            get {
                return ResourceManager.GetString("SendCommandTooltip", resourceCulture);
            }
        }
        
        public static string ServerActive {
            get {
                return ResourceManager.GetString("ServerActive", resourceCulture);
            }
        }
        
        public static string SetDefaults {
            get {
                return ResourceManager.GetString("SetDefaults", resourceCulture);
            }
        }
        
        public static string SetPassword {
            get {
                return ResourceManager.GetString("SetPassword", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Settings3D {
            get {
                return ResourceManager.GetString("Settings3D", resourceCulture);
            }
        }
        
        public static string SetupROMs {
            get {
                return ResourceManager.GetString("SetupROMs", resourceCulture);
            }
        }
        
        public static string SetupROMsTitle {
            get {
                return ResourceManager.GetString("SetupROMsTitle", resourceCulture);
            }
        }
        
        public static string SoundDevice {
            get {
                return ResourceManager.GetString("SoundDevice", resourceCulture);
            }
        }
        
        public static string SoundDeviceError {
            get {
                return ResourceManager.GetString("SoundDeviceError", resourceCulture);
            }
        }
        
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        public static string Speed10 {
            get {
                return ResourceManager.GetString("Speed10", resourceCulture);
            }
        }
        
        public static string Speed100 {
            get {
                return ResourceManager.GetString("Speed100", resourceCulture);
            }
        }
        
        public static string Speed25 {
            get {
                return ResourceManager.GetString("Speed25", resourceCulture);
            }
        }
        
        public static string Speed50 {
            get {
                return ResourceManager.GetString("Speed50", resourceCulture);
            }
        }
        
        public static string SpeedMax {
            get {
                return ResourceManager.GetString("SpeedMax", resourceCulture);
            }
        }
        
        public static string SPTooltip {
            get {
                return ResourceManager.GetString("SPTooltip", resourceCulture);
            }
        }
        
        public static string StateLoadError {
            get {
                return ResourceManager.GetString("StateLoadError", resourceCulture);
            }
        }
        
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        public static string StepTooltip {
            get {
                return ResourceManager.GetString("StepTooltip", resourceCulture);
            }
        }
        
        public static string StereoscopicMode {
            get {
                return ResourceManager.GetString("StereoscopicMode", resourceCulture);
            }
        }
        
        public static string StereoscopicModeTooltip {
            get {
                return ResourceManager.GetString("StereoscopicModeTooltip", resourceCulture);
            }
        }
        
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        public static string StopCaptureTooltip {
            get {
                return ResourceManager.GetString("StopCaptureTooltip", resourceCulture);
            }
        }
        
        public static string SystemNotPaused {
            get {
                return ResourceManager.GetString("SystemNotPaused", resourceCulture);
            }
        }
        
        public static string Toolbars {
            get {
                return ResourceManager.GetString("Toolbars", resourceCulture);
            }
        }
        
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        public static string Trace {
            get {
                return ResourceManager.GetString("Trace", resourceCulture);
            }
        }
        
        public static string TraceDebug {
            get {
                return ResourceManager.GetString("TraceDebug", resourceCulture);
            }
        }
        
        public static string TraceError {
            get {
                return ResourceManager.GetString("TraceError", resourceCulture);
            }
        }
        
        public static string TraceInfo {
            get {
                return ResourceManager.GetString("TraceInfo", resourceCulture);
            }
        }
        
        public static string TraceSettings {
            get {
                return ResourceManager.GetString("TraceSettings", resourceCulture);
            }
        }
        
        public static string TraceVerbose {
            get {
                return ResourceManager.GetString("TraceVerbose", resourceCulture);
            }
        }
        
        public static string TraceVIC {
            get {
                return ResourceManager.GetString("TraceVIC", resourceCulture);
            }
        }
        
        public static string TraceWarning {
            get {
                return ResourceManager.GetString("TraceWarning", resourceCulture);
            }
        }
        
        public static string UARTFrequ {
            get {
                return ResourceManager.GetString("UARTFrequ", resourceCulture);
            }
        }
        
        public static string UARTFrequTooltip {
            get {
                return ResourceManager.GetString("UARTFrequTooltip", resourceCulture);
            }
        }
        
        public static string UARTIRQTooltip {
            get {
                return ResourceManager.GetString("UARTIRQTooltip", resourceCulture);
            }
        }
        
        public static string UnloadScriptTooltip {
            get {
                return ResourceManager.GetString("UnloadScriptTooltip", resourceCulture);
            }
        }
        
        public static string Unsupported {
            get {
                return ResourceManager.GetString("Unsupported", resourceCulture);
            }
        }
        
        public static string Unzip {
            get {
                return ResourceManager.GetString("Unzip", resourceCulture);
            }
        }
        
        public static string UnzipTooltip {
            get {
                return ResourceManager.GetString("UnzipTooltip", resourceCulture);
            }
        }
        
        public static string ValidAddress {
            get {
                return ResourceManager.GetString("ValidAddress", resourceCulture);
            }
        }
        
        public static string VICFile {
            get {
                return ResourceManager.GetString("VICFile", resourceCulture);
            }
        }
        
        public static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        public static string ViewModel2D {
            get {
                return ResourceManager.GetString("ViewModel2D", resourceCulture);
            }
        }
        
        public static string ViewModel2DTooltip {
            get {
                return ResourceManager.GetString("ViewModel2DTooltip", resourceCulture);
            }
        }
        
        public static string ViewScreen2D {
            get {
                return ResourceManager.GetString("ViewScreen2D", resourceCulture);
            }
        }
        
        public static string ViewScreen2DTooltip {
            get {
                return ResourceManager.GetString("ViewScreen2DTooltip", resourceCulture);
            }
        }
        
        public static string ViewScreen3D {
            get {
                return ResourceManager.GetString("ViewScreen3D", resourceCulture);
            }
        }
        
        public static string ViewScreen3DEdit {
            get {
                return ResourceManager.GetString("ViewScreen3DEdit", resourceCulture);
            }
        }
        
        public static string ViewScreen3DEditTooltip {
            get {
                return ResourceManager.GetString("ViewScreen3DEditTooltip", resourceCulture);
            }
        }
        
        public static string ViewScreen3DTooltip {
            get {
                return ResourceManager.GetString("ViewScreen3DTooltip", resourceCulture);
            }
        }
        
        public static string ViewVIC {
            get {
                return ResourceManager.GetString("ViewVIC", resourceCulture);
            }
        }
        
        public static string ViewVICTooltip {
            get {
                return ResourceManager.GetString("ViewVICTooltip", resourceCulture);
            }
        }
        
        public static string XTooltip {
            get {
                return ResourceManager.GetString("XTooltip", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap YACE128x128 {
            get {
                object obj = ResourceManager.GetObject("YACE128x128", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Icon YACE128x1281 {
            get {
                object obj = ResourceManager.GetObject("YACE128x1281", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap YACE128x1282 {
            get {
                object obj = ResourceManager.GetObject("YACE128x1282", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap yace16x16 {
            get {
                object obj = ResourceManager.GetObject("yace16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap yace256x256 {
            get {
                object obj = ResourceManager.GetObject("yace256x256", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Icon YACE32x32 {
            get {
                object obj = ResourceManager.GetObject("YACE32x32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap yace32x321 {
            get {
                object obj = ResourceManager.GetObject("yace32x321", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap yace48x48 {
            get {
                object obj = ResourceManager.GetObject("yace48x48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap yace64x64 {
            get {
                object obj = ResourceManager.GetObject("yace64x64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap yace96x96 {
            get {
                object obj = ResourceManager.GetObject("yace96x96", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap YAVE32x32 {
            get {
                object obj = ResourceManager.GetObject("YAVE32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string YTooltip {
            get {
                return ResourceManager.GetString("YTooltip", resourceCulture);
            }
        }
    }
}

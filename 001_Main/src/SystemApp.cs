/*
 * Gives scripts access to application-level operations: message boxes, audio/video capture,
 * loading and unloading scripts, saving and loading emulator state, loading program or disc files,
 * and choosing the active drive and input devices. Every member forwards directly to the
 * ISystemAppCallback supplied at construction, which does the actual work, so this class holds no
 * logic or state of its own beyond that reference. The attributes describe each member for
 * documentation. Because their variable lists are null, GetCodes returns each snippet verbatim and
 * does not expand it per device.
 */
using System;
using System.CodeDom.Compiler;


namespace YACEAutomation
{
    /// <summary>
    /// System Object: YACE Application (GUI, Application wide config etc.)
    /// </summary>
    [Serializable()]
    [ScriptElement("YACE Application")]
    public class SystemApp : MarshalByRefObject
    {
        /// <summary>
        /// Set only by the constructor. No null check is made, so with a null callback every member
        /// throws a NullReferenceException.
        /// </summary>
        [NonSerialized]
        private ISystemAppCallback m_systemAppCallback = null;

        public SystemApp(ISystemAppCallback systemAppCallback)
        {
            m_systemAppCallback = systemAppCallback;
        }

        [ScriptElement("Shows a message box")]
        [ScriptElementCode("App.showMessage(MessageFormat.Info, MessageChoose.Ok, \"Title\", \"Hello\");", null)]
        [ScriptElementParam("messageFormat", "MessageFormat.Info, Warning, Error")]
        [ScriptElementParam("messageChoose", "MessageChoose.Ok, OkCancel, YesNo")]
        [ScriptElementParam("caption", "Title of the box")]
        [ScriptElementParam("message", "Text of the box")]
        [ScriptElementParam("", "MessageResult.Ok, Cancel, Yes, No, None, Ignored")]
        public MessageResult showMessage(MessageFormat messageFormat, MessageChoose messageChoose, string caption, string message)
        {
            // The result is whatever the callback reports back for the user's choice.
            return m_systemAppCallback.showMessage(messageFormat, messageChoose, caption, message);
        }

        /// <summary>
        /// This overload passes an explicit output path. The overload below lets the callback pick
        /// the location.
        /// </summary>
        [ScriptElementCode("App.startCapture(\"Screen.mp4\", 60);", null)]
        [ScriptElementParam("filenameAndPath", "Name of the filename and the path, file will always be overriden")]
        [ScriptElementParam("maxLengthSeconds", "Automatic stop after given number of seconds")]
        [ScriptElementRemark("AVI File will be created  with a given filename.")]
        [ScriptElement("Start capturing audio and video")]
        public void startCapture(string filenameAndPath, int maxLengthSeconds)
        {
            m_systemAppCallback.startCapture(filenameAndPath, maxLengthSeconds);
        }

        [ScriptElementCode("App.startCapture(60);", null)]
        [ScriptElement("Start capturing audio and video")]
        [ScriptElementParam("maxLengthSeconds", "Automatic stop after given number of seconds")]
        [ScriptElementRemark("AVI File will be created in the \"Documents\\\\YACE\" folder.")]
        public void startCapture(int maxLengthSeconds)
        {
            // Passes only the duration, so the callback decides the file name and folder.
            m_systemAppCallback.startCapture(maxLengthSeconds);
        }

        [ScriptElement("Stop capturing audio and video")]
        [ScriptElementCode("App.stopCapture();", null)]
        public void stopCapture()
        {
            // Forwarded as-is; whether a stop without a running capture is harmless depends on the
            // callback.
            m_systemAppCallback.stopCapture();
        }

        [ScriptElement("Unload the current script")]
        [ScriptElementCode("App.unloadScript();", null)]
        [ScriptElementRemark("Script will stop as soon as possible and onStop() will be called.")]
        public void unloadScript()
        {
            // Only signals the callback; this method returns without waiting for the script to
            // end.
            m_systemAppCallback.unloadScript();
        }

        [ScriptElement("Load a new C# script")]
        [ScriptElementCode("App.loadScriptCS(\"test.cs\");", null)]
        [ScriptElementParam("fileNameAndPath", "Filename and path")]
        [ScriptElementRemark("Current script will stop as soon as possible and onStop() will be called before loading the new script.")]
        public void loadScriptCS(string fileNameAndPath)
        {
            // The script language is chosen by which method is called; the file name is not
            // inspected here.
            m_systemAppCallback.loadScriptCS(fileNameAndPath);
        }

        [ScriptElement("Load a new VB script")]
        [ScriptElementCode("App.loadScriptVB(\"test.vb\");", null)]
        [ScriptElementParam("fileNameAndPath", "Filename and path")]
        [ScriptElementRemark("Current script will stop as soon as possible and onStop() will be called before loading the new script.")]
        public void loadScriptVB(string fileNameAndPath)
        {
            // Visual Basic twin of loadScriptCS; it differs only in the callback method it calls.
            m_systemAppCallback.loadScriptVB(fileNameAndPath);
        }

        [ScriptElement("Save the current state")]
        [ScriptElementCode("App.saveState(\"test.yace\");", null)]
        [ScriptElementParam("fileNameAndPath", "Filename and path")]
        public void saveState(string fileNameAndPath)
        {
            // Saving and loading state both pass the path straight to the callback.
            m_systemAppCallback.saveState(fileNameAndPath);
        }

        [ScriptElement("Load a saved state")]
        [ScriptElementCode("App.loadState(\"test.yace\");", null)]
        [ScriptElementParam("fileNameAndPath", "Filename and path")]
        public void loadState(string fileNameAndPath)
        {
            // The path is passed to the callback unchanged.
            m_systemAppCallback.loadState(fileNameAndPath);
        }

        [ScriptElement("Loads a disc image or program file")]
        [ScriptElementCode("App.load(\"demo.g64\");", null)]
        [ScriptElementParam("fileNameAndPath", "Filename and path")]
        [ScriptElementRemark("Program (.prg, .t64) files are loaded directly into memory. Disc images (.g64, .d64) are loaded into the selected drive")]
        public void load(string fileNameAndPath)
        {
            // The callback decides between loading into memory and inserting into a drive.
            m_systemAppCallback.load(fileNameAndPath);
        }

        [ScriptElement("Searches a disc image or program file and loads it")]
        [ScriptElementCode("App.searchAndLoad(\"demo.g64\");", null)]
        [ScriptElementParam("fileName", "Filename to be searched in Diskimage folder (see configuration).")]
        [ScriptElementParam("", "bool: true if the file was found")]
        [ScriptElementRemark("Program (.prg, .t64) files are loaded directly into memory. Disc images (.g64, .d64) are loaded into the selected drive")]
        public bool searchAndLoad(string fileName)
        {
            // Returns the callback's result, which the attribute describes as whether the file was
            // found.
            return m_systemAppCallback.searchAndLoad(fileName);
        }

        [ScriptElement("Gets or sets the selected disc drive")]
        [ScriptElementCode("App.SelectedDrive = 8;", null)]
        [ScriptElementRemark("Load operations will be done on the selected drive.")]
        [ScriptElementParam("", "Device ID, must be 8 or 9")]
        public int SelectedDrive
        {
            // No range check happens here; the value goes straight to the callback, which handles
            // anything other than 8 or 9.
            set { m_systemAppCallback.SelectedDrive = value; }
            get { return m_systemAppCallback.SelectedDrive; }
        }

        [ScriptElement("Gets or sets the selected input device for port 1")]
        [ScriptElementCode("App.InputPort1 = 1;", null)]
        [ScriptElementParam("", "0 = No device; 1 = Keyboard; 2...n = optional devices")]
        [ScriptElementRemark("The only wellknow device is the keyboard, all others may not be available on other configurations")]
        public int InputPort1
        {
            // The script-facing name InputPort1 maps onto the callback's SelectedJoystickId1; a
            // value of 0 means no device and 1 means the keyboard.
            set { m_systemAppCallback.SelectedJoystickId1 = value; }
            get { return m_systemAppCallback.SelectedJoystickId1; }
        }

        [ScriptElement("Gets or sets the selected input device for port 2")]
        [ScriptElementCode("App.InputPort2 = 1;", null)]
        [ScriptElementParam("", "0 = No device; 1 = Keyboard; 2...n = optional devices")]
        [ScriptElementRemark("The only wellknow device is the keyboard, all others may not be available on other configurations")]
        public int InputPort2
        {
            // Same mapping for port 2, using SelectedJoystickId2.
            set { m_systemAppCallback.SelectedJoystickId2 = value; }
            get { return m_systemAppCallback.SelectedJoystickId2; }
        }
    }
}

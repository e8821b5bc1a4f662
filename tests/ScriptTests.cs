/*
 * Compiles C# scripts against a TestMachine through ScriptInterface and checks their effects on
 * the computer, the drives, the clock and the application callback. App stands in for the
 * application and records each call as a string. Script wraps a body in a Script class derived
 * from ScriptBase, and Load runs ScriptInterface.load from the machine's folder. The tests cover
 * onStart driving the machine, compile and type errors, events reaching a script until unload, and
 * script exceptions raised through AutomationError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalvaTec;
using Xunit;
using YACEAutomation;
using YACERuntime;

namespace YACE.Tests
{
    public class ScriptTests
    {
        // the test's own application side, where MainWindow is the callback in the program
        class App : ISystemAppCallback
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Records caption and message joined by a colon and always answers Yes, so the tests
            /// compare only the text.
            /// </summary>
            public MessageResult showMessage(MessageFormat messageFormat, MessageChoose messageChoose, string caption, string message)
            {
                Calls.Add(caption + ":" + message);
                return MessageResult.Yes;
            }
            public void startCapture(string filenameAndPath, int maxLengthSeconds) { Calls.Add("capture " + filenameAndPath + " " + maxLengthSeconds); }
            public void startCapture(int maxLengthSeconds) { Calls.Add("capture " + maxLengthSeconds); }
            public void stopCapture() { Calls.Add("stopCapture"); }
            public void unloadScript() { Calls.Add("unloadScript"); }
            public void loadScriptCS(string fileNameAndPath) { Calls.Add("cs " + fileNameAndPath); }
            public void loadScriptVB(string fileNameAndPath) { Calls.Add("vb " + fileNameAndPath); }
            public void saveState(string fileName) { Calls.Add("saveState " + fileName); }
            public void loadState(string fileName) { Calls.Add("loadState " + fileName); }
            public void load(string fileNameAndPath) { Calls.Add("load " + fileNameAndPath); }
            /// <summary>
            /// Records the search and always reports success.
            /// </summary>
            public bool searchAndLoad(string fileName) { Calls.Add("search " + fileName); return true; }
            /// <summary>
            /// Drive 8 and joystick 1 are the starting values; a script can change SelectedDrive
            /// through its App.
            /// </summary>
            public int SelectedDrive { get; set; } = 8;
            public int SelectedJoystickId1 { get; set; } = 1;
            public int SelectedJoystickId2 { get; set; }
        }

        static string Script(string body)
        {
            // The body starts on line six, after two using lines, a blank line, the class line and
            // the brace, which is why a body error is reported as Line[6].
            return "using System;\r\nusing YACEAutomation;\r\n\r\npublic class Script : ScriptBase\r\n{\r\n" + body + "\r\n}";
        }

        // loads the script as MainWindow.activateScript does, from another current folder (as after an OpenFileDialog)
        static bool Load(ScriptInterface scripts, TestMachine machine, App app, string script)
        {
            // The current folder is restored in finally, even when load throws.
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = machine.Folder;
            try { return scripts.load(CodeProvider.ScriptLanguage.CSharp, script, machine.Clock, machine.Computer, machine.Drive8, machine.Drive9, app); }
            finally { Environment.CurrentDirectory = current; }
        }

        [Fact]
        public void ScriptOnStartDrivesTheMachine()
        {
            using (TestMachine machine = new TestMachine())
            using (ScriptInterface scripts = new ScriptInterface())
            {
                App app = new App();
                Recorder recorder = new Recorder();
                machine.Computer.setCallback(recorder);
                // onStart runs inside load, so its effects are checked as soon as load returns.
                Assert.True(Load(scripts, machine, app, Script(@"
    public override void onStart()
    {
        C64.writeMemory(0xC000, 0x42);
        C64.setBreakpoint(0xEA81);
        C64.setMemoryWriteBreakpoint(0xD020);
        C64.setOperationAddressName(0xEA81, ""IRQ"");
        C64.setOperationAddressComment(0xEA81, ""IRQ Routine"");
        C64.sendText(""RUN\n"");
        C64.setTraceLevelInfo(C64.getTraceModules()[0]);
        Drive8.writeMemory(0x0300, (byte)(C64.readMemory(0xC000) + 1));
        Drive8.setMemoryReadBreakpoint(0x1800);
        Drive9.pause();
        Global.NTSC = true;
        Global.BreakCycle = Global.Cycle + 1000;
        App.SelectedDrive = 9;
        App.load(""game.d64"");
        App.saveState(""s.yace"");
        App.showMessage(MessageFormat.Info, MessageChoose.Ok, ""state"", string.Format(""{0:X4} {1} {2} {3} {4}"",
            C64.RegisterPC, Drive8.getMemoryReadBreakpoint(0x1800), C64.getOperationAddressName(0xEA81), App.InputPort1, Drive9.Paused));
    }")));
                Assert.Equal("", scripts.getErrors());
                Assert.Equal(0x42, machine.Computer.readMemory(0xC000));
                Assert.True(machine.Computer.getBreakpoint(0xEA81));
                Assert.True(machine.Computer.getMemoryWriteBreakpoint(0xD020));
                Assert.Equal("IRQ", machine.Computer.getOperationAddressName(0xEA81));
                Assert.Equal("IRQ Routine", machine.Computer.getAddressComment(0xEA81));
                // RUN and the newline became 52 55 4E 0D at $0277 with the count 4 at $C6; the
                // newline is stored as 0x0D.
                Assert.Equal(4, machine.Computer.readMemory(0xC6));
                Assert.Equal(new[] { 0x52, 0x55, 0x4E, 0x0D }, Enumerable.Range(0x277, 4).Select(machine.Computer.readMemory));
                Assert.Equal(TraceModule.TraceModuleLevel.Info, machine.Computer.getTraceModules()[0].Level);
                // 0x42 + 1 = 0x43: the script read the byte back from the computer and wrote the
                // sum into drive 8.
                Assert.Equal(0x43, machine.Drive8.readMemory(0x0300));
                Assert.True(machine.Drive8.getMemoryReadBreakpoint(0x1800));
                // Pausing drive 9 shows up as single-step mode.
                Assert.True(machine.Drive9.isSingleStep());
                Assert.True(machine.Clock.isNTSC());
                Assert.Equal(9, app.SelectedDrive);
                // Only calls made through App are recorded, in order. The message shows the PC at
                // FCE2, the reset vector of TestMachine's kernal ROM, then the breakpoint and name
                // just set, 1 for App.InputPort1, and the paused drive 9.
                Assert.Equal(new[] { "load game.d64", "saveState s.yace", "state:FCE2 True IRQ 1 True" }, app.Calls);

                // The clock starts only now, so the script's BreakCycle of Cycle + 1000 stops the
                // computer between 1000 and 1100 cycles and reports a Break with reason Cycle.
                machine.Clock.addSystem(machine.Computer);
                machine.Clock.startSystemClock();
                // Debugs is filled while the clock runs, so it is read under the same lock the
                // Recorder writes with.
                Assert.True(Recorder.WaitFor(() => { lock (recorder.Debugs) return recorder.Debugs.Contains("Break FCE2 Cycle"); }));
                Assert.InRange(machine.Clock.getCurrentCycle(), 1000u, 1100u);
            }
        }

        [Fact]
        public void CompileErrorsAreReported()
        {
            // CheckScript returns null when the script compiles and the compiler errors otherwise;
            // misspelling reset gives exactly one CS1061.
            Assert.Null(ScriptInterface.CheckScript(CodeProvider.ScriptLanguage.CSharp, Script("public override void onStart() { C64.reset(); }")));
            System.CodeDom.Compiler.CompilerError[] errors = ScriptInterface.CheckScript(CodeProvider.ScriptLanguage.CSharp, Script("public override void onStart() { C64.rest(); }"));
            Assert.Equal("CS1061", Assert.Single(errors).ErrorNumber);

            using (TestMachine machine = new TestMachine())
            using (ScriptInterface scripts = new ScriptInterface())
            {
                // A failed compile makes load return false, sets HasErrors and formats each error
                // as Line[n] Error[code]: text.
                Assert.False(Load(scripts, machine, new App(), Script("public override void onStart() { int a = ; }")));
                Assert.True(scripts.HasErrors);
                Assert.Matches(@"^Line\[6\] Error\[CS\d+\]: .+", scripts.getErrors());
                // Compiling is not enough. A script without a class named Script, or with one not
                // derived from ScriptBase, fails with a Line[0] Error[0] message ending in a
                // newline.
                Assert.False(Load(scripts, machine, new App(), "public class Other { }"));
                Assert.Equal("Line[0] Error[0]: No 'Script' class defined in script" + Environment.NewLine, scripts.getErrors());
                Assert.False(Load(scripts, machine, new App(), "public class Script : System.MarshalByRefObject { }"));
                Assert.Equal("Line[0] Error[0]: 'Script' class is not of type 'ScriptBase'" + Environment.NewLine, scripts.getErrors());
            }
        }

        [Fact]
        public void EventsReachTheScriptUntilUnload()
        {
            using (TestMachine machine = new TestMachine())
            using (ScriptInterface scripts = new ScriptInterface())
            {
                App app = new App();
                Assert.True(Load(scripts, machine, app, Script(@"
    int frames;
    void Say(string what) { App.showMessage(MessageFormat.Info, MessageChoose.Ok, ""script"", what); }
    public override void onStop() { Say(""stop "" + frames); App.stopCapture(); }
    public override void onBreak(string system, int address, int rasterline, int rasterCycle, string reason, string message) { Say(string.Format(""break {0} {1:X4} {2} {3} {4} {5}"", system, address, rasterline, rasterCycle, reason, message)); }
    public override void onInfo(string system, InfoType infoType, object infoData) { Say(string.Format(""info {0} {1} {2}"", system, infoType, infoData)); }
    public override void onFrameEnd() { frames++; }
    public override void onButton(int buttonIndex) { Say(""button "" + buttonIndex); App.startCapture(""a.avi"", buttonIndex); }
    public override string[] Buttons { get { return new string[] { ""Test1"", ""Test2"" }; } }")));
                // Buttons comes from the script's own property once the script is loaded.
                Assert.Equal(new[] { "Test1", "Test2" }, scripts.Buttons);
                scripts.fireBreak("C64", 0xEA81, 50, 3, "Operation", "hit");
                scripts.fireInfo("1541-8", ScriptBase.InfoType.DriveTrack, 18);
                scripts.fireInfo("1541-9", ScriptBase.InfoType.DriveLED, true);
                scripts.fireFrameEnd();
                scripts.fireFrameEnd();
                scripts.fireButton(2);
                // unload calls the script's onStop, which sees the two counted frames and stops
                // capture. After that, fireButton(1) no longer reaches the script and Buttons is
                // null.
                scripts.unload();
                scripts.fireButton(1);
                Assert.Null(scripts.Buttons);
                // onFrameEnd only counts frames and adds no entry; the capture call passes the
                // button index as its length.
                Assert.Equal(new[] { "script:break C64 EA81 50 3 Operation hit", "script:info 1541-8 DriveTrack 18", "script:info 1541-9 DriveLED True",
                    "script:button 2", "capture a.avi 2", "script:stop 2", "stopCapture" }, app.Calls);
            }
        }

        [Fact]
        public void ScriptExceptionReachesAutomationError()
        {
            using (TestMachine machine = new TestMachine())
            using (ScriptInterface scripts = new ScriptInterface())
            {
                List<string> errors = new List<string>();
                // AutomationError receives the exception message of each failing script call.
                scripts.AutomationError += errors.Add;
                // Load still returns true although onStart throws, and that exception's message is
                // the first error.
                Assert.True(Load(scripts, machine, new App(), Script(@"
    public override void onStart() { throw new InvalidOperationException(""start failed""); }
    public override void onButton(int buttonIndex) { C64.writeMemory(0xC000, (byte)(10 / buttonIndex)); }
    public override string[] Buttons { get { throw new NotSupportedException(""no buttons""); } }")));
                // Button 0 divides by zero inside the script; the exception is reported, not
                // thrown here.
                scripts.fireButton(0);
                // The throwing Buttons getter is reported as the third error, and the property
                // yields null.
                Assert.Null(scripts.Buttons);
                Assert.Equal(new[] { "start failed", new DivideByZeroException().Message, "no buttons" }, errors);
            }
        }
    }
}

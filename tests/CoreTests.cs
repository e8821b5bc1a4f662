/*
 * Runs the YACE runtime end to end as xUnit facts. Each fact builds a TestMachine (computer,
 * drives 8 and 9, clock), uses its Folder for ROMs, logs and written files, and disposes it at the
 * end. The tests call the public wrappers (Computer, Clock, DiscDrive, Configuration,
 * RenderWindow3D, the YACE state functions and the automation globals) and watch the results
 * through a Recorder. Registered as callback or renderer, the Recorder collects debug, trace and
 * info strings and counts frames. Checks that depend on the running clock poll with
 * Recorder.WaitFor, sleep, or time the cycle counter with a Stopwatch, so they need wall-clock
 * time to pass.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using YACERuntime;

namespace YACE.Tests
{
    public class CoreTests
    {
        [Fact]
        public void StartMachineLoadsRomsAndRunsTheClock()
        {
            using (TestMachine machine = new TestMachine())
            {
                byte[] kernal = File.ReadAllBytes(Path.Combine(machine.Folder, "kernal.rom"));
                byte[] basic = File.ReadAllBytes(Path.Combine(machine.Folder, "basic.rom"));
                // Kernal byte 0x10 must appear at $E010 and BASIC byte 0x20 at $A020, so each ROM
                // is expected mapped from its base address ($E000 and $A000).
                Assert.Equal(kernal[0x10], machine.Computer.readMemory(0xE010));
                Assert.Equal(basic[0x20], machine.Computer.readMemory(0xA020));
                // After power-up and before the clock runs, the computer CPU is expected at $FCE2
                // and the drive CPU at $EAA0.
                Assert.Equal(0xFCE2, machine.Computer.getRegistersCPU().RegPC);
                Assert.Equal(0xEAA0, machine.Drive8.getRegistersCPU().RegPC);
                Assert.NotEqual(machine.Drive8.getSystemHandle(), machine.Drive9.getSystemHandle());

                // The renderer must be set and the computer added to the clock before both are
                // started, or no frames would be counted.
                Recorder renderer = new Recorder();
                machine.Computer.setRenderer(renderer);
                machine.Clock.addSystem(machine.Computer);
                machine.Computer.startComputer();
                machine.Clock.startSystemClock();
                uint start = machine.Clock.getCurrentCycle();
                // Waits for both conditions together: the clock at least 50000 cycles past the
                // sampled start and more than two frames handed to the renderer.
                Assert.True(Recorder.WaitFor(() => machine.Clock.getCurrentCycle() > start + 50000 && renderer.Frames > 2));
                Assert.NotEqual(IntPtr.Zero, renderer.LastBuffer);

                // The first sleep lets a frame already being drawn finish. The frame count taken
                // after it must not grow in the next 200 ms, proving a null renderer stops
                // delivery.
                machine.Computer.setRenderer(null);
                Thread.Sleep(100);
                int frames = renderer.Frames;
                Thread.Sleep(200);
                Assert.Equal(frames, renderer.Frames);
            }
        }

        [Fact]
        public void MissingOrShortRomIsReported()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                // Each constructor call must fail, either on a missing file or on a ROM too short
                // for its slot. Drive ROMs are checked like the computer's.
                string shortRom = machine.Rom("short.rom", 0x100);
                string basic = Path.Combine(machine.Folder, "basic.rom"), chars = Path.Combine(machine.Folder, "char.rom");
                Assert.Throws<FileNotFoundException>(() => new Computer(machine.Clock, Path.Combine(machine.Folder, "none.rom"), basic, chars));
                Assert.Throws<InvalidDataException>(() => new Computer(machine.Clock, shortRom, basic, chars));
                Assert.Throws<InvalidDataException>(() => new DiscDrive(machine.Clock, machine.Computer, 8, shortRom, shortRom));
            }
        }

        [Fact]
        public void RunControlAndBreakAtCycle()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                Recorder recorder = new Recorder();
                machine.Computer.setCallback(recorder);
                machine.Clock.addSystem(machine.Computer);

                // Pause enters single-step, and a step stays in it. Each transition reports one
                // debug string: kind, PC in hex and reason.
                machine.Computer.pause();
                Assert.True(machine.Computer.isSingleStep());
                machine.Computer.step();
                Assert.True(machine.Computer.isSingleStep());
                machine.Computer.run();
                Assert.False(machine.Computer.isSingleStep());
                Assert.Equal(new[] { "Break FCE2 Pause", "Break FCE2 Step", "Run FCE2 Run" }, recorder.Debugs);

                machine.Computer.writeMemory(0xFFFC, 0x34);
                machine.Computer.writeMemory(0xFFFD, 0x12);
                machine.Computer.reset();
                CPURegisters registers = machine.Computer.getRegistersCPU();
                Assert.Equal(0x1234, registers.RegPC);
                Assert.Equal(0xFD, registers.RegSP);
                Assert.True(registers.FlagI);
                Assert.False(registers.FlagC);

                // With a break cycle of 20000, the running clock must halt on exactly that cycle
                // and put the computer in single-step with reason Cycle.
                machine.Clock.setBreakCycle(20000);
                machine.Clock.startSystemClock();
                Assert.True(Recorder.WaitFor(() => machine.Computer.isSingleStep()));
                Assert.Equal("Break 1234 Cycle", recorder.Debugs.Last());
                uint cycle = machine.Clock.getCurrentCycle();
                Assert.Equal(20000u, cycle);
                // The counter must not move during the 100 ms sleep, showing the clock stays
                // halted rather than merely slowed.
                Thread.Sleep(100);
                Assert.Equal(cycle, machine.Clock.getCurrentCycle());
            }
        }

        [Fact]
        public void BreakpointsAndLabels()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                Recorder recorder = new Recorder();
                Computer computer = machine.Computer;
                computer.setCallback(recorder);

                // Execute, read and write breakpoints are kept per address and per kind. The next
                // check shows a neighbouring address or another kind stays unset.
                computer.setBreakpoint(0xEA81, true);
                computer.setMemoryReadBreakpoint(0xD020, true);
                computer.setMemoryWriteBreakpoint(0x0400, true);
                Assert.True(computer.getBreakpoint(0xEA81) && computer.getMemoryReadBreakpoint(0xD020) && computer.getMemoryWriteBreakpoint(0x0400));
                Assert.False(computer.getBreakpoint(0xEA82) || computer.getMemoryReadBreakpoint(0x0400) || computer.getMemoryWriteBreakpoint(0xD020));

                // A write beside the watched address ($0401) gives no break. A write to $0400
                // through writeMemory gives exactly one MemoryWrite break and single-step.
                computer.writeMemory(0x0401, 7);
                Assert.Equal(7, computer.readMemory(0x0401));
                Assert.Empty(recorder.Debugs);
                computer.writeMemory(0x0400, 1);
                Assert.Equal("Break 0400 MemoryWrite", recorder.Debugs.Single());
                Assert.True(computer.isSingleStep());
                // The computer must be running again before the read break at $D020 can show up as
                // the newest debug entry.
                computer.run();
                computer.readMemory(0xD020);
                Assert.Equal("Break D020 MemoryRead", recorder.Debugs.Last());

                computer.setBreakpoint(0xEA81, false);
                computer.setMemoryReadBreakpoint(0xD020, false);
                Assert.False(computer.getBreakpoint(0xEA81) || computer.getMemoryReadBreakpoint(0xD020));

                // An address with no label gives an empty string, not null.
                computer.setOperationAddressName(0xEA81, "IRQ");
                computer.setAddressComment(0xEA81, "IRQ routine");
                Assert.Equal("IRQ", computer.getOperationAddressName(0xEA81));
                Assert.Equal("IRQ routine", computer.getAddressComment(0xEA81));
                Assert.Equal("", computer.getOperationAddressName(0xEA82));
            }
        }

        [Fact]
        public void TraceModulesReachCallbackAndLogFile()
        {
            using (TestMachine machine = new TestMachine())
            {
                Recorder recorder = new Recorder();
                machine.Computer.setCallback(recorder);
                // Module order is fixed, so index 0 is the CPU. Drives list VIA1, VIA2 and disc in
                // place of the computer's chips.
                Assert.Equal(new[] { "CPU", "VIC", "SID", "CIA1", "CIA2", "memory" }, machine.Computer.getTraceModules().Select(m => m.Name));
                Assert.Equal(new[] { "CPU", "VIA1", "VIA2", "disc" }, machine.Drive9.getTraceModules().Select(m => m.Name));

                TraceModule cpu = machine.Computer.getTraceModules()[0];
                // Tracing starts Off, so the pause that follows must produce no trace entry.
                Assert.Equal(TraceModule.TraceModuleLevel.Off, cpu.Level);
                machine.Computer.pause();
                Assert.Empty(recorder.Traces);

                // Changing Level on the returned module is visible through a fresh getTraceModules
                // call. Info then lets the reset trace through, prefixed "I", system "C64" and
                // module "CPU".
                cpu.Level = TraceModule.TraceModuleLevel.Info;
                Assert.Equal(TraceModule.TraceModuleLevel.Info, machine.Computer.getTraceModules()[0].Level);
                machine.Computer.run();
                machine.Computer.reset();
                Assert.Equal(new[] { "I C64 CPU Reset, PC=$FCE2" }, recorder.Traces);

                // At Verbose the pause adds a "V" run-control entry after the reset entry, at
                // index 1.
                cpu.Level = TraceModule.TraceModuleLevel.Verbose;
                Assert.Equal(TraceModule.TraceModuleLevel.Verbose, machine.Computer.getTraceModules()[0].Level);
                machine.Computer.pause();
                Assert.StartsWith("V C64 CPU Run control", recorder.Traces[1]);
                // Both messages also go to log-C64.log in the folder. Drive 8 traced nothing, so
                // no log file is created for it.
                string log = File.ReadAllText(Path.Combine(machine.Folder, "log-C64.log"));
                Assert.Contains("Reset, PC=$FCE2", log);
                Assert.Contains("Break at $FCE2: Pause", log);
                Assert.False(File.Exists(Path.Combine(machine.Folder, "log-1541-8.log")));

                // a log folder that was removed: the message reaches the callback, the file is skipped
                YACERuntime.YACE.setTraceFilePath(Path.Combine(machine.Folder, "removed"));
                // Even with the trace path pointing at a removed folder, reset must still reach
                // the callback.
                machine.Computer.reset();
                Assert.Equal("I C64 CPU Reset, PC=$FCE2", recorder.Traces.Last());
            }
        }

        [Fact]
        public void ConfigurationContextsSaveAndReload()
        {
            // A random file name in the temp folder keeps runs apart. The finally block deletes it
            // whether or not an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                Configuration config = new Configuration(file);
                // Missing contexts and keys give null from every read type, so callers can tell
                // "absent" from a stored value.
                Assert.Null(config.getContext("Views"));
                Assert.Null(config.readString("Missing"));
                Assert.Null(config.readInt("Missing"));
                Assert.Null(config.readBool("Missing"));
                // A value holding '=', a newline and brackets must survive the file format
                // unchanged. An empty value must reload as "" rather than null.
                config.writeString("Text", "a=b\nline [two]");
                config.writeString("Kernal", "");
                Configuration views = config.createContext("3D").createContext("Views");
                views.writeInt("Count", -42);
                views.writeBool("Stereo", true);
                // save is called on a nested context, yet the reload finds the root's Text and
                // Kernal keys too, so saving any context writes the whole file.
                views.save();

                Configuration reloaded = new Configuration(file);
                Assert.Equal("a=b\nline [two]", reloaded.readString("Text"));
                Assert.Equal("", reloaded.readString("Kernal"));
                Configuration reloadedViews = reloaded.getContext("3D").getContext("Views");
                Assert.Equal(-42, reloadedViews.readInt("Count"));
                Assert.True(reloadedViews.readBool("Stereo"));
                // A key stored as a bool reads back as null through readInt, so reads are typed.
                Assert.Null(reloadedViews.readInt("Stereo"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PresetKeepsTheViewSettings()
        {
            using (TestMachine machine = new TestMachine())
            {
                Configuration config = new Configuration(Path.Combine(machine.Folder, "YACE.cfg"));
                Configuration views = config.createContext("3D").createContext("Views");
                // The window is bound to the Views context by its handle, so SetViewMode and the
                // preset calls act on the keys the test reads.
                int mode = RenderWindow3D.FindDisplayMode(1280, 720, 60, 1, false);
                using (RenderWindow3D window = new RenderWindow3D(false, mode, false, machine.Computer.getSystemHandle(), machine.Drive8.getSystemHandle(), machine.Drive9.getSystemHandle(), views.getSystemHandle()))
                {
                    window.SetViewMode(RenderWindow3D.DisplayMode.ScreenWith3D);
                    views.createContext("Camera").writeString("Position", "1.5,2,-3");
                    string preset = Path.Combine(machine.Folder, "view.y3d");
                    // The preset must capture ViewMode and the Camera sub-context as they stand
                    // when saved.
                    window.SavePreset(preset);

                    window.SetViewMode(RenderWindow3D.DisplayMode.Edit3D);
                    views.getContext("Camera").writeString("Position", "0,0,0");
                    views.writeString("Other", "x");
                    // After loading, Camera and ViewMode return to the saved values. The Other key
                    // written after the save is gone, so a preset replaces the Views context
                    // instead of merging into it.
                    window.LoadPreset(preset);
                    Assert.Equal((int)RenderWindow3D.DisplayMode.ScreenWith3D, views.readInt("ViewMode"));
                    Assert.Equal("1.5,2,-3", views.getContext("Camera").readString("Position"));
                    Assert.Null(views.readString("Other"));

                    // a missing preset changes nothing
                    window.SetViewMode(RenderWindow3D.DisplayMode.Flat2DEmu);
                    // A nonexistent preset file leaves the Flat2DEmu mode in place.
                    window.LoadPreset(Path.Combine(machine.Folder, "missing.y3d"));
                    Assert.Equal((int)RenderWindow3D.DisplayMode.Flat2DEmu, views.readInt("ViewMode"));
                }
            }
        }

        [Fact]
        public void StateRoundTripsAndEmptyContextFails()
        {
            using (TestMachine machine = new TestMachine())
            {
                string file = Path.Combine(machine.Folder, "state.yace");
                Computer computer = machine.Computer;
                Clock clock = machine.Clock;
                DiscDrive[] drives = { machine.Drive8, machine.Drive9 };
                // The state is taken from memory values, a paused computer and drive 8 holding an
                // empty disc. The saved State context must carry a non-empty Preview.
                computer.writeMemory(0x0400, 0x55);
                computer.writeMemory(0xD020, 2);
                computer.pause();
                machine.Drive8.insertEmptyDisc();
                Configuration context = new Configuration(file);
                YACERuntime.YACE.saveState(context, computer, clock, drives);
                context.save();
                Assert.NotEmpty(context.getContext("State").readString("Preview"));

                // These three changes (memory, run mode, ejected disc) are all undone by
                // loadState, which returns 0 on success.
                computer.writeMemory(0x0400, 0);
                computer.run();
                machine.Drive8.ejectDisk();
                Recorder recorder = new Recorder();
                machine.Drive8.setCallback(recorder);
                // computer, clock and drives go by ref, so loadState may hand back different
                // objects. The asserts read through the variables afterwards.
                Assert.Equal(0, YACERuntime.YACE.loadState(new Configuration(file), ref computer, ref clock, ref drives));
                Assert.Equal(0x55, computer.readMemory(0x0400));
                Assert.True(computer.isSingleStep());
                // Restoring the disc into drive 8 is reported to that drive's callback as
                // DiskChanged=1.
                Assert.Contains("DiskChanged=1", recorder.Infos);

                // A state file that does not exist must give a non-zero result.
                Assert.NotEqual(0, YACERuntime.YACE.loadState(new Configuration(Path.Combine(machine.Folder, "none.yace")), ref computer, ref clock, ref drives));

                // a state without drive 9 loads nothing
                Configuration drive8Only = new Configuration(Path.Combine(machine.Folder, "drive8.yace"));
                // drive8Only is never written to disk, so the same in-memory context is loaded.
                // Its one drive does not match the two in use: the load returns 2 and memory keeps
                // 1, so nothing was applied.
                YACERuntime.YACE.saveState(drive8Only, computer, clock, new[] { machine.Drive8 });
                computer.writeMemory(0x0400, 1);
                Assert.Equal(2, YACERuntime.YACE.loadState(drive8Only, ref computer, ref clock, ref drives));
                Assert.Equal(1, computer.readMemory(0x0400));
            }
        }

        [Fact]
        public void TimingFollowsNtscAndSpeed()
        {
            using (TestMachine machine = new TestMachine())
            {
                YACEAutomation.SystemGlobal global = new YACEAutomation.SystemGlobal(machine.Clock, machine.Computer, new[] { machine.Drive8, machine.Drive9 });
                Assert.False(global.NTSC);
                // Setting NTSC through the automation global must switch the clock itself.
                global.NTSC = true;
                Assert.True(machine.Clock.isNTSC());

                machine.Clock.startSystemClock();
                double normal = Rate(machine.Clock);
                // Each Rate call takes 300 ms. The maximum-speed reading follows the speed change
                // at once, and must still exceed four times the normal rate.
                global.Speed = YACEAutomation.Speed.Maximum;
                double maximum = Rate(machine.Clock);
                // Normal speed must be within 50% either side of 1022727 cycles per second.
                Assert.InRange(normal, 1022727 * 0.5, 1022727 * 1.5);
                Assert.True(maximum > normal * 4, maximum + " " + normal);
            }
        }

        static double Rate(Clock clock)
        {
            Stopwatch watch = Stopwatch.StartNew();
            uint start = clock.getCurrentCycle();
            Thread.Sleep(300);
            // The uint subtraction wraps, so the difference stays right even if the counter
            // overflows between the two reads. The measured elapsed time is used in place of the
            // requested 300 ms, since Sleep can run long.
            return (clock.getCurrentCycle() - start) / watch.Elapsed.TotalSeconds;
        }
    }
}

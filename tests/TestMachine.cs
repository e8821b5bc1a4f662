/*
 * Provides two shared fixtures. Recorder is an ICallback that turns the core's debug, info and
 * trace reports into strings and counts frames. TestMachine builds a clock, a computer and, unless
 * told otherwise, drives 8 and 9 on patterned ROM files in a fresh temporary folder. Construction
 * starts the runtime and points tracing at that folder before any system is created. Dispose stops
 * the clock and releases the drives, computer and clock before shutting down the runtime and
 * deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using YACERuntime;

// the core's trace folder and handles are process-wide, as in the program
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace YACE.Tests
{
    // what the core reports through ICallback, as MainWindow receives it
    public class Recorder : ICallback
    {
        /// <summary>
        /// Each list is written under its own lock, so a test polling it while the clock runs, as
        /// with Debugs, must take the same lock.
        /// </summary>
        public readonly List<string> Debugs = new List<string>(), Traces = new List<string>(), Infos = new List<string>();
        public int Frames, Rasterline, RasterCycle;
        public IntPtr LastBuffer;

        public void debug(IntPtr source, ICallback.DebugState debuggerState, int address, int rasterline, int rasterCycle, string reason, string message)
        {
            lock (Debugs)
            {
                Debugs.Add(string.Format("{0} {1:X4} {2}", debuggerState, address, reason));
                Rasterline = rasterline;
                RasterCycle = rasterCycle;
            }
        }
        public void info(IntPtr source, int key, IntPtr data)
        {
            // The key appears by its InfoKey name and the data pointer as a number, e.g.
            // DriveTrack=34.
            lock (Infos) Infos.Add(string.Format("{0}={1}", (EmulationSystem.InfoKey)key, data.ToInt64()));
        }
        public void trace(IntPtr source, sbyte level, string systemName, string moduleName, int cycle, int opCodePointer, string message)
        {
            // The level is written as a character.
            lock (Traces) Traces.Add(string.Format("{0} {1} {2} {3}", (char)level, systemName, moduleName, message));
        }
        public void frameStart(IntPtr source, IntPtr context) { }
        public void frameEnd(IntPtr source, IntPtr context, int width, int height, IntPtr sourceBuffer, int backColor)
        {
            LastBuffer = sourceBuffer;
            // Interlocked keeps the count exact when frames end on another thread.
            Interlocked.Increment(ref Frames);
        }
        public void frameLine(IntPtr source, IntPtr context, int line, int width, IntPtr sourceBuffer) { }
        /// <summary>
        /// Returns true and leaves the crop values as given.
        /// </summary>
        public bool frameCrop(IntPtr source, IntPtr context, ref int firstLine, ref int lastLine, ref int firstX, ref int lastX, ref bool scanLineEffect) { return true; }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            // Polls every 10 ms up to the limit, then checks once more, so a condition that turns
            // true at the last moment still counts.
            for (int waited = 0; waited < milliseconds; waited += 10)
            {
                if (condition()) return true;
                Thread.Sleep(10);
            }
            return condition();
        }
    }

    // the machine as MainWindow starts it, on ROM files made in a folder of the test's own
    public class TestMachine : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "yace-" + Guid.NewGuid().ToString("N"));
        public Clock Clock;
        public Computer Computer;
        public DiscDrive Drive8, Drive9;

        public string Rom(string name, int size, int resetVector = -1)
        {
            byte[] data = new byte[size];
            // Each byte is i * 7 plus the name length, so ROMs whose names differ in length get
            // different contents.
            for (int i = 0; i < size; i++) data[i] = (byte)(i * 7 + name.Length);
            // The vector is stored little-endian in the fourth and third bytes from the end; for
            // 0xFCE2 in an 8 KB ROM, E2 goes to 0x1FFC and FC to 0x1FFD.
            if (resetVector >= 0)
            {
                data[size - 4] = (byte)resetVector;
                data[size - 3] = (byte)(resetVector >> 8);
            }
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is released again for the server
            // under test.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public TestMachine(bool drives = true)
        {
            Directory.CreateDirectory(Folder);
            // startup comes before setTraceFilePath and before any system is built; shutdown in
            // Dispose comes after all of them are disposed.
            YACERuntime.YACE.startup();
            YACERuntime.YACE.setTraceFilePath(Folder);
            Clock = new Clock();
            Computer = new Computer(Clock, Rom("kernal.rom", 0x2000, 0xFCE2), Rom("basic.rom", 0x2000), Rom("char.rom", 0x1000));
            if (drives)
            {
                // Both drives load the same two ROM files.
                string c000 = Rom("1541-c000.rom", 0x2000), e000 = Rom("1541-e000.rom", 0x2000, 0xEAA0);
                Drive8 = new DiscDrive(Clock, Computer, 8, c000, e000);
                Drive9 = new DiscDrive(Clock, Computer, 9, c000, e000);
            }
        }

        public void Dispose()
        {
            Clock.stopSystemClock();
            // Drive8 and Drive9 are always created together, so checking Drive8 covers both.
            if (Drive8 != null) { Drive8.Dispose(); Drive9.Dispose(); }
            Computer.Dispose();
            Clock.Dispose();
            YACERuntime.YACE.shutdown();
            // A folder that cannot be deleted is left behind, and the IOException is ignored.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}

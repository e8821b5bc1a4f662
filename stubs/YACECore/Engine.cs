// Stand-in for the native YACE emulation engine (the C++ core of YACERuntime.dll): systems with 64 KB memory,
// held CPU registers (no instruction execution), breakpoints, and a clock thread that counts cycles and raises frames.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace YACERuntime
{
    internal static class Handles
    {
        static long s_next = 0x1000;
        static readonly Dictionary<ulong, object> s_objects = new Dictionary<ulong, object>();

        public static ulong Add(object value)
        {
            ulong handle = (ulong)Interlocked.Add(ref s_next, 0x10);
            lock (s_objects) s_objects[handle] = value;
            return handle;
        }

        public static T Get<T>(ulong handle) where T : class
        {
            lock (s_objects) return s_objects.TryGetValue(handle, out object value) ? value as T : null;
        }

        public static void Remove(ulong handle)
        {
            lock (s_objects) s_objects.Remove(handle);
        }
    }

    internal class CoreSystem
    {
        public ulong Handle;
        public string Name;
        public string[] TraceModules;
        public enumTraceLevel[] TraceLevels;
        public CoreClock Clock;
        public byte[] Memory = new byte[0x10000];
        public int A, X, Y, SP = 0xFD, PC, P = 0x24;
        public volatile bool Paused;
        public bool Started;
        public readonly HashSet<int> Breakpoints = new HashSet<int>(), ReadBreakpoints = new HashSet<int>(), WriteBreakpoints = new HashSet<int>();
        public readonly Dictionary<int, string> AddressNames = new Dictionary<int, string>(), AddressComments = new Dictionary<int, string>();

        public CoreSystem(CoreClock clock, string name, params string[] traceModules)
        {
            Clock = clock;
            Name = name;
            TraceModules = traceModules;
            TraceLevels = new enumTraceLevel[traceModules.Length];
            Handle = Handles.Add(this);
        }

        public static byte[] LoadRom(string path, int size)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                throw new System.IO.FileNotFoundException("ROM file not found", path);
            byte[] data = System.IO.File.ReadAllBytes(path);
            if (data.Length < size)
                throw new System.IO.InvalidDataException(string.Format("ROM file {0} holds {1} bytes, {2} expected", path, data.Length, size));
            return data;
        }

        public void Reset()
        {
            PC = Memory[0xFFFC] | (Memory[0xFFFD] << 8);
            SP = 0xFD;
            P = 0x24;
            A = X = Y = 0;
            Module1.trace(this, 0, enumTraceLevel.TraceInf, "Reset, PC=${0:X4}", PC);
        }

        public unsafe void RaiseDebug(DebuggerState state, int address, string reason, string message)
        {
            if (state == DebuggerState.DebuggerBreak)
            {
                Paused = true;
                Module1.trace(this, 0, enumTraceLevel.TraceInf, "Break at ${0:X4}: {1} {2}", address, reason, message);
            }
            IntPtr pReason = Marshal.StringToHGlobalAnsi(reason ?? "");
            IntPtr pMessage = Marshal.StringToHGlobalAnsi(message ?? "");
            try
            {
                int line = Clock == null ? 0 : Clock.Rasterline(Clock.Cycles);
                int lineCycle = Clock == null ? 0 : Clock.RasterCycle(Clock.Cycles);
                Module1.debuggerCallback(Handle, state, address, line, lineCycle, (sbyte*)pReason, (sbyte*)pMessage);
            }
            finally
            {
                Marshal.FreeHGlobal(pReason);
                Marshal.FreeHGlobal(pMessage);
            }
        }

        public unsafe void RaiseInfo(EmulationSystem.InfoKey key, long value)
        {
            Module1.infoCallback(Handle, (int)key, (void*)value);
        }

        public virtual int Read(int address)
        {
            address &= 0xFFFF;
            Module1.trace(this, TraceModules.Length - 1, enumTraceLevel.TraceDebug, "Read ${0:X4}", address);
            if (ReadBreakpoints.Contains(address)) RaiseDebug(DebuggerState.DebuggerBreak, address, "MemoryRead", string.Format("Read ${0:X4}", address));
            return Memory[address];
        }

        public virtual void Write(int address, int value)
        {
            address &= 0xFFFF;
            Memory[address] = (byte)value;
            Module1.trace(this, TraceModules.Length - 1, enumTraceLevel.TraceDebug, "Write ${0:X4}=${1:X2}", address, value & 0xFF);
            if (WriteBreakpoints.Contains(address)) RaiseDebug(DebuggerState.DebuggerBreak, address, "MemoryWrite", string.Format("Write ${0:X4}=${1:X2}", address, value & 0xFF));
        }

        public virtual void Frame() { }

        // the first cycle in (before, after] at which the system breaks for a raster line, 0 for none
        public virtual uint RasterBreak(uint before, uint after) { return 0; }
    }

    internal class CoreClock
    {
        public ulong Handle;
        public readonly List<CoreSystem> Systems = new List<CoreSystem>();
        public bool NTSC;
        public float Speed = 1;
        long m_cycles;
        public uint BreakCycle;
        Thread m_thread;
        volatile bool m_running;

        public CoreClock() { Handle = Handles.Add(this); }

        public uint Cycles { get { return (uint)Interlocked.Read(ref m_cycles); } set { Interlocked.Exchange(ref m_cycles, value); } }
        public int Frequency { get { return NTSC ? 1022727 : 985248; } }
        public int Lines { get { return NTSC ? 263 : 312; } }
        public int CyclesPerLine { get { return NTSC ? 65 : 63; } }

        // where the beam stands at a cycle: its raster line, and the half cycle in that line at which the CPU runs
        public int Rasterline(uint cycle) { return (int)(cycle / (uint)CyclesPerLine % (uint)Lines); }
        public int RasterCycle(uint cycle) { return (int)(cycle % (uint)CyclesPerLine) * 2 + 1; }

        public void Start()
        {
            if (m_running) return;
            m_running = true;
            m_thread = new Thread(Run) { IsBackground = true, Name = "YACE clock" };
            m_thread.Start();
        }

        public void Stop()
        {
            m_running = false;
            if (m_thread != null && m_thread != Thread.CurrentThread) m_thread.Join();
            m_thread = null;
        }

        bool Running()
        {
            lock (Systems)
            {
                if (Systems.Count == 0) return true;
                foreach (CoreSystem system in Systems)
                    if (!system.Paused) return true;
            }
            return false;
        }

        void Run()
        {
            double frameCycles = 0;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            double last = 0;
            while (m_running)
            {
                Thread.Sleep(5);
                double now = watch.Elapsed.TotalSeconds;
                double elapsed = now - last;
                last = now;
                if (!Running()) continue;
                uint before = Cycles;
                uint delta = (uint)(elapsed * Frequency * Speed);
                uint after = before + delta;
                if (BreakCycle != 0 && before < BreakCycle && after >= BreakCycle)
                {
                    Cycles = BreakCycle;
                    BreakCycle = 0;
                    CoreSystem[] systems;
                    lock (Systems) systems = Systems.ToArray();
                    foreach (CoreSystem system in systems)
                        system.RaiseDebug(DebuggerState.DebuggerBreak, system.PC, "Cycle", string.Format("Cycle {0}", Cycles));
                    continue;
                }
                CoreSystem lineBreak = null;
                lock (Systems)
                    foreach (CoreSystem system in Systems)
                    {
                        uint at = system.RasterBreak(before, after);
                        if (at != 0) { after = at; lineBreak = system; }
                    }
                if (lineBreak != null)
                {
                    Cycles = after;
                    lineBreak.RaiseDebug(DebuggerState.DebuggerBreak, lineBreak.PC, "Rasterline", string.Format("Rasterline {0}", Rasterline(after)));
                    continue;
                }
                Cycles = after;
                frameCycles += delta;
                int cyclesPerFrame = Lines * CyclesPerLine;
                if (frameCycles >= cyclesPerFrame)
                {
                    frameCycles %= cyclesPerFrame;
                    CoreSystem[] systems;
                    lock (Systems) systems = Systems.ToArray();
                    foreach (CoreSystem system in systems)
                        system.Frame();
                }
            }
        }
    }
}

internal partial class Module1
{
    internal static ulong createSystemClock()
    {
        return new YACERuntime.CoreClock().Handle;
    }

    internal static void deleteSystemClock(ulong hClock)
    {
        YACERuntime.CoreClock clock = YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock);
        if (clock != null) clock.Stop();
        YACERuntime.Handles.Remove(hClock);
    }

    internal static void startSystemClock(ulong hClock)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).Start();
    }

    internal static void stopSystemClock(ulong hClock)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).Stop();
    }

    internal static void addSystemClock(ulong hClock, ulong hSystem)
    {
        YACERuntime.CoreClock clock = YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock);
        YACERuntime.CoreSystem system = YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem);
        lock (clock.Systems) if (!clock.Systems.Contains(system)) clock.Systems.Add(system);
    }

    internal static void remSystemClock(ulong hClock, ulong hSystem)
    {
        YACERuntime.CoreClock clock = YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock);
        lock (clock.Systems) clock.Systems.Remove(YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem));
    }

    internal static void setSpeed(ulong hClock, float speed)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).Speed = speed;
    }

    internal static int isNTSC(ulong hClock)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).NTSC ? 1 : 0;
    }

    internal static void setNTSC(ulong hClock, int ntsc)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).NTSC = ntsc != 0;
    }

    internal static uint getCurrentCycle(ulong hClock)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).Cycles;
    }

    internal static void setBreakCycle(ulong hClock, uint cycle)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreClock>(hClock).BreakCycle = cycle;
    }

    internal static void setRunControl(ulong hSystem, YACERuntime.enumRunControl runControl)
    {
        YACERuntime.CoreSystem system = YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem);
        trace(system, 0, YACERuntime.enumTraceLevel.TraceVerbose, "Run control " + runControl);
        if (runControl == YACERuntime.enumRunControl.enumRunControlRun)
        {
            system.Paused = false;
            system.RaiseDebug(YACERuntime.DebuggerState.DebuggerRun, system.PC, "Run", "");
        }
        else
        {
            system.RaiseDebug(YACERuntime.DebuggerState.DebuggerBreak, system.PC, runControl == YACERuntime.enumRunControl.enumRunControlStep ? "Step" : "Pause", "");
        }
    }

    internal static void resetComputer(ulong hClock, ulong hSystem, int hard)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).Reset();
    }

    internal static int isSingleStep(ulong hSystem)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).Paused ? 1 : 0;
    }

    internal static int readMemory(ulong hSystem, int address)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).Read(address);
    }

    internal static void writeMemory(ulong hSystem, int address, int value)
    {
        YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).Write(address, value);
    }

    internal static unsafe void getRegistersCPU(ulong hSystem, int* pRegisters)
    {
        YACERuntime.CoreSystem system = YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem);
        pRegisters[0] = system.A;
        pRegisters[1] = system.X;
        pRegisters[2] = system.Y;
        pRegisters[3] = system.SP;
        pRegisters[4] = system.PC;
        pRegisters[5] = system.P;
    }

    static void setBreak(System.Collections.Generic.HashSet<int> breakpoints, int address, int enable)
    {
        lock (breakpoints)
        {
            if (enable != 0) breakpoints.Add(address & 0xFFFF);
            else breakpoints.Remove(address & 0xFFFF);
        }
    }

    internal static void setBreakpoint(ulong hSystem, int address, int enable)
    {
        setBreak(YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).Breakpoints, address, enable);
    }

    internal static int getBreakpoint(ulong hSystem, int address)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).Breakpoints.Contains(address & 0xFFFF) ? 1 : 0;
    }

    internal static void setMemoryReadBreakpoint(ulong hSystem, int address, int enable)
    {
        setBreak(YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).ReadBreakpoints, address, enable);
    }

    internal static int getMemoryReadBreakpoint(ulong hSystem, int address)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).ReadBreakpoints.Contains(address & 0xFFFF) ? 1 : 0;
    }

    internal static void setMemoryWriteBreakpoint(ulong hSystem, int address, int enable)
    {
        setBreak(YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).WriteBreakpoints, address, enable);
    }

    internal static int getMemoryWriteBreakpoint(ulong hSystem, int address)
    {
        return YACERuntime.Handles.Get<YACERuntime.CoreSystem>(hSystem).WriteBreakpoints.Contains(address & 0xFFFF) ? 1 : 0;
    }
}

/*
 * Base wrapper around a native emulated-system handle, which a derived class supplies through
 * setSystemHandle; until then the handle is IntPtr.Zero. Each method converts the handle to ulong
 * and forwards to the native module for run control, reset, memory access, breakpoints, labels,
 * trace modules and CPU registers. reset also needs the Clock given to the constructor.
 * setCallback registers an ICallback in the shared Statics table under this handle, which is how
 * native callbacks reach managed code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using YACERuntime;

namespace YACERuntime
{
public class EmulationSystem
{
    /// <summary>
    /// A callback registered with setCallback stays keyed under the handle value it had at that
    /// moment; changing the handle afterwards leaves the entry under the old key.
    /// </summary>
    protected System.IntPtr m_systemHandle;
    private CPURegisters m_cpuRegisters;
    private Clock m_clock;

    public EmulationSystem(Clock clock)
    {
        m_cpuRegisters = new CPURegisters();
        m_clock = clock;
    }

    public System.IntPtr getSystemHandle()
    {
        return m_systemHandle;
    }

    public void run()
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        // run, step and pause differ only in the run-control value they send.
        Module1.setRunControl(hSystem, enumRunControl.enumRunControlRun);
    }

    public void step()
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setRunControl(hSystem, enumRunControl.enumRunControlStep);
    }

    public void pause()
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setRunControl(hSystem, enumRunControl.enumRunControlPause);
    }

    public void reset()
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        ulong hClock = (ulong)m_clock.getSystemHandle().ToInt64();
        // Unlike the other control methods, reset needs the clock handle as well, taken from the
        // Clock passed to the constructor.
        Module1.resetComputer(hClock, hSystem, 1);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool isSingleStep()
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return Module1.isSingleStep(hSystem) != 0;
    }

    public void writeMemory(int address, int value)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.writeMemory(hSystem, address, value);
    }

    public CPURegisters getRegistersCPU()
    {
        // Each call refreshes and returns the same shared instance, so an earlier result changes
        // under the caller; CreateCopy keeps a snapshot.
        m_cpuRegisters.read(this);
        return m_cpuRegisters;
    }

    public unsafe string getOperationAddressName(int address)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return new string(Module1.getOperationAddressName(hSystem, address));
    }

    public unsafe string getAddressComment(int address)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return new string(Module1.getAddressComment(hSystem, address));
    }

    public void setBreakpoint(int address, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool enable)
    {
        // Breakpoint enables go to the native side as 1 or 0, and the getters treat any nonzero
        // result as set; the read and write breakpoint pairs follow the same pattern.
        int enableInt = enable ? 1 : 0;
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setBreakpoint(hSystem, address, enableInt);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool getBreakpoint(int address)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return Module1.getBreakpoint(hSystem, address) != 0;
    }

    public void setMemoryReadBreakpoint(int address, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool enable)
    {
        int enableInt = enable ? 1 : 0;
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setMemoryReadBreakpoint(hSystem, address, enableInt);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool getMemoryReadBreakpoint(int address)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return Module1.getMemoryReadBreakpoint(hSystem, address) != 0;
    }

    public void setMemoryWriteBreakpoint(int address, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool enable)
    {
        int enableInt = enable ? 1 : 0;
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setMemoryWriteBreakpoint(hSystem, address, enableInt);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool getMemoryWriteBreakpoint(int address)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return Module1.getMemoryWriteBreakpoint(hSystem, address) != 0;
    }

    public unsafe List<TraceModule> getTraceModules()
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        List<TraceModule> ret = new List<TraceModule>();
        int moduleCount = Module1.getTraceModuleCount(hSystem);
        for (int moduleIndex = 0; moduleIndex < moduleCount; moduleIndex++)
        {
            sbyte *pName = Module1.getTraceModuleName(hSystem, moduleIndex);
            // Indices whose name pointer is null are skipped, so a module's position in the list
            // can differ from its native index; each TraceModule keeps its own index. For example,
            // with three modules and a null name at index 1, the list holds indices 0 and 2.
            if (pName != null)
            {
                ret.Add(new TraceModule(this, moduleIndex, pName));
            }
        }
        return ret;
    }

    /// <summary>
    /// Members are numbered from 0 in declaration order, DriveActive 0 through DiskChanged 5.
    /// </summary>
    public enum InfoKey
    {
        DriveActive = 0,
        DriveTrack,
        DriveLED,
        DriveMotor,
        DiskModified,
        DiskChanged,
    }

    public int readMemory(int address)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        return Module1.readMemory(hSystem, address);
    }

    public void setOperationAddressName(int address, string name)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setOperationAddressName(hSystem, address, name);
    }

    public void setAddressComment(int address, string comment)
    {
        ulong hSystem = (ulong)m_systemHandle.ToInt64();
        Module1.setAddressComment(hSystem, address, comment);
    }

    public void setCallback(ICallback callback)
    {
        // The lock serializes writers of the process-wide table. A second call for the same handle
        // replaces the earlier callback, and passing null leaves an entry that the callbacks
        // ignore.
        lock (Statics.callbacks) Statics.callbacks[m_systemHandle] = callback;
    }

    protected void setSystemHandle(System.IntPtr systemHandle)
    {
        m_systemHandle = systemHandle;
    }
}
} // namespace YACERuntime

/*
 * Describes one native trace module of an EmulationSystem by index and name, with its trace level
 * cached on the managed side. The constructor reads the current level from the native module. The
 * Level setter pushes a new level there before caching it, and the getter never queries the native
 * side again.
 */
using System;
using YACERuntime;

namespace YACERuntime
{
public class TraceModule
{
    public enum TraceModuleLevel
    {
        Off = 0,
        Debug,
        Verbose,
        Info,
        Warning,
        Error,
    }

    private int m_moduleIndex;
    private string m_moduleName;
    private TraceModuleLevel m_traceLevel;
    private EmulationSystem m_emulationSystem;

    public unsafe TraceModule(EmulationSystem emulationSystem, int moduleIndex, sbyte* pName)
    {
        System.IntPtr systemHandle = emulationSystem.getSystemHandle();
        ulong hSystem = (ulong)systemHandle.ToInt64();

        m_emulationSystem = emulationSystem;
        m_moduleIndex = moduleIndex;
        m_moduleName = new string(pName);
        m_traceLevel = TraceModuleLevel.Off;

        // Levels are probed from TraceOff upward, and the first one the native side reports as
        // tracing wins; if none does, the level stays Off.
        if (Module1.isTracing(hSystem, moduleIndex, enumTraceLevel.TraceOff) != 0)
        {
            m_traceLevel = TraceModuleLevel.Off;
        }
        else if (Module1.isTracing(hSystem, moduleIndex, enumTraceLevel.TraceDebug) != 0)
        {
            m_traceLevel = TraceModuleLevel.Debug;
        }
        else if (Module1.isTracing(hSystem, moduleIndex, enumTraceLevel.TraceVerbose) != 0)
        {
            m_traceLevel = TraceModuleLevel.Verbose;
        }
        else if (Module1.isTracing(hSystem, moduleIndex, enumTraceLevel.TraceInf) != 0)
        {
            m_traceLevel = TraceModuleLevel.Info;
        }
        else if (Module1.isTracing(hSystem, moduleIndex, enumTraceLevel.TraceWarning) != 0)
        {
            m_traceLevel = TraceModuleLevel.Warning;
        }
        else if (Module1.isTracing(hSystem, moduleIndex, enumTraceLevel.TraceError) != 0)
        {
            m_traceLevel = TraceModuleLevel.Error;
        }
    }
    
    public TraceModuleLevel Level {
       get { return m_traceLevel; }
       set
       {
           System.IntPtr systemHandle = m_emulationSystem.getSystemHandle();
           ulong hSystem = (ulong)systemHandle.ToInt64();

           // The cast maps by number (TraceModuleLevel Off is 0 through Error 5), so
           // enumTraceLevel must use the same numbering.
           Module1.setTraceLevel(hSystem, m_moduleIndex, (enumTraceLevel)value);
           m_traceLevel = value;
       }
    }

    public string Name
    {
       get { return m_moduleName; }
    }
}
} // namespace YACERuntime

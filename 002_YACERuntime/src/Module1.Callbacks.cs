/*
 * Entry points through which native code reports frame starts, debugger events, info values and
 * trace messages to managed code. Each one turns the raw ulong handle into an IntPtr and looks it
 * up in Statics.callbacks. It then forwards to the ICallback registered by
 * EmulationSystem.setCallback; a handle with no entry or a null entry is dropped silently.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using YACERuntime;

internal partial class Module1
{
    internal static unsafe void frameStartCallback(ulong hComputer, ulong hContext)
    {
        // Hashtable compares boxed IntPtr keys by value, so a fresh IntPtr built from the same
        // number finds the entry stored by setCallback.
        if (Statics.callbacks.ContainsKey(new IntPtr((long)hComputer)))
        {
            ICallback callback = (ICallback)Statics.callbacks[new IntPtr((long)hComputer)];
            if (callback != null)
            {
                callback.frameStart(new IntPtr((long)hComputer), new IntPtr((long)hContext));
            }
        }
    }

    internal static unsafe void debuggerCallback(ulong hSystem, DebuggerState debuggerState, int address, int rasterline, int rasterCycle, sbyte* pReason, sbyte* pMessage)
    {
        if (Statics.callbacks.ContainsKey(new IntPtr((long)hSystem)))
        {
            ICallback callback = (ICallback)Statics.callbacks[new IntPtr((long)hSystem)];
            if (callback != null)
            {
                // The native debugger state is cast straight to ICallback.DebugState, so the two
                // enums have to keep the same numeric values.
                callback.debug(new IntPtr((long)hSystem), (ICallback.DebugState)debuggerState, address, rasterline, rasterCycle, new string(pReason), new string(pMessage));
            }
        }
    }

    internal static unsafe void infoCallback(ulong hSystem, int key, void* pValue)
    {
        if (Statics.callbacks.ContainsKey(new IntPtr((long)hSystem)))
        {
            ICallback callback = (ICallback)Statics.callbacks[new IntPtr((long)hSystem)];
            if (callback != null)
            {
                callback.info(new IntPtr((long)hSystem), key, new IntPtr(pValue));
            }
        }
    }

    internal static unsafe void traceCallback(ulong hSystem, sbyte level, sbyte* pSystemName, sbyte* pModuleName, uint cycle, int opCodePointer, sbyte* pMessage)
    {
        if (Statics.callbacks.ContainsKey(new IntPtr((long)hSystem)))
        {
            ICallback callback = (ICallback)Statics.callbacks[new IntPtr((long)hSystem)];
            if (callback != null)
            {
                // The uint cycle is cast to int, so in an unchecked context a count above
                // int.MaxValue arrives negative.
                callback.trace(new IntPtr((long)hSystem), level, new string(pSystemName), new string(pModuleName), (int)cycle, opCodePointer, new string(pMessage));
            }
        }
    }
}

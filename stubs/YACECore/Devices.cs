// Stand-in for the native devices of the YACE engine that the managed side sets and reads:
// file library handles.
using System;
using System.Collections.Generic;

namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        internal static int getBreakpoint(ulong hSystem, int address) { return Module1.getBreakpoint(hSystem, address); }
        internal static void setBreakpoint(ulong hSystem, int address, int enable) { Module1.setBreakpoint(hSystem, address, enable); }

        internal static void setFileLibrary(ulong hSystem, IFileLibrary* library) { computer(hSystem).FileLibrary = (IntPtr)library; }
    }
}

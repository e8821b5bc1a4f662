/*
 * Filters, formats and delivers trace messages. Each CoreSystem holds a level per named module;
 * trace checks it with isTracing, passes the message to traceCallback and, when a trace folder is
 * set, also appends it to a per-system log file. Names, labels and comments go out as ANSI strings
 * from nativeString, allocated once per distinct text and never freed, so the returned pointers
 * stay valid. Address names and comments are stored under a lock on their dictionaries, keyed by
 * the address masked to 16 bits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using YACERuntime;

internal partial class Module1
{
    /// <summary>
    /// Null or empty turns off the file output in trace.
    /// </summary>
    static string s_traceFilePath;
    /// <summary>
    /// Maps each distinct text to its native buffer; its lock also serializes the log file appends.
    /// </summary>
    static readonly Dictionary<string, IntPtr> s_strings = new Dictionary<string, IntPtr>();

    // native strings handed out to the managed side stay valid for the lifetime of the process
    internal static unsafe sbyte* nativeString(string text)
    {
        lock (s_strings)
        {
            // Null is stored and looked up as "", so it shares the empty string's buffer.
            if (!s_strings.TryGetValue(text ?? "", out IntPtr buffer))
            {
                buffer = Marshal.StringToHGlobalAnsi(text ?? "");
                s_strings[text ?? ""] = buffer;
            }
            return (sbyte*)buffer;
        }
    }

    internal static void setTraceFilePath(string path)
    {
        s_traceFilePath = path;
    }

    internal static int getTraceModuleCount(ulong hSystem)
    {
        return Handles.Get<CoreSystem>(hSystem).TraceModules.Length;
    }

    internal static unsafe sbyte* getTraceModuleName(ulong hSystem, int moduleIndex)
    {
        CoreSystem system = Handles.Get<CoreSystem>(hSystem);
        // An index out of range gives a null pointer rather than an exception.
        return moduleIndex < 0 || moduleIndex >= system.TraceModules.Length ? null : nativeString(system.TraceModules[moduleIndex]);
    }

    internal static int isTracing(ulong hSystem, int moduleIndex, enumTraceLevel level)
    {
        enumTraceLevel moduleLevel = Handles.Get<CoreSystem>(hSystem).TraceLevels[moduleIndex];
        // Asking with TraceOff tells whether the module is off; otherwise a module at TraceInf
        // lets TraceWarning through but not TraceVerbose.
        if (level == enumTraceLevel.TraceOff) return moduleLevel == enumTraceLevel.TraceOff ? 1 : 0;
        return moduleLevel != enumTraceLevel.TraceOff && level >= moduleLevel ? 1 : 0;
    }

    internal static void setTraceLevel(ulong hSystem, int moduleIndex, enumTraceLevel level)
    {
        Handles.Get<CoreSystem>(hSystem).TraceLevels[moduleIndex] = level;
    }

    // a message of the given level, formatted and traced only when the module's level lets it through
    internal static unsafe void trace(CoreSystem system, int moduleIndex, enumTraceLevel level, string format, params object[] args)
    {
        if (isTracing(system.Handle, moduleIndex, level) == 0) return;

        // Without arguments the format is used as is, so braces in a plain message are not parsed.
        string message = args.Length == 0 ? format : string.Format(format, args);
        // The level's position picks its letter: TraceWarning (4) gives 'W', and TraceOff would
        // give '-'.
        sbyte letter = (sbyte)"-DVIWE"[(int)level];
        string moduleName = system.TraceModules[moduleIndex];
        // Messages from a system without a clock show cycle 0.
        uint cycle = system.Clock == null ? 0 : system.Clock.Cycles;
        // Unlike the cached names, the message buffer is freed right after the callback returns,
        // so the callback must copy it if it needs it later.
        IntPtr pMessage = Marshal.StringToHGlobalAnsi(message);
        try
        {
            traceCallback(system.Handle, letter, nativeString(system.Name), nativeString(moduleName), cycle, system.PC, (sbyte*)pMessage);
        }
        finally
        {
            Marshal.FreeHGlobal(pMessage);
        }

        if (!string.IsNullOrEmpty(s_traceFilePath))
        {
            lock (s_strings)
            {
                try
                {
                    // One file per system, named "log-" plus the system name plus ".log", inside
                    // the trace folder.
                    File.AppendAllText(Path.Combine(s_traceFilePath, "log-" + system.Name + ".log"),
                        string.Format("{0} {1,10} {2:X4} {3}: {4}{5}", (char)letter, cycle, system.PC, moduleName, message, Environment.NewLine));
                }
                catch (Exception e) when (NativeMethods.mediaError(e)) { }
            }
        }
    }

    internal static unsafe sbyte* getOperationAddressName(ulong hSystem, int address)
    {
        CoreSystem system = Handles.Get<CoreSystem>(hSystem);
        // Masking makes $1C000 and $C000 the same key; an address without a name gives "".
        lock (system.AddressNames) return nativeString(system.AddressNames.TryGetValue(address & 0xFFFF, out string name) ? name : "");
    }

    internal static void setOperationAddressName(ulong hSystem, int address, string name)
    {
        CoreSystem system = Handles.Get<CoreSystem>(hSystem);
        lock (system.AddressNames) system.AddressNames[address & 0xFFFF] = name;
    }

    internal static unsafe sbyte* getAddressComment(ulong hSystem, int address)
    {
        CoreSystem system = Handles.Get<CoreSystem>(hSystem);
        lock (system.AddressComments) return nativeString(system.AddressComments.TryGetValue(address & 0xFFFF, out string comment) ? comment : "");
    }

    internal static void setAddressComment(ulong hSystem, int address, string comment)
    {
        CoreSystem system = Handles.Get<CoreSystem>(hSystem);
        // Setting overwrites any earlier comment for the same masked address.
        lock (system.AddressComments) system.AddressComments[address & 0xFFFF] = comment;
    }
}

/*
 * Declares the callback interface and the enums shared between the runtime and its callers for
 * debugging, run control, tracing, joystick and mouse input and the SID filter.
 */
using System;

namespace YACERuntime
{
    public interface ICallback
    {
        /// <summary>
        /// Uses the same values as DebuggerState: 0 for running and 1 for break.
        /// </summary>
        enum DebugState
        {
            Run = 0,
            Break,
        }

        void debug(IntPtr source, DebugState debuggerState, int address, int rasterline, int rasterCycle, string reason, string message);
        void info(IntPtr source, int key, IntPtr data);
        void trace(IntPtr source, sbyte level, string systemName, string moduleName, int cycle, int opCodePointer, string message);
        void frameStart(IntPtr source, IntPtr context);
        void frameEnd(IntPtr source, IntPtr context, int width, int height, IntPtr sourceBuffer, int backColor);
        void frameLine(IntPtr source, IntPtr context, int line, int width, IntPtr sourceBuffer);
        bool frameCrop(IntPtr source, IntPtr context, ref int firstLine, ref int lastLine, ref int firstX, ref int lastX, ref bool scanLineEffect);
    }

    public enum DebuggerState
    {
        DebuggerRun = 0,
        DebuggerBreak,
    }

    public enum enumRunControl
    {
        enumRunControlRun = 0,
        enumRunControlStep,
        enumRunControlPause,
    }

    /// <summary>
    /// The order matters: isTracing compares levels with &gt;=, so later members are more severe,
    /// and trace uses the position to pick a letter from "-DVIWE".
    /// </summary>
    public enum enumTraceLevel
    {
        TraceOff = 0,
        TraceDebug,
        TraceVerbose,
        TraceInf,
        TraceWarning,
        TraceError,
    }

    [Flags]
    public enum Joystick
    {
        JoystickNone = 0,
        JoystickUp = 0x01,
        JoystickDown = 0x02,
        JoystickLeft = 0x04,
        JoystickRight = 0x08,
        JoystickFire = 0x10,
        /// <summary>
        /// JoystickAll combines the five joystick bits ($1F), and MouseAll combines the two mouse
        /// buttons ($60).
        /// </summary>
        JoystickAll = 0x1f,
        MouseLeft = 0x20,
        MouseRight = 0x40,
        MouseAll = 0x60,
    }

    [Flags]
    public enum enumSidFilterType
    {
        enumSidFilterNone = 0,
        /// <summary>
        /// These sit in the high nibble of SID register $18, which audioSetFilterType writes
        /// without shifting.
        /// </summary>
        enumSidFilterLowPass = 0x10,
        enumSidFilterBandPass = 0x20,
        enumSidFilterHighPass = 0x40,
        enumSidFilterVoice3Off = 0x80,
    }

    [Flags]
    public enum enumSidFilterOsc
    {
        enumSidFilterOscNone = 0,
        /// <summary>
        /// These bits form the low nibble of register $17, which routes voices 1 to 3 and the
        /// external input through the filter.
        /// </summary>
        enumSidFilterOsc1 = 0x01,
        enumSidFilterOsc2 = 0x02,
        enumSidFilterOsc3 = 0x04,
        enumSidFilterExt = 0x08,
    }

    // native structs of the core, pointer targets only
    public struct IFileLibrary { }
    public struct FileLibrary { }
}

// Stand-in for the native devices of the YACE engine that the managed side sets and reads:
// SID registers, REU 1750, MIDI 6850, overlays, screen trace, file library and remote server handles.
using System;
using System.Collections.Generic;

namespace YACERuntime
{
    internal class CoreDevice
    {
        public ulong Handle;
        public int[] Values;
        public readonly Queue<byte> Received = new Queue<byte>();
        public CoreDevice(params int[] values) { Values = values; Handle = Handles.Add(this); }
    }

    internal static unsafe partial class NativeMethods
    {
        internal static int getBreakpoint(ulong hSystem, int address) { return Module1.getBreakpoint(hSystem, address); }
        internal static void setBreakpoint(ulong hSystem, int address, int enable) { Module1.setBreakpoint(hSystem, address, enable); }

        internal static void* createREU1750(ulong hSystem, int sizeKB) { return (void*)new CoreDevice(sizeKB).Handle; }
        internal static void deleteREU1750(ulong hDevice) { Handles.Remove(hDevice); }
        internal static void* createMIDI6850(ulong hSystem, int baseAddress, int controlRegister, int statusRegister, int receiveRegister, int transmitRegister, int frequ, int irq)
        {
            return (void*)new CoreDevice(baseAddress, controlRegister, statusRegister, receiveRegister, transmitRegister, frequ, irq).Handle;
        }
        internal static void setMIDI6850Register(ulong hDevice, int controlRegister, int statusRegister, int receiveRegister, int transmitRegister, int frequ, int irq)
        {
            CoreDevice device = Handles.Get<CoreDevice>(hDevice);
            device.Values = new int[] { device.Values[0], controlRegister, statusRegister, receiveRegister, transmitRegister, frequ, irq };
        }
        internal static void deleteMIDI6850(ulong hDevice) { Handles.Remove(hDevice); }
        internal static void injectMidiData(ulong hDevice, byte data) { Handles.Get<CoreDevice>(hDevice).Received.Enqueue(data); }
        internal static void insertPortDevice(ulong hSystem, int port, ulong hDevice) { computer(hSystem).PortDevices[hDevice] = port; }
        internal static void removePortDevice(ulong hSystem, int port)
        {
            Dictionary<ulong, int> devices = computer(hSystem).PortDevices;
            foreach (ulong hDevice in new List<ulong>(devices.Keys)) if (devices[hDevice] == port) devices.Remove(hDevice);
        }

        internal static void setFileLibrary(ulong hSystem, IFileLibrary* library) { computer(hSystem).FileLibrary = (IntPtr)library; }
        internal static void destructFileLibrary(FileLibrary* library) { }
        internal static void closeServer(ulong hServer) { Handles.Remove(hServer); }
        internal static void unmoutDisc(ulong hDisc) { Handles.Remove(hDisc); }
        internal static int saveDiscG64(ulong hSystem, string fileNameAndPath) { return -1; }
        internal static void insertEmptyDisc(ulong hSystem) { drive(hSystem).Insert("", new byte[174848]); }

        internal static byte* getCharBitmap(ulong hSystem, int charIndex)
        {
            fixed (byte* pChar = &computer(hSystem).CharRom[(charIndex * 8) & 0xFFF]) return pChar;
        }
        internal static uint ascciToRomChar(sbyte ascii) { return (uint)(byte)ascii; }
        internal static void logScreenEnable(ulong hSystem, int enable) { }
        internal static void logScreenEnableLineBreak(ulong hSystem, int rasterline, int state) { }
        internal static void logScreenDisableLineBreaks(ulong hSystem) { }
        internal static void setOverlayPosition(ulong hSystem, int key, int x, int y) { }
        internal static void remOverlay(ulong hSystem, int key) { }

        // SID registers at $D400-$D41C of the computer's memory
        internal static int audioRegisterRead(void* hComputer, int registerIndex) { return computer((ulong)hComputer).Memory[0xD400 + (registerIndex & 0x1F)]; }
        internal static void audioRegisterWrite(void* hComputer, int registerIndex, int registerValue) { computer((ulong)hComputer).Memory[0xD400 + (registerIndex & 0x1F)] = (byte)registerValue; }
        internal static void audioSetVolume(void* hComputer, int volume) { }
        internal static int audioGetVolume(void* hComputer) { return 0; }
        internal static void audioStart(void* hComputer, int oscIndex) { }
        internal static void audioStop(void* hComputer, int oscIndex) { }
        internal static void audioSetWaveForm(void* hComputer, int oscIndex, int waveForm) { }
        internal static void audioSetPulseWidth(void* hComputer, int oscIndex, float widthPercent) { }
        internal static void audioSetFrequenceIndex(void* hComputer, int oscIndex, int frequencyIndex) { }
        internal static int audioGetFrequenceIndex(void* hComputer, int oscIndex) { return 0; }
        internal static void audioSetADSR(void* hComputer, int oscIndex, int attackTimeIndex, int decayTimeIndex, int sustainLevel, int releaseTimeIndex) { }
        internal static void audioSetCutoffFrequenceIndex(void* hComputer, int frequenceIndex) { }
        internal static int audioGetCutoffFrequenceIndex(void* hComputer) { return 0; }
        internal static void audioSetResonance(void* hComputer, int resonance) { }
        internal static void audioSetFilterType(void* hComputer, enumSidFilterType filterTypeMask) { }
        internal static enumSidFilterType audioGetFilterType(void* hComputer) { return 0; }
        internal static void audioSetFilterState(void* hComputer, enumSidFilterOsc filterEnableMask) { }
        internal static enumSidFilterOsc audioGetFilterState(void* hComputer) { return 0; }
        internal static void audioSetRing(void* hComputer, int oscIndex, int ringEnable) { }
        internal static void audioSetSync(void* hComputer, int oscIndex, int syncEnable) { }
        internal static int audioGetAttackTime(int v) { return v; }
        internal static int audioGetDecayTime(int v) { return v; }
        internal static int audioGetReleaseTime(int v) { return v; }
        internal static int audioDataToFrequence(int data) { return data; }
        internal static int audioDataToCutoffFrequence(int data) { return data; }
        internal static float audioDataToPulseWidth(int data) { return data; }
    }
}

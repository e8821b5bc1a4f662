// Stand-in for the YACE engine's SID synthesis: its registers at $D400-$D41C, and the three voices' oscillators
// sampled from them (saw, triangle, pulse, noise by frequency and pulse width while gated; no envelopes, no filter).
using System;

namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        internal const int OscilatorSamples = 512;

        internal static int audioRegisterRead(void* hComputer, int registerIndex) { return computer((ulong)hComputer).Memory[0xD400 + (registerIndex & 0x1F)]; }
        internal static void audioRegisterWrite(void* hComputer, int registerIndex, int registerValue) { computer((ulong)hComputer).Memory[0xD400 + (registerIndex & 0x1F)] = (byte)registerValue; }

        // the three voices mixed at the master volume, 44.1 kHz from the clock's current cycle on
        internal static int audioGetOscilatorBuffer(void* hComputer, short* pBuffer, int size)
        {
            CoreComputer computer = NativeMethods.computer((ulong)hComputer);
            byte[] sid = new byte[0x1D];
            Array.Copy(computer.Memory, 0xD400, sid, 0, sid.Length);
            double cyclesPerSample = computer.Clock.Frequency / 44100.0;
            uint start = computer.Clock.Cycles;
            for (int sample = 0; sample < size; sample++)
            {
                ulong cycle = start + (ulong)(sample * cyclesPerSample);
                int sum = 0;
                for (int voice = 0; voice < 3; voice++)
                {
                    int control = sid[voice * 7 + 4];
                    if ((control & 0x09) != 0x01 || (control & 0xF0) == 0 || (voice == 2 && (sid[0x18] & 0x80) != 0)) continue;
                    ulong phase = cycle * (ulong)(sid[voice * 7] | sid[voice * 7 + 1] << 8);
                    uint acc = (uint)phase & 0xFFFFFF;
                    int output = 0xFFF;
                    if ((control & 0x10) != 0) output &= (int)(((acc & 0x800000) != 0 ? ~acc : acc) >> 11) & 0xFFF;
                    if ((control & 0x20) != 0) output &= (int)(acc >> 12);
                    if ((control & 0x40) != 0) output &= (acc >> 12) >= (sid[voice * 7 + 2] | (sid[voice * 7 + 3] & 0x0F) << 8) ? 0xFFF : 0;
                    if ((control & 0x80) != 0) output &= (int)((uint)(phase >> 19) * 2654435761u >> 20);
                    sum += output - 0x800;
                }
                pBuffer[sample] = (short)(sum * 16 / 3 * (sid[0x18] & 0x0F) / 15);
            }
            return size;
        }
    }
}

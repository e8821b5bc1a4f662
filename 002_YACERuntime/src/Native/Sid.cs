/*
 * Reads and writes SID registers through audioRegisterRead and audioRegisterWrite on a core
 * computer pointer. Voices 0 to 2 map to register bases 0, 7 and 14, and other voice numbers
 * throw. Most setters change only some bits of a register through a read-modify-write helper. The
 * converters at the end turn register values into Hz, milliseconds and percent.
 */
using System;

namespace YACERuntime
{
    // the SID helpers: voice n's registers at 7n (frequency, pulse width, control, AD, SR), filter at $15-$18;
    // register values to real units of a PAL 6581
    internal static unsafe partial class NativeMethods
    {
        /// <summary>
        /// Indexed by a 4-bit rate value 0 to 15; the entries are milliseconds.
        /// </summary>
        static readonly int[] s_attackTimes = { 2, 8, 16, 24, 38, 56, 68, 80, 100, 250, 500, 800, 1000, 3000, 5000, 8000 };
        static readonly int[] s_decayReleaseTimes = { 6, 24, 48, 72, 114, 168, 204, 240, 300, 750, 1500, 2400, 3000, 9000, 15000, 24000 };

        /// <summary>
        /// Only the mask bits change, and value must already sit in those bits: volume 5 into $18
        /// holding $1F gives ($1F &amp; ~$0F) | 5 = $15.
        /// </summary>
        static void audioSetBits(void* hComputer, int registerIndex, int mask, int value)
        {
            audioRegisterWrite(hComputer, registerIndex, (audioRegisterRead(hComputer, registerIndex) & ~mask) | (value & mask));
        }

        static int audioVoice(int oscIndex)
        {
            // Checked here so a voice number outside 0 to 2 cannot reach another voice's or the
            // filter's registers.
            if (oscIndex < 0 || oscIndex > 2) throw new ArgumentOutOfRangeException("oscIndex", oscIndex, "the SID has voices 0 to 2");
            return oscIndex * 7;
        }

        static int audioTime(int[] times, int v)
        {
            if (v < 0 || v > 15) throw new ArgumentOutOfRangeException("v", v, "SID envelope rates are 0 to 15");
            return times[v];
        }

        /// <summary>
        /// Volume is the low nibble of $18; the filter type in the high nibble is kept.
        /// </summary>
        internal static void audioSetVolume(void* hComputer, int volume) { audioSetBits(hComputer, 0x18, 0x0F, volume); }
        internal static int audioGetVolume(void* hComputer) { return audioRegisterRead(hComputer, 0x18) & 0x0F; }
        /// <summary>
        /// Bit 0 of the control register is the gate, which starts and releases the voice's
        /// envelope.
        /// </summary>
        internal static void audioStart(void* hComputer, int oscIndex) { audioSetBits(hComputer, audioVoice(oscIndex) + 4, 0x01, 0x01); }
        internal static void audioStop(void* hComputer, int oscIndex) { audioSetBits(hComputer, audioVoice(oscIndex) + 4, 0x01, 0); }
        /// <summary>
        /// waveForm is not shifted, so it must be in the high nibble, such as 0x10 or 0x40.
        /// </summary>
        internal static void audioSetWaveForm(void* hComputer, int oscIndex, int waveForm) { audioSetBits(hComputer, audioVoice(oscIndex) + 4, 0xF0, waveForm); }
        internal static void audioSetRing(void* hComputer, int oscIndex, int ringEnable) { audioSetBits(hComputer, audioVoice(oscIndex) + 4, 0x04, ringEnable != 0 ? 0x04 : 0); }
        internal static void audioSetSync(void* hComputer, int oscIndex, int syncEnable) { audioSetBits(hComputer, audioVoice(oscIndex) + 4, 0x02, syncEnable != 0 ? 0x02 : 0); }

        internal static void audioSetPulseWidth(void* hComputer, int oscIndex, float widthPercent)
        {
            // Percent to the 12-bit width: 100% gives 4095 and 50% gives 2048 (2047.5 rounds to
            // even); out-of-range input is clamped.
            int data = Math.Max(0, Math.Min(0xFFF, (int)Math.Round(widthPercent * 40.95f)));
            // The low 8 bits go to register +2 and the top 4 bits into the low nibble of +3, whose
            // upper bits stay.
            audioRegisterWrite(hComputer, audioVoice(oscIndex) + 2, data & 0xFF);
            audioSetBits(hComputer, audioVoice(oscIndex) + 3, 0x0F, data >> 8);
        }

        internal static void audioSetFrequenceIndex(void* hComputer, int oscIndex, int frequencyIndex)
        {
            // The 16-bit frequency value is split into a low byte at +0 and a high byte at +1.
            audioRegisterWrite(hComputer, audioVoice(oscIndex), frequencyIndex & 0xFF);
            audioRegisterWrite(hComputer, audioVoice(oscIndex) + 1, (frequencyIndex >> 8) & 0xFF);
        }

        internal static int audioGetFrequenceIndex(void* hComputer, int oscIndex)
        {
            return audioRegisterRead(hComputer, audioVoice(oscIndex)) | audioRegisterRead(hComputer, audioVoice(oscIndex) + 1) << 8;
        }

        internal static void audioSetADSR(void* hComputer, int oscIndex, int attackTimeIndex, int decayTimeIndex, int sustainLevel, int releaseTimeIndex)
        {
            // Attack fills the high nibble and decay the low nibble of +5, then sustain and
            // release do the same in +6; each input is cut to 4 bits.
            audioRegisterWrite(hComputer, audioVoice(oscIndex) + 5, (attackTimeIndex & 0x0F) << 4 | (decayTimeIndex & 0x0F));
            audioRegisterWrite(hComputer, audioVoice(oscIndex) + 6, (sustainLevel & 0x0F) << 4 | (releaseTimeIndex & 0x0F));
        }

        internal static void audioSetCutoffFrequenceIndex(void* hComputer, int frequenceIndex)
        {
            // The 11-bit cutoff puts its low 3 bits in $15 and the next 8 in $16: $7FF gives 7 and
            // $FF.
            audioSetBits(hComputer, 0x15, 0x07, frequenceIndex);
            audioRegisterWrite(hComputer, 0x16, (frequenceIndex >> 3) & 0xFF);
        }

        internal static int audioGetCutoffFrequenceIndex(void* hComputer)
        {
            // Rebuilds the 11-bit value in the reverse order of the setter.
            return (audioRegisterRead(hComputer, 0x15) & 0x07) | audioRegisterRead(hComputer, 0x16) << 3;
        }

        /// <summary>
        /// Resonance takes the high nibble of $17 and the filter routing its low nibble, so each
        /// setter keeps the other's bits.
        /// </summary>
        internal static void audioSetResonance(void* hComputer, int resonance) { audioSetBits(hComputer, 0x17, 0xF0, resonance << 4); }
        internal static void audioSetFilterState(void* hComputer, enumSidFilterOsc filterEnableMask) { audioSetBits(hComputer, 0x17, 0x0F, (int)filterEnableMask); }
        internal static enumSidFilterOsc audioGetFilterState(void* hComputer) { return (enumSidFilterOsc)(audioRegisterRead(hComputer, 0x17) & 0x0F); }
        /// <summary>
        /// The enumSidFilterType values already lie in the high nibble of $18, so they are written
        /// unshifted next to the volume.
        /// </summary>
        internal static void audioSetFilterType(void* hComputer, enumSidFilterType filterTypeMask) { audioSetBits(hComputer, 0x18, 0xF0, (int)filterTypeMask); }
        internal static enumSidFilterType audioGetFilterType(void* hComputer) { return (enumSidFilterType)(audioRegisterRead(hComputer, 0x18) & 0xF0); }

        // envelope rates in ms: attack to the peak, decay and release over the whole range
        internal static int audioGetAttackTime(int v) { return audioTime(s_attackTimes, v); }
        /// <summary>
        /// Decay and release share one table.
        /// </summary>
        internal static int audioGetDecayTime(int v) { return audioTime(s_decayReleaseTimes, v); }
        internal static int audioGetReleaseTime(int v) { return audioTime(s_decayReleaseTimes, v); }

        // Hz = data * clock / 2^24 at the PAL clock of 985248 Hz
        internal static int audioDataToFrequence(int data) { return (int)((long)(data & 0xFFFF) * 985248 / 16777216); }
        // the 6581's cutoff, about 30 Hz to 12 kHz over the 11 bit value
        internal static int audioDataToCutoffFrequence(int data) { return (int)(30 + (data & 0x7FF) * 5.8); }
        /// <summary>
        /// Inverse of the scaling in audioSetPulseWidth: 2048 gives about 50.01%.
        /// </summary>
        internal static float audioDataToPulseWidth(int data) { return (data & 0xFFF) / 40.95f; }
    }
}

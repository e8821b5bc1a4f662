// Stand-in for the native DirectSound output of the YACE engine: a sound output that accepts the samples it is given and drops them.
using System;

namespace YACERuntime
{
    internal class CoreSoundOutput
    {
        public ulong Handle, Capture;
        public int SampleRate, DemoValue = 100;
        public bool Open;
        public long Dropped;

        public CoreSoundOutput(ulong hComputer, int sampleRate)
        {
            SampleRate = sampleRate;
            Handle = Handles.Add(this);
        }

        public void Play(short[] samples)
        {
            lock (this) if (Open) Dropped += samples.Length;
        }
    }

    internal static unsafe partial class NativeMethods
    {
        static CoreSoundOutput soundOutput(ulong hOutput) { return Handles.Get<CoreSoundOutput>(hOutput); }

        internal static ulong createSoundOutput(ulong hComputer, int sampleRate) { return new CoreSoundOutput(hComputer, sampleRate).Handle; }
        internal static void deleteSoundOutput(ulong hOutput) { Handles.Remove(hOutput); }
        internal static int openSoundOutput(ulong hOutput)
        {
            soundOutput(hOutput).Open = true;
            return 1;
        }
        internal static void closeSoundOutput(ulong hOutput) { soundOutput(hOutput).Open = false; }
        internal static void setSoundOutputCapture(ulong hOutput, ulong hCapture) { soundOutput(hOutput).Capture = hCapture; }
        internal static void setSoundOutputDemoValue(ulong hOutput, int value) { soundOutput(hOutput).DemoValue = value; }

        // half a second of a 440 Hz square wave at the demo value's volume (0-100 %)
        internal static void playSoundOutputDemo(ulong hOutput)
        {
            CoreSoundOutput output = soundOutput(hOutput);
            short[] samples = new short[output.SampleRate / 2];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (short)((i * 880 / output.SampleRate % 2 == 0 ? 1 : -1) * 327 * output.DemoValue);
            output.Play(samples);
        }
    }
}

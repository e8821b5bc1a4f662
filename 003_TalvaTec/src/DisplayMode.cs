/*
 * Holds one display mode's list position, mode index, size, refresh rate as a numerator and
 * denominator, and stereo flag, and formats them as text for a list.
 */
using System;

namespace TalvaTec
{
    /// <summary>
    /// A display mode of the render window as the configuration lists it
    /// </summary>
    public class DisplayMode
    {
        public DisplayMode(int listIndex, int modeIndex, int width, int height, int fpsNumerator, int fpsDenumerator, bool stereo)
        {
            ListIndex = listIndex;
            ModeIndex = modeIndex;
            Width = width;
            Height = height;
            Numerator = fpsNumerator;
            Denumerator = fpsDenumerator;
            Stereo = stereo;
        }

        public int ListIndex { get; private set; }
        public int ModeIndex { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Numerator { get; private set; }
        public int Denumerator { get; private set; }
        public bool Stereo { get; private set; }

        public override string ToString()
        {
            // A zero denominator gives 0 Hz rather than a division by zero. 60/1 shows as "1920 x
            // 1080 @ 60 Hz", and 60000/1001 as "@ 59.94 Hz".
            double rate = Denumerator == 0 ? 0 : (double)Numerator / Denumerator;
            return string.Format("{0} x {1} @ {2:0.##} Hz{3}", Width, Height, rate, Stereo ? " stereo" : "");
        }
    }
}

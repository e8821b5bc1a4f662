// Stand-in for the VIC side of the YACE engine's screen tools: text overlays drawn into the frame from the char ROM,
// raster line breaks reached by the clock's beam, and the screen trace of bad lines and video matrix reads.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace YACERuntime
{
    internal partial class CoreComputer
    {
        class Overlay { public int X, Y, Color; public uint[] Chars; }

        readonly Dictionary<int, Overlay> m_overlays = new Dictionary<int, Overlay>();
        readonly HashSet<int> m_lineBreaks = new HashSet<int>();
        GCHandle m_charHandle;
        public volatile bool ScreenTrace;

        public IntPtr CharBitmap(int charIndex)
        {
            if (!m_charHandle.IsAllocated) m_charHandle = GCHandle.Alloc(CharRom, GCHandleType.Pinned);
            return m_charHandle.AddrOfPinnedObject() + ((charIndex * 8) & 0xFFF);
        }

        public void SetOverlay(int key, int x, int y, int color, uint[] chars)
        {
            lock (m_overlays)
            {
                Overlay overlay;
                if (!m_overlays.TryGetValue(key, out overlay))
                {
                    if (chars == null) return;
                    m_overlays[key] = overlay = new Overlay { Color = color, Chars = chars };
                }
                overlay.X = x;
                overlay.Y = y;
            }
        }

        public void RemoveOverlay(int key) { lock (m_overlays) m_overlays.Remove(key); }

        // the set pixels of each overlay's chars in its colour, clipped to the frame
        void DrawOverlays()
        {
            lock (m_overlays)
                foreach (Overlay overlay in m_overlays.Values)
                    for (int index = 0; index < overlay.Chars.Length; index++)
                        for (int row = 0; row < 8; row++)
                        {
                            int bits = CharRom[(overlay.Chars[index] * 8 + row) & 0xFFF], y = overlay.Y + row;
                            for (int bit = 0; bit < 8; bit++)
                            {
                                int x = overlay.X + index * 8 + bit;
                                if ((bits & (0x80 >> bit)) != 0 && x >= 0 && x < FrameWidth && y >= 0 && y < FrameHeight)
                                    FrameBuffer[y * FrameWidth + x] = Palette[overlay.Color & 0x0F];
                            }
                        }
        }

        public void SetLineBreak(int rasterline, bool enable)
        {
            lock (m_lineBreaks)
            {
                if (enable) m_lineBreaks.Add(rasterline);
                else if (rasterline < 0) m_lineBreaks.Clear();
                else m_lineBreaks.Remove(rasterline);
            }
        }

        // the beam reaches a line at its first cycle
        public override uint RasterBreak(uint before, uint after)
        {
            if (Paused) return 0;
            ulong perLine = (ulong)Clock.CyclesPerLine, lines = (ulong)Clock.Lines, next = before / perLine + 1, first = 0;
            lock (m_lineBreaks)
                foreach (int line in m_lineBreaks)
                {
                    ulong at = (next + ((ulong)line + lines - next % lines) % lines) * perLine;
                    if ((ulong)line < lines && at <= after && (first == 0 || at < first)) first = at;
                }
            return (uint)first;
        }

        // one half cycle of the traced frame: bad lines from $D011, the c-accesses to the video matrix ($D018, bank from
        // $DD00) with their colour RAM, the CPU where the beam stands
        public ScreenBufferState ScreenState(int line, int column)
        {
            if (!ScreenTrace) return new ScreenBufferState(0, "", "", new int[0]);
            int cycle = column / 2, control = Memory[0xD011];
            bool badLine = (control & 0x10) != 0 && line >= 0x30 && line <= 0xF7 && (line & 7) == (control & 7);
            long states = 0;
            if (line == 0x30 && column == 0) states |= (long)ScreenBufferStateInfo.ReadyForNewBadline;
            if (line == 0xF8 && column == 0) states |= (long)ScreenBufferStateInfo.ReadyForNewBadlineTerminated;
            if (badLine && column == 2 * 11) states |= (long)ScreenBufferStateInfo.BadLineCondition;
            if (badLine && column == 2 * 54 + 1) states |= (long)ScreenBufferStateInfo.BadLineConditionTerminated;
            if (badLine && column % 2 == 1 && cycle >= 14 && cycle < 54)
            {
                int index = (line - 0x30) / 8 * 40 + cycle - 14;
                int address = (~Memory[0xDD00] & 3) * 0x4000 + (Memory[0xD018] >> 4) * 0x400 + index;
                return new ScreenBufferState(states, "", address.ToString("X4"), new[] { Memory[0xD800 + index] & 0x0F });
            }
            uint beam = Clock.Cycles;
            bool cpu = line == Clock.Rasterline(beam) && column == Clock.RasterCycle(beam);
            return new ScreenBufferState(states, cpu ? string.Format("${0:X4}", PC) : "", "", new int[0]);
        }
    }

    internal static unsafe partial class NativeMethods
    {
        internal static byte* getCharBitmap(ulong hSystem, int charIndex) { return (byte*)computer(hSystem).CharBitmap(charIndex); }
        internal static void addOverlay(ulong hSystem, int key, int x, int y, int color, uint* pChars, int count)
        {
            uint[] chars = new uint[count];
            for (int index = 0; index < count; index++) chars[index] = pChars[index];
            computer(hSystem).RemoveOverlay(key);
            computer(hSystem).SetOverlay(key, x, y, color, chars);
        }
        internal static void setOverlayPosition(ulong hSystem, int key, int x, int y) { computer(hSystem).SetOverlay(key, x, y, 0, null); }
        internal static void remOverlay(ulong hSystem, int key) { computer(hSystem).RemoveOverlay(key); }
        internal static void logScreenEnable(ulong hSystem, int enable) { computer(hSystem).ScreenTrace = enable != 0; }
        internal static void logScreenEnableLineBreak(ulong hSystem, int rasterline, int state) { computer(hSystem).SetLineBreak(rasterline, state != 0); }
        internal static void logScreenDisableLineBreaks(ulong hSystem) { computer(hSystem).SetLineBreak(-1, false); }
        internal static ScreenBufferState logScreenGetState(ulong hSystem, int rasterline, int cycle) { return computer(hSystem).ScreenState(rasterline, cycle); }
    }
}

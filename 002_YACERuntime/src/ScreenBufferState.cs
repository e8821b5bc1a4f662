using System;
using System.Collections.Generic;
using System.Globalization;

namespace YACERuntime
{
    // the VIC state bits of one raster cycle, as the VIC window's cells label them (R> R< B> B<)
    [Flags]
    public enum ScreenBufferStateInfo : long
    {
        ReadyForNewBadline = 0x8,
        ReadyForNewBadlineTerminated = 0x200000,
        BadLineCondition = 0x1000000,
        BadLineConditionTerminated = 0x2000000,
    }

    // one raster cycle of the screen trace: state bits, the CPU's part, the VIC's data reads and the colours it took
    public class ScreenBufferState
    {
        public ScreenBufferState(long states, string cpu, string data, int[] colors)
        {
            States = states;
            CPU = cpu ?? "";
            List<int> values = new List<int>();
            foreach (string value in (data ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                values.Add(int.Parse(value, NumberStyles.HexNumber));
            Data = values.ToArray();
            Colors = colors ?? new int[0];
        }

        public long States { get; private set; }
        public string CPU { get; private set; }
        public int[] Data { get; private set; }
        public int[] Colors { get; private set; }
    }
}

/*
 * Saves emulator state into a "State" configuration context and restores it from there. saveState
 * writes the clock's cycle count and NTSC flag, then, for the computer and each drive, the 64 KB
 * memory as Base64, the registers as a comma list and the paused flag; a drive also gets its disc
 * name and image. Last, it stores a BMP preview of a freshly rendered frame. loadState first
 * checks that every entry it needs is present, then loads the computer, then the drives, then the
 * clock. frameToBmp builds the preview's bytes.
 */
using System;
using System.IO;
using YACERuntime;

namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        // a 24 bit bottom-up BMP of 32 bit ARGB pixels
        internal static byte[] frameToBmp(uint[] pixels, int width, int height)
        {
            // Each BMP row is padded to a multiple of 4 bytes; for width 3 a row holds 9 bytes,
            // and (9 + 3) & ~3 gives a stride of 12.
            int stride = (width * 3 + 3) & ~3;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // 0x4D42 written little-endian gives the bytes "BM". Then come the file size (a 54
            // byte header plus the pixel rows), one zero int for the two reserved words, and the
            // pixel data offset of 54.
            writer.Write((ushort)0x4D42);
            writer.Write(54 + stride * height);
            writer.Write(0);
            writer.Write(54);
            // The 40 byte info header follows. A positive height marks the rows as bottom-up.
            // After it come 1 plane, 24 bits, no compression, the image size, 2835 pixels per
            // metre on both axes and no palette.
            writer.Write(40);
            writer.Write(width);
            writer.Write(height);
            writer.Write((ushort)1);
            writer.Write((ushort)24);
            writer.Write(0);
            writer.Write(stride * height);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            // Rows are written from the last row of the array up to the first, which is the order
            // a bottom-up BMP stores.
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < width; x++)
                {
                    uint pixel = pixels[y * width + x];
                    // Only the low three bytes are written, blue first, then green, then red; the
                    // alpha byte is dropped, so 0xFF112233 becomes 33 22 11.
                    writer.Write((byte)pixel);
                    writer.Write((byte)(pixel >> 8));
                    writer.Write((byte)(pixel >> 16));
                }
                for (int pad = width * 3; pad < stride; pad++) writer.Write((byte)0);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// The context is created if it is missing. The register order A, X, Y, SP, PC, P must
        /// match the indexes that loadSystem reads. A drive without a disc stores an empty
        /// DiscImage, which loadSystem turns back into null.
        /// </summary>
        static void saveSystem(ConfigurationNode state, CoreSystem system)
        {
            ConfigurationNode context = state.Context(system.Name, true);
            context.Values["Memory"] = Convert.ToBase64String(system.Memory);
            context.Values["Registers"] = string.Join(",", system.A, system.X, system.Y, system.SP, system.PC, system.P);
            context.Values["Paused"] = system.Paused.ToString();
            CoreDrive drive = system as CoreDrive;
            if (drive != null)
            {
                context.Values["Disc"] = drive.DiscName;
                context.Values["DiscImage"] = drive.Disc == null ? "" : Convert.ToBase64String(drive.Disc);
            }
        }

        static bool hasSystem(ConfigurationNode state, CoreSystem system)
        {
            ConfigurationNode context = state.Context(system.Name, false);
            return context != null && context.Values.ContainsKey("Memory") && context.Values.ContainsKey("Registers");
        }

        /// <summary>
        /// Returns false, changing nothing, when the Memory or Registers entry is missing. A
        /// Registers entry with fewer than six numbers throws in the indexing below.
        /// </summary>
        static bool loadSystem(ConfigurationNode state, CoreSystem system)
        {
            ConfigurationNode context = state.Context(system.Name, false);
            if (!hasSystem(state, system)) return false;
            // Exactly 0x10000 bytes are copied, so Array.Copy throws if the stored image or
            // system.Memory is shorter than that.
            Array.Copy(Convert.FromBase64String(context.Values["Memory"]), system.Memory, 0x10000);
            int[] registers = Array.ConvertAll(context.Values["Registers"].Split(','), int.Parse);
            system.A = registers[0];
            system.X = registers[1];
            system.Y = registers[2];
            system.SP = registers[3];
            system.PC = registers[4];
            system.P = registers[5];
            // ToString wrote bool.TrueString for true, so any other text, or False, gives
            // unpaused.
            system.Paused = context.Values["Paused"] == bool.TrueString;
            CoreDrive drive = system as CoreDrive;
            // The disc is restored only if Disc was saved; DiscImage is then read as well, since
            // saveSystem always writes both together.
            if (drive != null && context.Values.ContainsKey("Disc"))
            {
                string image = context.Values["DiscImage"];
                drive.Insert(context.Values["Disc"], image.Length == 0 ? null : Convert.FromBase64String(image));
            }
            return true;
        }

        internal static void saveState(ulong hContext, ulong hComputer, ulong hClock, ulong[] hDrives)
        {
            ConfigurationNode state = Handles.Get<ConfigurationNode>(hContext).Context("State", true);
            CoreComputer computer = NativeMethods.computer(hComputer);
            CoreClock clock = Handles.Get<CoreClock>(hClock);
            state.Values["Cycle"] = clock.Cycles.ToString();
            state.Values["NTSC"] = clock.NTSC.ToString();
            saveSystem(state, computer);
            foreach (ulong hDrive in hDrives) saveSystem(state, drive(hDrive));
            // Other code that locks the same buffer has to wait while the frame is rendered and
            // encoded, so the preview comes from one frame.
            lock (computer.FrameBuffer)
            {
                computer.Render();
                state.Values["Preview"] = Convert.ToBase64String(frameToBmp(computer.FrameBuffer, CoreComputer.FrameWidth, CoreComputer.FrameHeight));
            }
        }

        // 0 = loaded, 1 = the context holds no state, 2 = a system's state is missing
        internal static int loadState(ulong hContext, ulong hComputer, ulong hClock, ulong[] hDrives)
        {
            ConfigurationNode state = Handles.Get<ConfigurationNode>(hContext).Context("State", false);
            // Returns 1 before any system or the clock is touched.
            if (state == null || !state.Values.ContainsKey("Cycle")) return 1;
            CoreClock clock = Handles.Get<CoreClock>(hClock);
            // every drive's state is there before the computer's is loaded
            if (Array.Exists(hDrives, hDrive => !hasSystem(state, drive(hDrive)))) return 2;
            // The drive check above covers the drives' entries, and loadSystem checks the
            // computer's own, so a missing entry returns 2 before anything is changed.
            if (!loadSystem(state, computer(hComputer))) return 2;
            foreach (ulong hDrive in hDrives)
                if (!loadSystem(state, drive(hDrive))) return 2;
            // The clock is set last, so it changes only after every system has loaded. Cycle is
            // parsed as a uint.
            clock.Cycles = uint.Parse(state.Values["Cycle"]);
            clock.NTSC = state.Values["NTSC"] == bool.TrueString;
            return 0;
        }
    }
}

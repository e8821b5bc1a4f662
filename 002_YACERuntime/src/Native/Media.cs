/*
 * Reads PRG, T64, D64, G64 and CRT files into CoreDisc objects kept in the handle table, copies
 * their files into emulated memory, and writes a drive's disc out as G64. mountDisc picks a parser
 * by file extension. Each parser fills Entries, plus Image for discs or Chips for cartridges, and
 * throws on malformed data; mediaError turns those exceptions and I/O errors into a trace and a
 * zero handle. D64 and G64 both become a flat image of 256-byte sectors. readDirectory lists only
 * names and start blocks, and injectFile follows a file's block chain when the file is loaded. G64
 * tracks are decoded by finding sync marks and checking header and block checksums, and
 * encodeTrack rebuilds them in the same layout when saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace YACERuntime
{
    // a file of a program, tape or disc image (Data at Address, or the first block of a disc file), or a cartridge chip
    internal class MediaEntry
    {
        public string Name;
        /// <summary>
        /// Address belongs to program, tape and chip entries; disc entries carry Track/Sector
        /// instead and leave Data null until injectFile reads their chain.
        /// </summary>
        public int Address, Track, Sector;
        public byte[] Data;
    }

    // a mounted program, tape, disc (Image: its D64 sectors) or cartridge (Chips of bank 0)
    internal class CoreDisc
    {
        public ulong Handle;
        /// <summary>
        /// Set only when the image went into a drive; injectFile records drive access only while
        /// that drive still holds this same image array.
        /// </summary>
        public CoreDrive Drive;
        public byte[] Image;
        public readonly List<MediaEntry> Entries = new List<MediaEntry>(), Chips = new List<MediaEntry>();
        /// <summary>
        /// Cartridge is the computer the chips were copied into; Saved is a copy of its memory
        /// taken at the first insert, which unmoutDisc uses to restore the covered ranges.
        /// </summary>
        public CoreComputer Cartridge;
        public byte[] Saved;
    }

    internal static unsafe partial class NativeMethods
    {
        /// <summary>
        /// Sixteen 5-bit codes indexed by a 4-bit nibble; encodeGcr looks a code up by nibble, and
        /// decodeGcr finds the nibble with IndexOf.
        /// </summary>
        static readonly byte[] s_gcr = { 0x0A, 0x0B, 0x12, 0x13, 0x0E, 0x0F, 0x16, 0x17, 0x09, 0x19, 0x1A, 0x1B, 0x0D, 0x1D, 0x1E, 0x15 };

        /// <summary>
        /// 21, 19, 18 and 17 sectors for tracks 1–17, 18–24, 25–30 and 31 on; tracks 1–35 add up to
        /// 357+133+108+85 = 683 sectors, and 40 tracks to 768.
        /// </summary>
        static int sectorsOnTrack(int track) { return track <= 17 ? 21 : track <= 24 ? 19 : track <= 30 ? 18 : 17; }
        /// <summary>
        /// Little-endian 16-bit value: bytes 01 08 give 0x0801.
        /// </summary>
        static int word(byte[] data, int offset) { return data[offset] | data[offset + 1] << 8; }
        /// <summary>
        /// Big-endian, as the CRT headers store it: bytes 00 00 00 40 give 0x40.
        /// </summary>
        static int bigEndian(byte[] data, int offset, int size)
        {
            int value = 0;
            for (int index = 0; index < size; index++) value = value << 8 | data[offset + index];
            return value;
        }
        static byte[] part(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            return result;
        }

        static string petsciiName(byte[] data, int offset, int length)
        {
            StringBuilder name = new StringBuilder();
            // Stops at the first 0xA0 padding byte or zero byte; maps 0xC1–0xDA down to 'A'–'Z',
            // keeps printable ASCII as is and turns everything else into '?'.
            for (int index = offset; index < offset + length && data[index] != 0xA0 && data[index] != 0; index++)
            {
                byte c = data[index];
                name.Append(c >= 0xC1 && c <= 0xDA ? (char)(c - 0x80) : c >= 0x20 && c < 0x7F ? (char)c : '?');
            }
            return name.ToString().TrimEnd();
        }

        static int sectorOffset(byte[] image, int track, int sector)
        {
            int offset = 0;
            for (int t = 1; t < track; t++) offset += sectorsOnTrack(t);
            // Counts the sectors of all earlier tracks; track 18 sector 0 comes after 357 sectors,
            // so its offset is 357*256 = 91392.
            offset = (offset + sector) * 256;
            if (track < 1 || sector < 0 || sector >= sectorsOnTrack(track) || offset + 256 > image.Length)
                throw new InvalidDataException(string.Format("Track {0} sector {1} is not on the disc", track, sector));
            return offset;
        }

        // the blocks of a track/sector chain, the tracks it passes added to tracks
        static List<int> readChain(byte[] image, int track, int sector, List<int> tracks)
        {
            List<int> blocks = new List<int>();
            while (track != 0)
            {
                // A chain with more blocks than the image holds must revisit a block, so it is
                // rejected instead of looping forever.
                if (blocks.Count * 256 >= image.Length) throw new InvalidDataException("Track/sector chain loops");
                int offset = sectorOffset(image, track, sector);
                blocks.Add(offset);
                tracks.Add(track);
                // The first two bytes of each block link to the next track and sector; track 0
                // ends the chain.
                track = image[offset];
                sector = image[offset + 1];
            }
            return blocks;
        }

        // the bytes of a disc file: 254 of each block, of the last one up to the index its sector byte holds
        static byte[] readFile(byte[] image, int track, int sector, List<int> tracks)
        {
            MemoryStream file = new MemoryStream();
            foreach (int block in readChain(image, track, sector, tracks))
                file.Write(image, block + 2, image[block] != 0 ? 254 : Math.Max(0, image[block + 1] - 1));
            return file.ToArray();
        }

        static void readDirectory(CoreDisc disc, List<int> tracks)
        {
            byte[] image = disc.Image;
            int bam = sectorOffset(image, 18, 0);
            // Track 18 is recorded for the BAM read here; readChain adds the tracks of the
            // directory blocks themselves.
            tracks.Add(18);
            foreach (int block in readChain(image, image[bam], image[bam + 1], tracks))
                for (int entry = block; entry < block + 256; entry += 32)
                    if (image[entry + 2] != 0)
                        disc.Entries.Add(new MediaEntry { Name = petsciiName(image, entry + 5, 16), Track = image[entry + 3], Sector = image[entry + 4] });
        }

        static void readPRG(CoreDisc disc, byte[] data, string name)
        {
            // Two load-address bytes, then data that must fit below $10000: load address $FFFF
            // with two data bytes gives 0xFFFF+4-2 = 0x10001 and is rejected.
            if (data.Length < 3 || word(data, 0) + data.Length - 2 > 0x10000)
                throw new InvalidDataException(string.Format("{0} bytes are no program", data.Length));
            disc.Entries.Add(new MediaEntry { Name = name, Address = word(data, 0), Data = part(data, 2, data.Length - 2) });
        }

        static void readT64(CoreDisc disc, byte[] data)
        {
            if (data.Length < 0x40 || Encoding.ASCII.GetString(data, 0, 3) != "C64") throw new InvalidDataException("No T64 tape image");
            // Takes the larger of the two 16-bit entry counts in the header; each 32-byte entry is
            // bounds-checked below.
            int entries = Math.Max(word(data, 0x22), word(data, 0x24));
            for (int entry = 0x40; entry < 0x40 + entries * 32; entry += 32)
            {
                if (entry + 32 > data.Length) throw new InvalidDataException("T64 directory truncated");
                if (data[entry] == 0) continue;
                int start = word(data, entry + 2), end = word(data, entry + 4), offset = BitConverter.ToInt32(data, entry + 8);
                // Keeps the end address above the start address and the data offset past the
                // header and inside the file.
                if (end <= start || offset < 0x40 || offset >= data.Length) throw new InvalidDataException("T64 entry out of bounds");
                // many T64 files hold a wrong end address: the file ends with the image at the latest
                disc.Entries.Add(new MediaEntry { Name = petsciiName(data, entry + 0x10, 16), Address = start, Data = part(data, offset, Math.Min(end - start, data.Length - offset)) });
            }
            if (disc.Entries.Count == 0) throw new InvalidDataException("T64 holds no files");
        }

        static byte[] readD64(byte[] data)
        {
            // Accepts 35-track and 40-track sizes, each with or without one extra byte per sector
            // (174848+683, 196608+768); part drops those extra bytes.
            int sectors = data.Length == 174848 || data.Length == 175531 ? 683 : data.Length == 196608 || data.Length == 197376 ? 768 : 0;
            if (sectors == 0) throw new InvalidDataException(string.Format("{0} bytes are no D64 image", data.Length));
            return part(data, 0, sectors * 256);
        }

        static void readCRT(CoreDisc disc, byte[] data, string name)
        {
            if (data.Length < 0x40 || Encoding.ASCII.GetString(data, 0, 16) != "C64 CARTRIDGE   ") throw new InvalidDataException("No CRT cartridge image");
            string cartridgeName = Encoding.ASCII.GetString(data, 0x20, 32).TrimEnd('\0', ' ');
            disc.Entries.Add(new MediaEntry { Name = cartridgeName.Length > 0 ? cartridgeName : name });
            // Packets start at the header length stored big-endian at 0x10, but never before 0x40;
            // the loop stops when fewer than 16 bytes remain.
            for (int offset = Math.Max(0x40, bigEndian(data, 0x10, 4)); offset + 16 <= data.Length; )
            {
                if (Encoding.ASCII.GetString(data, offset, 4) != "CHIP") throw new InvalidDataException("CRT packet without CHIP signature");
                // A packet holds its total length at +4, bank at +10, load address at +12 and data
                // size at +14; the data follows at +16.
                int packet = bigEndian(data, offset + 4, 4), bank = bigEndian(data, offset + 10, 2), address = bigEndian(data, offset + 12, 2), size = bigEndian(data, offset + 14, 2);
                if (packet < 16 + size || offset + 16 + size > data.Length || address + size > 0x10000) throw new InvalidDataException("CRT CHIP packet out of bounds");
                // Only bank 0 chips are kept; other banks are still stepped over using their
                // packet length.
                if (bank == 0) disc.Chips.Add(new MediaEntry { Address = address, Data = part(data, offset + 16, size) });
                // The check above keeps packet at 16+size or more, so the offset always moves
                // forward.
                offset += packet;
            }
            if (disc.Chips.Count == 0) throw new InvalidDataException("CRT holds no ROM chip of bank 0");
        }

        static void encodeGcr(List<byte> output, params byte[] data)
        {
            ulong bits = 0;
            int count = 0;
            foreach (byte value in data)
            {
                // Each byte becomes two 5-bit codes, 10 bits in all, and whole bytes are written
                // out while 8 or more bits wait; 4 input bytes give 40 bits, 5 output bytes, and
                // the callers pass 8 and 260 bytes, multiples of 4.
                bits = bits << 10 | (ulong)(s_gcr[value >> 4] << 5 | s_gcr[value & 0x0F]);
                for (count += 10; count >= 8; count -= 8) output.Add((byte)(bits >> (count - 8)));
            }
        }

        // 5 bit GCR codes from a bit position on; null on an invalid code
        static byte[] decodeGcr(Func<int, int> bit, int position, int count)
        {
            byte[] result = new byte[count];
            // Reads 2*count codes of 5 bits each, high nibble first; the result starts zeroed, so
            // OR builds each byte.
            for (int index = 0; index < count * 2; index++)
            {
                int code = 0;
                for (int b = 0; b < 5; b++) code = code << 1 | bit(position++);
                int nibble = Array.IndexOf(s_gcr, (byte)code);
                if (nibble < 0) return null;
                result[index / 2] |= (byte)(index % 2 == 0 ? nibble << 4 : nibble);
            }
            return result;
        }

        // a track as the 1541 writes it: per sector sync, header block, gap, sync, data block, gap; filled up with gap bytes
        static byte[] encodeTrack(byte[] image, int track)
        {
            int bam = sectorOffset(image, 18, 0);
            // The two disc ID bytes at BAM offsets 0xA2/0xA3 go into every sector header.
            byte id1 = image[bam + 0xA2], id2 = image[bam + 0xA3];
            byte[] sync = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, gap = { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55 };
            List<byte> gcr = new List<byte>();
            for (int sector = 0; sector < sectorsOnTrack(track); sector++)
            {
                byte[] block = new byte[260];
                // A data block is the marker 0x07, the 256 sector bytes, their XOR checksum at
                // 257, and two zero bytes that round it up to 260 for encodeGcr.
                block[0] = 0x07;
                Array.Copy(image, sectorOffset(image, track, sector), block, 1, 256);
                for (int index = 1; index <= 256; index++) block[257] ^= block[index];
                gcr.AddRange(sync);
                // Header: marker 0x08, an XOR checksum of sector, track and both ID bytes, those
                // four values, then two 0x0F fill bytes.
                encodeGcr(gcr, 0x08, (byte)(sector ^ track ^ id2 ^ id1), (byte)sector, (byte)track, id2, id1, 0x0F, 0x0F);
                gcr.AddRange(gap);
                gcr.AddRange(sync);
                encodeGcr(gcr, block);
                gcr.AddRange(gap);
            }
            // Track length by speed zone: 7692 bytes for tracks 1–17 down to 6250 for tracks 31
            // and up; the remainder is filled with 0x55 gap bytes.
            int length = new[] { 6250, 6666, 7142, 7692 }[speedZone(track)];
            while (gcr.Count < length) gcr.Add(0x55);
            return gcr.ToArray();
        }

        /// <summary>
        /// Zones 3 to 0 use the same track boundaries as sectorsOnTrack.
        /// </summary>
        static int speedZone(int track) { return track <= 17 ? 3 : track <= 24 ? 2 : track <= 30 ? 1 : 0; }

        // the sectors of a GCR track found after their syncs (at any bit position) with valid checksums
        static void decodeTrack(byte[] data, int start, int length, int track, byte[] image, bool[] found)
        {
            // The position wraps modulo the track length, so a sector that crosses the end of the
            // data is read on from its start, as on a round track.
            Func<int, int> bit = position => (data[start + position / 8 % length] >> (7 - position % 8)) & 1;
            int ones = 0, sector = -1;
            for (int position = 0; position < length * 8; position++)
            {
                if (bit(position) == 1) { ones++; continue; }
                // A sync is ten or more 1 bits; decoding starts at the 0 bit that ends it.
                bool sync = ones >= 10;
                ones = 0;
                byte[] id = sync ? decodeGcr(bit, position, 1) : null;
                if (id == null) continue;
                if (id[0] == 0x08)
                {
                    byte[] header = decodeGcr(bit, position, 6);
                    // A header counts when its track matches and the checksum XOR the sector,
                    // track and ID bytes is zero; its sector is then remembered for the next data
                    // block.
                    sector = header != null && header[3] == track && (header[1] ^ header[2] ^ header[3] ^ header[4] ^ header[5]) == 0 ? header[2] : -1;
                }
                else if (id[0] == 0x07 && sector >= 0 && sector < sectorsOnTrack(track))
                {
                    // A data block is taken only after a valid header for a sector on this track,
                    // and sector is reset to -1 afterwards so a second block can't reuse that
                    // header.
                    byte[] block = decodeGcr(bit, position, 258);
                    byte checksum = 0;
                    for (int index = 1; block != null && index <= 256; index++) checksum ^= block[index];
                    if (block != null && checksum == block[257])
                    {
                        int offset = sectorOffset(image, track, sector);
                        Array.Copy(block, 1, image, offset, 256);
                        // found is indexed by absolute sector number, the offset divided by 256.
                        found[offset / 256] = true;
                    }
                    sector = -1;
                }
            }
        }

        static byte[] readG64(byte[] data)
        {
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 8) != "GCR-1541") throw new InvalidDataException("No G64 image");
            byte[] image = new byte[768 * 256];
            bool[] found = new bool[768];
            // Byte 9 holds the half-track count, and the offset table at 12 has 4 bytes per half
            // track, so a step of 8 reads only whole tracks; the loop stops at track 40, at that
            // count, or at the end of the table.
            for (int track = 1; track <= 40 && (track - 1) * 2 < data[9] && 16 + (track - 1) * 8 <= data.Length; track++)
            {
                int offset = BitConverter.ToInt32(data, 12 + (track - 1) * 8);
                if (offset == 0) continue;
                // Each track starts with a 16-bit length; a zero offset means no track, and a zero
                // length or data past the file end is rejected.
                if (offset < 0 || offset + 2 > data.Length || offset + 2 + word(data, offset) > data.Length || word(data, offset) == 0)
                    throw new InvalidDataException(string.Format("G64 track {0} out of bounds", track));
                decodeTrack(data, offset + 2, word(data, offset), track, image, found);
            }
            // All of the first 683 sectors must be found; tracks 36–40 are kept only when every
            // sector on them was found, otherwise the image is cut to 683 sectors.
            int missing = Array.IndexOf(found, false);
            if (missing >= 0 && missing < 683) throw new InvalidDataException(string.Format("G64 block {0} not found", missing));
            return missing < 0 ? image : part(image, 0, 683 * 256);
        }

        static byte[] writeG64(byte[] image)
        {
            const int halfTracks = 84, maxTrackSize = 7928;
            // 40 tracks for an image larger than 683 sectors, otherwise 35.
            int tracks = image.Length / 256 > 683 ? 40 : 35;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("GCR-1541"));
            writer.Write((byte)0);
            writer.Write((byte)halfTracks);
            writer.Write((ushort)maxTrackSize);
            for (int half = 0; half < halfTracks; half++)
                writer.Write(half % 2 == 0 && half / 2 < tracks ? 12 + halfTracks * 8 + half / 2 * (maxTrackSize + 2) : 0);
            for (int half = 0; half < halfTracks; half++)
                writer.Write(half % 2 == 0 && half / 2 < tracks ? speedZone(half / 2 + 1) : 0);
            for (int track = 1; track <= tracks; track++)
            {
                byte[] gcr = encodeTrack(image, track);
                writer.Write((ushort)gcr.Length);
                writer.Write(gcr);
                // Pads every track to maxTrackSize so the next one starts at its slot offset.
                writer.Write(new byte[maxTrackSize - gcr.Length]);
            }
            return stream.ToArray();
        }

        internal static bool mediaError(Exception e)
        {
            // These exception types count as an unreadable or damaged file; ArgumentException also
            // covers the range errors Array.Copy and BitConverter raise on short data.
            return e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException;
        }

        // 0 when the file can't be read or is damaged; a disc image goes into the drive when one is given
        internal static ulong mountDisc(ulong hComputer, ulong hDrive, string fileNameAndPath)
        {
            CoreDrive drive = hDrive == 0 ? null : NativeMethods.drive(hDrive);
            // Without a drive handle, traces go to the computer.
            CoreSystem system = drive ?? (CoreSystem)computer(hComputer);
            CoreDisc disc = new CoreDisc();
            List<int> tracks = new List<int>();
            try
            {
                byte[] data = File.ReadAllBytes(fileNameAndPath);
                string name = Path.GetFileNameWithoutExtension(fileNameAndPath);
                // The extension is matched case-insensitively, and any other extension is parsed
                // as a program file.
                switch (Path.GetExtension(fileNameAndPath).ToLowerInvariant())
                {
                    case ".t64": readT64(disc, data); break;
                    case ".d64": disc.Image = readD64(data); break;
                    case ".g64": disc.Image = readG64(data); break;
                    case ".crt": readCRT(disc, data, name); break;
                    default: readPRG(disc, data, name); break;
                }
                // Reading the directory fills tracks, which is passed to DriveMechanics.Access
                // below.
                if (disc.Image != null) readDirectory(disc, tracks);
            }
            catch (Exception e) when (mediaError(e))
            {
                // Messages go to the last of the system's trace modules.
                Module1.trace(system, system.TraceModules.Length - 1, enumTraceLevel.TraceWarning, "Mount failed: " + e.Message);
                return 0;
            }
            Module1.trace(system, system.TraceModules.Length - 1, enumTraceLevel.TraceInf, "Mounted {0}: {1} entries", fileNameAndPath, disc.Entries.Count);
            // An image mounted without a drive still gets a handle, so its directory can be listed
            // and its files loaded.
            if (disc.Image != null && drive != null)
            {
                disc.Drive = drive;
                drive.Insert(fileNameAndPath, disc.Image);
                DriveMechanics.Access(drive, tracks);
            }
            disc.Handle = Handles.Add(disc);
            return disc.Handle;
        }

        internal static int getDiscFileCount(ulong hDisc) { return Handles.Get<CoreDisc>(hDisc).Entries.Count; }
        internal static sbyte* getDiscFileName(ulong hDisc, int index) { return Module1.nativeString(Handles.Get<CoreDisc>(hDisc).Entries[index].Name); }

        // a file into memory at its load address (pointers set as the KERNAL LOAD leaves them), or the cartridge's chips
        internal static void injectFile(ulong hDisc, ulong hComputer, int index)
        {
            CoreDisc disc = Handles.Get<CoreDisc>(hDisc);
            CoreComputer computer = NativeMethods.computer(hComputer);
            if (disc == null || index < 0 || index >= disc.Entries.Count) return;
            MediaEntry entry = disc.Entries[index];
            // For a cartridge only the entry's name is used; every bank 0 chip is copied to its
            // address.
            if (disc.Chips.Count > 0)
            {
                // Memory is saved only at the first insert, so inserting again keeps the state
                // from before any chips were copied.
                if (disc.Cartridge == null) disc.Saved = (byte[])computer.Memory.Clone();
                disc.Cartridge = computer;
                foreach (MediaEntry chip in disc.Chips) Array.Copy(chip.Data, 0, computer.Memory, chip.Address, chip.Data.Length);
                Module1.trace(computer, computer.TraceModules.Length - 1, enumTraceLevel.TraceInf, "Cartridge inserted: " + entry.Name);
                return;
            }
            int address = entry.Address;
            byte[] data = entry.Data;
            if (disc.Image != null)
            {
                List<int> tracks = new List<int>();
                try { data = readFile(disc.Image, entry.Track, entry.Sector, tracks); }
                catch (InvalidDataException e)
                {
                    Module1.trace(computer, computer.TraceModules.Length - 1, enumTraceLevel.TraceWarning, entry.Name + ": " + e.Message);
                    return;
                }
                if (disc.Drive != null && disc.Drive.Disc == disc.Image) DriveMechanics.Access(disc.Drive, tracks);
                // A disc file shorter than 2 bytes has no load address and is not loaded.
                if (data.Length < 2) return;
                address = word(data, 0);
                data = part(data, 2, data.Length - 2);
            }
            // The copy is clipped at the top of memory. Loading 0x1000 bytes at $0801 ends at
            // $1801, so $2D/$AE get 0x01 and $2E/$AF get 0x18.
            int length = Math.Min(data.Length, 0x10000 - address), end = address + length;
            Array.Copy(data, 0, computer.Memory, address, length);
            computer.Memory[0x2D] = computer.Memory[0xAE] = (byte)end;
            computer.Memory[0x2E] = computer.Memory[0xAF] = (byte)(end >> 8);
            Module1.trace(computer, computer.TraceModules.Length - 1, enumTraceLevel.TraceInf, "Loaded {0} at ${1:X4}-${2:X4}", entry.Name, address, end - 1);
        }

        // a cartridge taken out leaves the memory its chips covered as it was
        internal static void unmoutDisc(ulong hDisc)
        {
            CoreDisc disc = Handles.Get<CoreDisc>(hDisc);
            if (disc != null && disc.Cartridge != null)
                foreach (MediaEntry chip in disc.Chips) Array.Copy(disc.Saved, chip.Address, disc.Cartridge.Memory, chip.Address, chip.Data.Length);
            Handles.Remove(hDisc);
        }

        internal static void insertEmptyDisc(ulong hSystem)
        {
            CoreDrive drive = NativeMethods.drive(hSystem);
            // A blank 35-track image of zero bytes, marked as modified so the change is reported.
            drive.Insert("", new byte[683 * 256]);
            DriveMechanics.Access(drive, new[] { 18 });
            drive.Modified = true;
            drive.RaiseInfo(EmulationSystem.InfoKey.DiskModified, 1);
        }

        // 0 = written, 1 = no disc in the drive, 2 = the file can't be written
        internal static int saveDiscG64(ulong hSystem, string fileNameAndPath)
        {
            CoreDrive drive = NativeMethods.drive(hSystem);
            if (drive.Disc == null)
            {
                Module1.trace(drive, drive.TraceModules.Length - 1, enumTraceLevel.TraceWarning, "No disc to save");
                return 1;
            }
            // Encodes the drive's current image; a failed write is traced and reported as 2.
            try { File.WriteAllBytes(fileNameAndPath, writeG64(drive.Disc)); }
            catch (Exception e) when (mediaError(e))
            {
                Module1.trace(drive, drive.TraceModules.Length - 1, enumTraceLevel.TraceWarning, "Saving the disc failed: " + e.Message);
                return 2;
            }
            Module1.trace(drive, drive.TraceModules.Length - 1, enumTraceLevel.TraceInf, "Disc saved as " + fileNameAndPath);
            return 0;
        }
    }
}

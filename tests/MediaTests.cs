/*
 * Builds small PRG, T64, D64, G64 and CRT images byte by byte in the test machine's folder, mounts
 * them through Disc and checks what lands in emulated memory. Bytes makes a repeatable pattern,
 * Put and PutText write into an image at an offset, Write saves it to the folder, and Memory reads
 * an emulated range back for comparison. Block maps a track and sector to a byte offset, and D64
 * uses it to lay out a two-file disc that the drive and error tests reuse and alter. Each test
 * mounts first, then lists with getFiles and calls injectFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using YACERuntime;

namespace YACE.Tests
{
    public class MediaTests
    {
        /// <summary>
        /// Each byte is i * 13 + seed cut to a byte, so different seeds give different but
        /// repeatable data; seed 1 starts 1, 14, 27.
        /// </summary>
        static byte[] Bytes(int count, int seed) { return Enumerable.Range(0, count).Select(i => (byte)(i * 13 + seed)).ToArray(); }
        static void Put(byte[] target, int offset, params byte[] data) { Array.Copy(data, 0, target, offset, data.Length); }
        static void PutText(byte[] target, int offset, string text) { Put(target, offset, Encoding.ASCII.GetBytes(text)); }
        /// <summary>
        /// Saves the image in the machine's temporary folder, which TestMachine.Dispose deletes,
        /// and returns the full path for mount.
        /// </summary>
        static string Write(TestMachine machine, string name, byte[] data)
        {
            string path = Path.Combine(machine.Folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }
        /// <summary>
        /// readMemory returns an int, so each value is cut to a byte to compare directly with the
        /// arrays the images were built from.
        /// </summary>
        static byte[] Memory(EmulationSystem system, int address, int count) { return Enumerable.Range(address, count).Select(a => (byte)system.readMemory(a)).ToArray(); }
        /// <summary>
        /// Sums the sectors of every earlier track (21 up to track 17, 19 up to 24, 18 up to 30, 17
        /// after), adds the sector and multiplies by 256. Block(18, 0) is 17 * 21 = 357 blocks,
        /// offset 91392; Block(19, 0) is (357 + 19) * 256 = 96256. Track 1 gives an empty range and
        /// starts at 0.
        /// </summary>
        static int Block(int track, int sector) { return (Enumerable.Range(1, track - 1).Sum(t => t <= 17 ? 21 : t <= 24 ? 19 : t <= 30 ? 18 : 17) + sector) * 256; }

        // a D64: "FIRST" ($0801, 300 bytes on 17/0 -> 17/1) and "SECOND" ($C000, 100 bytes on 19/0)
        static byte[] D64(byte[] first, byte[] second)
        {
            // 683 blocks of 256 bytes, the sum over all 35 tracks of the table Block uses (357 +
            // 133 + 108 + 85); unset bytes stay zero.
            byte[] image = new byte[174848];
            int bam = Block(18, 0), dir = Block(18, 1);
            Put(image, bam, 18, 1, 0x41);
            PutText(image, bam + 0xA2, "AB");
            // First directory entry: a next-block link of 0/0xFF ends the directory after this
            // block, followed by the file type byte and the start block 17/0.
            Put(image, dir, 0, 0xFF, 0x82, 17, 0);
            // Names are padded with 0xA0 to 16 bytes (5 + 11 here, 6 + 10 below), and the listing
            // must strip the padding to give FIRST and SECOND.
            Put(image, dir + 5, Encoding.ASCII.GetBytes("FIRST").Concat(Enumerable.Repeat((byte)0xA0, 11)).ToArray());
            // The second entry sits 32 bytes further on; its first two bytes stay zero, and only
            // the type and the start block 19/0 are set.
            Put(image, dir + 32 + 2, 0x82, 19, 0);
            Put(image, dir + 32 + 5, Encoding.ASCII.GetBytes("SECOND").Concat(Enumerable.Repeat((byte)0xA0, 10)).ToArray());
            // The first data block links to 17/1 and opens with load address 01 08, little-endian
            // $0801, so 252 data bytes fit after the four header bytes.
            Put(image, Block(17, 0), 17, 1, 0x01, 0x08);
            Put(image, Block(17, 0) + 4, first.Take(252).ToArray());
            // A link track of 0 marks the last block, and the second byte then holds the index of
            // its last used byte. With 300 bytes, 48 remain from offset 2, so the index is 1 + 48
            // = 49. The first array must be longer than 252 bytes and leave at most 254 for this
            // block.
            Put(image, Block(17, 1), 0, (byte)(1 + first.Length - 252));
            Put(image, Block(17, 1) + 2, first.Skip(252).ToArray());
            // SECOND fits in one block: link 0 and last index 1 + 2 + 100 = 103, covering the
            // two-byte load address $C000 and the data from offset 4.
            Put(image, Block(19, 0), 0, (byte)(1 + 2 + second.Length), 0x00, 0xC0);
            Put(image, Block(19, 0) + 4, second);
            return image;
        }

        [Fact]
        public void ProgramAndTapeFilesAreInjectedAtTheirLoadAddress()
        {
            // With false the machine has no drives, so the mounts here pass null for the drive and
            // only list files or inject them into the computer.
            using (TestMachine machine = new TestMachine(false))
            using (Disc disc = new Disc(machine.Clock))
            {
                byte[] program = Bytes(500, 1);
                // The first two file bytes 01 08 give the load address $0801 and are not copied to
                // memory. The listed name is the file name without its extension.
                Assert.True(disc.mount(machine.Computer, null, Write(machine, "demo.prg", new byte[] { 0x01, 0x08 }.Concat(program).ToArray())));
                Assert.Equal(new[] { "demo" }, disc.getFiles());
                disc.injectFile(machine.Computer, 0);
                Assert.Equal(program, Memory(machine.Computer, 0x0801, 500));
                // After injecting, the little-endian word at $2D/$2E holds the end address, 0x0801
                // + 500 = 0x09F5.
                Assert.Equal(0x0801 + 500, machine.Computer.readMemory(0x2D) | machine.Computer.readMemory(0x2E) << 8);

                byte[] tape = new byte[0x80 + 300], one = Bytes(100, 2), two = Bytes(200, 3);
                PutText(tape, 0, "C64S tape image file");
                // Two 16-bit little-endian fields at 0x22, both 2, match the two 32-byte entries
                // at 0x40 and 0x60.
                Put(tape, 0x22, 2, 0, 2, 0);
                // Entry ONE: start $1000, end $1064 (100 bytes on) and data offset 0x80 in the
                // file; its space-padded 16-byte name follows at 0x50.
                Put(tape, 0x40, 1, 0x82, 0x00, 0x10, 0x64, 0x10, 0, 0, 0x80, 0, 0, 0);
                PutText(tape, 0x50, "ONE             ");
                Put(tape, 0x60, 1, 0x82, 0x00, 0x20, 0xC6, 0xC3, 0, 0, 0xE4, 0, 0, 0); // end address too large, as in many T64 files
                PutText(tape, 0x70, "TWO             ");
                // ONE's 100 bytes sit at 0x80 and TWO's at 0xE4 = 0x80 + 100. The file ends 200
                // bytes later, so injecting TWO must stop at the end of the file, not at the
                // stated end address.
                Put(tape, 0x80, one.Concat(two).ToArray());
                Assert.True(disc.mount(machine.Computer, null, Write(machine, "tape.t64", tape)));
                Assert.Equal(new[] { "ONE", "TWO" }, disc.getFiles());
                disc.injectFile(machine.Computer, 1);
                Assert.Equal(two, Memory(machine.Computer, 0x2000, 200));
                disc.injectFile(machine.Computer, 0);
                Assert.Equal(one, Memory(machine.Computer, 0x1000, 100));
            }
        }

        [Fact]
        public void DiscDrivesMountListInjectFormatAndSaveAsG64()
        {
            using (TestMachine machine = new TestMachine())
            using (FileLibraryWrapper library = new FileLibraryWrapper(machine.Computer, machine.Drive8, machine.Drive9, machine.Folder))
            using (Disc disc8 = new Disc(machine.Clock))
            using (Disc disc9 = new Disc(machine.Clock))
            {
                machine.Computer.setFileLibrary(library);
                Recorder recorder = new Recorder();
                // Only drive 8 reports to the recorder, so every Infos sequence below comes from
                // drive 8 alone.
                machine.Drive8.setCallback(recorder);
                byte[] first = Bytes(300, 4), second = Bytes(100, 5);
                string d64 = Write(machine, "test.d64", D64(first, second));

                Assert.True(disc8.mount(machine.Computer, machine.Drive8, d64));
                Assert.Equal(new[] { "FIRST", "SECOND" }, disc8.getFiles());
                Assert.Equal(d64, machine.Drive8.currentDiskFile());
                // Mounting into a powered drive reports the disc change, motor and LED on, a head
                // position, then LED and motor off, in exactly this order.
                Assert.Equal(new[] { "DiskChanged=1", "DriveMotor=1", "DriveLED=1", "DriveTrack=34", "DriveLED=0", "DriveMotor=0" }, recorder.Infos);
                disc8.injectFile(machine.Computer, 0);
                Assert.Equal(first, Memory(machine.Computer, 0x0801, 300));
                // Injecting FIRST moves the head, which leaves a DriveTrack=32 report among the
                // recorded ones.
                Assert.Contains("DriveTrack=32", recorder.Infos);
                machine.Drive8.setWriteProtection(false);   // the drive reads it at VIA2 port B bit 4, low while protected
                int unprotected = machine.Drive8.readMemory(0x1C00) & 0x10;
                machine.Drive8.setWriteProtection(true);
                // Unprotected reads bit 4 set (0x10); protected reads it clear.
                Assert.Equal(new[] { 0x10, 0 }, new[] { unprotected, machine.Drive8.readMemory(0x1C00) & 0x10 });

                // the drive's disc as G64 (GCR tracks), mounted into drive 9 with the same directory and files
                string g64 = Path.Combine(machine.Folder, "copy.g64");
                // A return of 0 means the disc was written; the file starts with the eight ASCII
                // bytes GCR-1541.
                Assert.Equal(0, machine.Drive8.saveDiscG64(g64));
                Assert.Equal("GCR-1541", Encoding.ASCII.GetString(File.ReadAllBytes(g64), 0, 8));
                // Drive 9's disc comes from the G64 alone, so equal listings and file contents
                // show that the GCR form keeps the directory and the file chains.
                Assert.True(disc9.mount(machine.Computer, machine.Drive9, g64));
                Assert.Equal(new[] { "FIRST", "SECOND" }, disc9.getFiles());
                disc9.injectFile(machine.Computer, 1);
                Assert.Equal(second, Memory(machine.Computer, 0xC000, 100));

                // an unformatted empty disc (as blank as a D64 of zeros), then ejected; a powered-off drive doesn't spin
                recorder.Infos.Clear();
                // Inserting an empty disc reports DiskModified=1 last; its G64 then overwrites
                // copy.g64.
                machine.Drive8.insertEmptyDisc();
                Assert.Equal("DiskModified=1", recorder.Infos.Last());
                Assert.Equal(0, machine.Drive8.saveDiscG64(g64));
                Assert.True(disc9.mount(machine.Computer, machine.Drive9, Write(machine, "blank.d64", new byte[174848])));
                Assert.Equal(0, machine.Drive9.saveDiscG64(d64 + ".g64"));
                // A blank disc from insertEmptyDisc and a mounted all-zero D64 must encode to
                // byte-identical G64 files.
                Assert.Equal(File.ReadAllBytes(d64 + ".g64"), File.ReadAllBytes(g64));
                // With a null drive the G64 is only listed, and a blank disc lists no files.
                Assert.True(disc9.mount(machine.Computer, null, g64));
                Assert.Empty(disc9.getFiles());
                machine.Drive8.ejectDisk();
                Assert.Equal("", machine.Drive8.currentDiskFile());
                Assert.Equal("DiskChanged=0", recorder.Infos.Last());
                machine.Drive8.powerOff();
                recorder.Infos.Clear();
                // With drive 8 powered off, the mount reports only the disc change: no motor, LED
                // or track reports.
                Assert.True(disc8.mount(machine.Computer, machine.Drive8, d64));
                Assert.Equal(new[] { "DiskChanged=1" }, recorder.Infos);
                machine.Drive8.powerOn();
                library.Dispose();   // and once more at the end of the using block, as callers may
            }
        }

        [Fact]
        public void CartridgeChipsGoIntoTheirBanksUntilUnmounted()
        {
            using (TestMachine machine = new TestMachine())
            using (Disc cartridge = new Disc(machine.Clock))
            {
                // A 0x40-byte header is followed by two CHIP packets, each 0x10 header bytes plus
                // 0x4000 data bytes.
                byte[] rom = Bytes(0x4000, 6), crt = new byte[0x40 + 2 * (0x10 + 0x4000)];
                PutText(crt, 0, "C64 CARTRIDGE   ");
                // CRT fields are big-endian: 00 00 00 40 is the header length 0x40, followed by 1,
                // 0 and six zero bytes.
                Put(crt, 0x10, 0, 0, 0, 0x40, 1, 0, 0, 0, 0, 0);
                PutText(crt, 0x20, "TEST CART");
                // Each packet is 0x4010 bytes long, so the packets start at 0x40 and 0x4050.
                for (int bank = 0, offset = 0x40; bank < 2; bank++, offset += 0x4010)
                {
                    PutText(crt, offset, "CHIP");
                    // Packet length 0x4010, chip type 0, the bank number, load address $8000 and
                    // size $4000, all big-endian; bank 0 carries rom and bank 1 other bytes.
                    Put(crt, offset + 4, 0, 0, 0x40, 0x10, 0, 0, 0, (byte)bank, 0x80, 0x00, 0x40, 0x00);
                    Put(crt, offset + 16, bank == 0 ? rom : Bytes(0x4000, 7));
                }
                // Snapshot of $A000-$BFFF taken before mounting, so the test can show that unmount
                // restores the original contents.
                byte[] basic = Memory(machine.Computer, 0xA000, 0x2000);
                Assert.True(cartridge.mount(machine.Computer, machine.Drive8, Write(machine, "game.crt", crt)));
                Assert.Equal(new[] { "TEST CART" }, cartridge.getFiles());
                // A cartridge mount leaves the drive without a disc file, even though a drive is
                // passed.
                Assert.Equal("", machine.Drive8.currentDiskFile());
                cartridge.injectFile(machine.Computer, 0);
                // After injecting, bank 0 fills $8000-$BFFF.
                Assert.Equal(rom, Memory(machine.Computer, 0x8000, 0x4000));
                cartridge.unmount();
                Assert.Equal(basic, Memory(machine.Computer, 0xA000, 0x2000));
            }
        }

        [Fact]
        public void MissingOrDamagedImagesDontMountAndNoDiscIsNotSaved()
        {
            using (TestMachine machine = new TestMachine())
            using (Disc disc = new Disc(machine.Clock))
            {
                // saveDiscG64 returns 1 with no disc and creates no file, 2 further down when the
                // target folder does not exist, and 0 on success.
                Assert.Equal(1, machine.Drive8.saveDiscG64(Path.Combine(machine.Folder, "none.g64")));
                Assert.False(File.Exists(Path.Combine(machine.Folder, "none.g64")));
                Assert.False(disc.mount(machine.Computer, machine.Drive8, Path.Combine(machine.Folder, "missing.d64")));

                byte[] loop = D64(Bytes(300, 1), Bytes(10, 2));
                // Points the last block of FIRST back at 17/0, so the file's chain never ends.
                Put(loop, Block(17, 1), 17, 0);
                byte[] badDirectory = D64(Bytes(300, 1), Bytes(10, 2));
                // Links the header block to track 50, past the 35 tracks of the image.
                Put(badDirectory, Block(18, 0), 50, 1);
                machine.Drive8.insertEmptyDisc();
                string g64 = Path.Combine(machine.Folder, "empty.g64");
                Assert.Equal(0, machine.Drive8.saveDiscG64(g64));
                byte[] damagedG64 = File.ReadAllBytes(g64);
                // Zeroes 40 bytes lying 400 past the offset stored little-endian at byte 12,
                // inside the G64 made from the blank disc.
                Put(damagedG64, BitConverter.ToInt32(damagedG64, 12) + 400, new byte[40]);
                Assert.Equal(2, machine.Drive8.saveDiscG64(Path.Combine(machine.Folder, "missing", "x.g64")));
                // Ejecting leaves drive 8 empty, and each failed mount below must keep it that
                // way.
                machine.Drive8.ejectDisk();

                // short.prg lacks a full load address; beyond.prg loads two bytes at $FFFF, past
                // the 64 KB end; the T64 and CRT headers are cut short; size.d64 is not 174848
                // bytes.
                foreach (var image in new[] {
                    Tuple.Create("short.prg", new byte[] { 0x01 }),
                    Tuple.Create("beyond.prg", new byte[] { 0xFF, 0xFF, 1, 2 }),
                    Tuple.Create("bad.t64", Encoding.ASCII.GetBytes("C64 tape").Concat(new byte[0x40]).ToArray()),
                    Tuple.Create("size.d64", new byte[1000]),
                    Tuple.Create("dir.d64", badDirectory),
                    Tuple.Create("bad.g64", damagedG64),
                    Tuple.Create("bad.crt", Encoding.ASCII.GetBytes("C64 CARTRIDGE   ").Concat(new byte[0x40]).ToArray()) })
                {
                    // The file name is the assertion message, so a failure names the image that
                    // mounted.
                    Assert.False(disc.mount(machine.Computer, machine.Drive8, Write(machine, image.Item1, image.Item2)), image.Item1);
                    Assert.Empty(disc.getFiles());
                    Assert.Equal("", machine.Drive8.currentDiskFile());
                }

                // a file whose chain loops mounts (its directory is fine) but injects nothing
                Assert.True(disc.mount(machine.Computer, null, Write(machine, "loop.d64", loop)));
                byte[] before = Memory(machine.Computer, 0x0801, 300);
                disc.injectFile(machine.Computer, 0);
                // Injecting the looping chain must return and leave $0801-$092C unchanged.
                Assert.Equal(before, Memory(machine.Computer, 0x0801, 300));
            }
        }
    }
}

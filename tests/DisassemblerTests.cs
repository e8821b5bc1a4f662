/*
 * Writes 6502 machine code into emulated memory with Poke, runs MOS6502Disassembler over an
 * inclusive address range, and collects its start, entry and done events as strings for
 * comparison. The first test adds a label and a comment through the machine and checks both the
 * events and the text file the disassembler writes. The second covers an indirect jump, indexed
 * modes, an illegal opcode and a range that ends at $FFFF.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using YACERuntime;

namespace YACE.Tests
{
    public class DisassemblerTests
    {
        static void Poke(EmulationSystem system, int address, params int[] bytes)
        {
            // Bytes go to consecutive addresses starting at address.
            for (int i = 0; i < bytes.Length; i++) system.writeMemory(address + i, bytes[i]);
        }

        static List<string> Disassemble(EmulationSystem system, int start, int end, string file)
        {
            var events = new List<string>();
            using (var disassembler = new MOS6502Disassembler(system))
            {
                disassembler.OnStart += (s, e) => events.Add("START");
                disassembler.OnDone += (s, e) => events.Add("DONE");
                // Each entry becomes its index, address, jump target in hex or - when there is
                // none, label, command, description and comment.
                disassembler.OnEntry += (s, line, d) => events.Add(string.Format("{0} {1:X4} {2} [{3}] {4} {5} /{6}/",
                    line, d.Address, d.JumpToAddress < 0 ? "-" : d.JumpToAddress.ToString("X4"), d.Label, d.CommandLine, d.Description, d.Comment));
                disassembler.disassemble(start, end, file);
            }
            return events;
        }

        [Fact]
        public void DisassemblesMemoryWithLabelsTargetsAndFile()
        {
            using (var machine = new TestMachine(false))
            {
                Computer c64 = machine.Computer;
                Poke(c64, 0xC000, 0xA9, 0x01, 0x9D, 0x00, 0xD0, 0xD0, 0xF9, 0x20, 0xD2, 0xFF, 0x60);
                c64.setOperationAddressName(0xC000, "loop");
                c64.setAddressComment(0xC007, "print it");
                // A read breakpoint on the first instruction checks that the disassembler's own
                // reads don't stop the machine, which isSingleStep confirms below.
                c64.setMemoryReadBreakpoint(0xC000, true);
                string file = Path.Combine(machine.Folder, "disassembly.txt");

                Assert.Equal(new[] {
                    "START",
                    "0 C000 - [loop] LDA #$01 Load accumulator with memory //",
                    "1 C002 - [] STA $D000,X Store accumulator in memory //",
                    "2 C005 C000 [] BNE $C000 Branch on result not zero //",
                    "3 C007 FFD2 [] JSR $FFD2 Jump to subroutine /print it/",
                    "4 C00A - [] RTS Return from subroutine //",
                    "DONE" }, Disassemble(c64, 0xC000, 0xC00A, file));
                Assert.False(c64.isSingleStep());
                string[] lines = File.ReadAllLines(file);
                // The file holds one line per instruction: address, raw bytes, label, command, and
                // any comment after a semicolon.
                Assert.Equal(5, lines.Length);
                Assert.Equal("C000  A9 01     loop         LDA #$01", lines[0]);
                Assert.Equal("C007  20 D2 FF               JSR $FFD2       ; print it", lines[3]);
            }
        }

        [Fact]
        public void DisassemblesAddressingModesAndIllegalOpcodes()
        {
            using (var machine = new TestMachine(false))
            {
                Computer c64 = machine.Computer;
                Poke(c64, 0x0000, 0x2F);
                Poke(c64, 0x0314, 0x31, 0xEA);
                // The pointer at $0314 holds $EA31, so JMP ($0314) reports that target. $B6 at
                // $FFFF takes its operand from $0000 by wrapping around, which gives $2F.
                Poke(c64, 0xFFF8, 0x6C, 0x14, 0x03, 0xB1, 0xFB, 0x02, 0x0A, 0xB6);
                // A null file name disassembles without writing a file.
                List<string> events = Disassemble(c64, 0xFFF8, 0xFFFF, null);
                Assert.Equal(new[] {
                    "0 FFF8 EA31 [] JMP ($0314) Jump to new location //",
                    "1 FFFB - [] LDA ($FB),Y Load accumulator with memory //",
                    "2 FFFD - [] .byte $02 Illegal opcode //",
                    "3 FFFE - [] ASL A Shift left one bit //",
                    "4 FFFF - [] LDX $2F,Y Load index X with memory //" }, events.GetRange(1, 5));
                Assert.Equal("DONE", events[6]);
            }
        }
    }
}

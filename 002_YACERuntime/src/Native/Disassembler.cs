/*
 * Turns 6502 machine code in a 64 KB memory image into assembler text. On first use the opcode
 * table is expanded into three 256-entry arrays, indexed by opcode, for mnemonic, description and
 * addressing mode. disassembleInstruction decodes one instruction, giving its length, text and
 * branch or jump target. disassemble steps through an address range with that length, adds each
 * address's label and comment from Module1, and reports every line to the callback and, when a
 * file is given, to a text listing.
 */
using System;
using System.IO;
using YACERuntime;

namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        // every documented MOS 6502 opcode: mnemonic, description, then opcode and addressing mode pairs
        // modes: i implied, A accumulator, # immediate, z zero page, x zero page,X, y zero page,Y, a absolute,
        // X absolute,X, Y absolute,Y, n (indirect), ( (zero page,X), ) (zero page),Y, r relative
        static readonly string[] s_opcodeTable =
        {
            "ADC|Add memory to accumulator with carry|69# 65z 75x 6Da 7DX 79Y 61( 71)",
            "AND|AND memory with accumulator|29# 25z 35x 2Da 3DX 39Y 21( 31)",
            "ASL|Shift left one bit|0AA 06z 16x 0Ea 1EX",
            "BCC|Branch on carry clear|90r", "BCS|Branch on carry set|B0r", "BEQ|Branch on result zero|F0r",
            "BIT|Test bits in memory with accumulator|24z 2Ca",
            "BMI|Branch on result minus|30r", "BNE|Branch on result not zero|D0r", "BPL|Branch on result plus|10r",
            "BRK|Force break|00i", "BVC|Branch on overflow clear|50r", "BVS|Branch on overflow set|70r",
            "CLC|Clear carry flag|18i", "CLD|Clear decimal mode|D8i", "CLI|Clear interrupt disable bit|58i", "CLV|Clear overflow flag|B8i",
            "CMP|Compare memory with accumulator|C9# C5z D5x CDa DDX D9Y C1( D1)",
            "CPX|Compare memory and index X|E0# E4z ECa", "CPY|Compare memory and index Y|C0# C4z CCa",
            "DEC|Decrement memory by one|C6z D6x CEa DEX", "DEX|Decrement index X by one|CAi", "DEY|Decrement index Y by one|88i",
            "EOR|Exclusive-OR memory with accumulator|49# 45z 55x 4Da 5DX 59Y 41( 51)",
            "INC|Increment memory by one|E6z F6x EEa FEX", "INX|Increment index X by one|E8i", "INY|Increment index Y by one|C8i",
            "JMP|Jump to new location|4Ca 6Cn", "JSR|Jump to subroutine|20a",
            "LDA|Load accumulator with memory|A9# A5z B5x ADa BDX B9Y A1( B1)",
            "LDX|Load index X with memory|A2# A6z B6y AEa BEY", "LDY|Load index Y with memory|A0# A4z B4x ACa BCX",
            "LSR|Shift right one bit|4AA 46z 56x 4Ea 5EX", "NOP|No operation|EAi",
            "ORA|OR memory with accumulator|09# 05z 15x 0Da 1DX 19Y 01( 11)",
            "PHA|Push accumulator on stack|48i", "PHP|Push processor status on stack|08i",
            "PLA|Pull accumulator from stack|68i", "PLP|Pull processor status from stack|28i",
            "ROL|Rotate one bit left|2AA 26z 36x 2Ea 3EX", "ROR|Rotate one bit right|6AA 66z 76x 6Ea 7EX",
            "RTI|Return from interrupt|40i", "RTS|Return from subroutine|60i",
            "SBC|Subtract memory from accumulator with borrow|E9# E5z F5x EDa FDX F9Y E1( F1)",
            "SEC|Set carry flag|38i", "SED|Set decimal mode|F8i", "SEI|Set interrupt disable status|78i",
            "STA|Store accumulator in memory|85z 95x 8Da 9DX 99Y 81( 91)",
            "STX|Store index X in memory|86z 96y 8Ea", "STY|Store index Y in memory|84z 94x 8Ca",
            "TAX|Transfer accumulator to index X|AAi", "TAY|Transfer accumulator to index Y|A8i",
            "TSX|Transfer stack pointer to index X|BAi", "TXA|Transfer index X to accumulator|8Ai",
            "TXS|Transfer index X to stack pointer|9Ai", "TYA|Transfer index Y to accumulator|98i",
        };

        /// <summary>
        /// Null until the first disassembleInstruction call; opcodes missing from the table stay
        /// null.
        /// </summary>
        static string[] s_mnemonics, s_descriptions;
        static char[] s_modes;

        /// <summary>
        /// Each entry splits into mnemonic, description and operand list; in a token such as "A9#"
        /// the first two characters are the hex opcode 0xA9 and the third is the mode, here
        /// immediate.
        /// </summary>
        static void buildOpcodes()
        {
            string[] mnemonics = new string[256], descriptions = new string[256];
            char[] modes = new char[256];
            foreach (string entry in s_opcodeTable)
            {
                string[] parts = entry.Split('|');
                foreach (string op in parts[2].Split(' '))
                {
                    int opcode = Convert.ToInt32(op.Substring(0, 2), 16);
                    mnemonics[opcode] = parts[0];
                    descriptions[opcode] = parts[1];
                    modes[opcode] = op[2];
                }
            }
            // Filled in locals and published at the end with s_mnemonics last, because s_mnemonics
            // alone is tested before building.
            s_descriptions = descriptions;
            s_modes = modes;
            s_mnemonics = mnemonics;
        }

        // the instruction at address: its length, command line and jump target (-1 when it doesn't jump)
        internal static int disassembleInstruction(byte[] memory, int address, out string commandLine, out string description, out int jumpTo)
        {
            if (s_mnemonics == null) buildOpcodes();
            // Both operand bytes are read even for one-byte instructions, and every index wraps at
            // 16 bits, so the operand of an opcode at $FFFF comes from $0000.
            int opcode = memory[address & 0xFFFF], lo = memory[(address + 1) & 0xFFFF], hi = memory[(address + 2) & 0xFFFF];
            // Operands are little-endian: lo $00 and hi $C0 give $C000.
            int word = lo | (hi << 8);
            string mnemonic = s_mnemonics[opcode];
            jumpTo = -1;
            // An opcode not in the table is shown as one data byte, so the walk moves on by a
            // single byte.
            if (mnemonic == null)
            {
                commandLine = string.Format(".byte ${0:X2}", opcode);
                description = "Illegal opcode";
                return 1;
            }
            description = s_descriptions[opcode];
            // The mode picks the operand format and the length: 1 for implied and accumulator, 2
            // for one-byte operands and branches, 3 for two-byte addresses.
            switch (s_modes[opcode])
            {
                case 'i': commandLine = mnemonic; return 1;
                case 'A': commandLine = mnemonic + " A"; return 1;
                case '#': commandLine = string.Format("{0} #${1:X2}", mnemonic, lo); return 2;
                case 'z': commandLine = string.Format("{0} ${1:X2}", mnemonic, lo); return 2;
                case 'x': commandLine = string.Format("{0} ${1:X2},X", mnemonic, lo); return 2;
                case 'y': commandLine = string.Format("{0} ${1:X2},Y", mnemonic, lo); return 2;
                case '(': commandLine = string.Format("{0} (${1:X2},X)", mnemonic, lo); return 2;
                case ')': commandLine = string.Format("{0} (${1:X2}),Y", mnemonic, lo); return 2;
                case 'r':
                    // The signed offset counts from the byte after the two-byte branch: at $C000
                    // with offset $FE the target is $C000 + 2 - 2 = $C000.
                    jumpTo = (address + 2 + (sbyte)lo) & 0xFFFF;
                    commandLine = string.Format("{0} ${1:X4}", mnemonic, jumpTo);
                    return 2;
                case 'X': commandLine = string.Format("{0} ${1:X4},X", mnemonic, word); return 3;
                case 'Y': commandLine = string.Format("{0} ${1:X4},Y", mnemonic, word); return 3;
                case 'n':
                    // the 6502 reads the vector's high byte from the same page
                    jumpTo = memory[word] | (memory[(word & 0xFF00) | ((word + 1) & 0xFF)] << 8);
                    commandLine = string.Format("{0} (${1:X4})", mnemonic, word);
                    return 3;
                default:
                    // Absolute mode lands here; only JMP absolute and JSR report a target, so LDA
                    // $C000 keeps -1.
                    if (opcode == 0x4C || opcode == 0x20) jumpTo = word;
                    commandLine = string.Format("{0} ${1:X4}", mnemonic, word);
                    return 3;
            }
        }

        // disassembles start..end of the system's memory (read without memory breakpoints) into START, ENTRY per instruction, DONE
        internal static void disassemble(ulong hSystem, int start, int end, string file, MOS6502Disassembler disassembler)
        {
            // When the handle gives no system, no callbacks are made and no file is created.
            CoreSystem system = Handles.Get<CoreSystem>(hSystem);
            if (system == null) return;
            // With no file name the writer is null; the using block accepts that and only the
            // callbacks run.
            using (StreamWriter writer = string.IsNullOrEmpty(file) ? null : new StreamWriter(file))
            {
                disassembler.onDisassemble(0, MOS6502Disassembler.State.START, null);
                int line = 0;
                // The start is masked to 16 bits; the end is not, but the loop stops once the
                // address passes $FFFF, even partway through an instruction that starts at $FFFE.
                for (int address = start & 0xFFFF; address <= end && address <= 0xFFFF; line++)
                {
                    int length = disassembleInstruction(system.Memory, address, out string commandLine, out string description, out int jumpTo);
                    // Module1 returns cached native strings, copied here into managed strings; an
                    // address with no label gives "".
                    string label = new string(Module1.getOperationAddressName(hSystem, address));
                    string comment = new string(Module1.getAddressComment(hSystem, address));
                    disassembler.onDisassemble(line, MOS6502Disassembler.State.ENTRY,
                        new MOS6502Disassembly(hSystem, address, jumpTo, label, commandLine, description, comment));
                    if (writer != null)
                    {
                        string bytes = "";
                        // The instruction's raw bytes as "XX " groups; the address wraps as it
                        // does in the decoder.
                        for (int i = 0; i < length; i++) bytes += string.Format("{0:X2} ", system.Memory[(address + i) & 0xFFFF]);
                        // Columns are address, bytes padded to 9, label to 12 and command to 16;
                        // TrimEnd drops the padding when there is no comment.
                        writer.WriteLine(string.Format("{0:X4}  {1,-9} {2,-12} {3,-16}{4}", address, bytes, label, commandLine,
                            comment.Length == 0 ? "" : "; " + comment).TrimEnd());
                    }
                    address += length;
                }
                // DONE carries the number of ENTRY lines sent.
                disassembler.onDisassemble(line, MOS6502Disassembler.State.DONE, null);
            }
        }
    }
}

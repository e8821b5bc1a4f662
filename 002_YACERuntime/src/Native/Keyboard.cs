using System;
using YACERuntime;

namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        // ASCII to PETSCII as the C64 keyboard types it: both cases of a letter type the unshifted letter key, a RETURN for each new line
        internal static byte asciiToPetscii(char ascii)
        {
            if (ascii >= 'a' && ascii <= 'z') return (byte)(ascii - 'a' + 0x41);
            if (ascii == '\n') return 0x0D;
            return (byte)ascii;
        }

        internal static void sendAsciiText(ulong hSystem, string asciiText)
        {
            CoreComputer computer = NativeMethods.computer(hSystem);
            lock (computer.PendingKeys)
            {
                foreach (char ascii in asciiText)
                    if (ascii != '\r') computer.PendingKeys.Enqueue(asciiToPetscii(ascii));
            }
            feedKeyboardBuffer(computer);
        }

        // the keyboard buffer at $0277 holds ten keys, its count is at $00C6; the rest waits until the count drops
        internal static void feedKeyboardBuffer(CoreComputer computer)
        {
            lock (computer.PendingKeys)
            {
                while (computer.PendingKeys.Count > 0 && computer.Memory[0xC6] < 10)
                {
                    computer.Memory[0x0277 + computer.Memory[0xC6]] = computer.PendingKeys.Dequeue();
                    computer.Memory[0xC6]++;
                }
            }
        }

        internal static void saveNextFrame(ulong hSystem, string fileNameAndPath)
        {
            computer(hSystem).NextFrameFile = fileNameAndPath;
        }
    }
}

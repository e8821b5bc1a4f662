namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        // ASCII to the char ROM's screen codes: @ A-Z [ £ ] ^ _ are 0-31 (lower case as upper case), space to ? stay 32-63
        internal static uint ascciToRomChar(sbyte ascii)
        {
            int c = (byte)ascii;
            if (c >= 'a' && c <= 'z') c -= 0x20;
            if (c >= '@' && c <= '_') return (uint)(c - '@');
            return (c >= ' ' && c <= '?') ? (uint)c : 0x20;
        }
    }
}

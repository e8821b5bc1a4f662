// Stand-in for the MSVC C/C++ runtime helpers the native YACE core calls: new/delete on the HGlobal heap, the rest on their .NET equivalents.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    internal static void* @new(ulong size) => (void*)Marshal.AllocHGlobal(new IntPtr((long)size));

    internal static void delete(void* pointer)
    {
        if (pointer != null) Marshal.FreeHGlobal((IntPtr)pointer);
    }

    internal static void delete(long pointer) => delete((void*)pointer);

    internal static void* memmove(void* dest, void* src, ulong count)
    {
        Buffer.MemoryCopy(src, dest, count, count);
        return dest;
    }

    internal static int strcat_s(sbyte* dest, ulong size, sbyte* src)
    {
        ulong end = 0, len = 0;
        while (end < size && dest[end] != 0) end++;
        while (src[len] != 0) len++;
        if (end + len >= size) { if (size > 0) dest[0] = 0; return 34; }
        Buffer.MemoryCopy(src, dest + end, len + 1, len + 1);
        return 0;
    }

    // Copies the format text; the native va_list arguments are not read.
    internal static int vswprintf_s(char* dest, ulong size, char* format, sbyte* args)
    {
        string text = new string(format);
        if ((ulong)text.Length >= size) { if (size > 0) dest[0] = '\0'; return -1; }
        fixed (char* p = text) Buffer.MemoryCopy(p, dest, size * 2, (ulong)text.Length * 2);
        dest[text.Length] = '\0';
        return text.Length;
    }

    internal static float sinf(float x) => (float)Math.Sin(x);

    /// <summary>
    /// Unlike the C runtime's _hypot, which avoids overflow in its intermediate step, this squares
    /// directly, so inputs above about 1.3e154 give infinity where the real call stays finite.
    /// </summary>
    internal static double _hypot(double x, double y) => Math.Sqrt(x * x + y * y);

    internal static void __ExceptionPtrCopy(void* dest, void* src) => Buffer.MemoryCopy(src, dest, 16, 16);

    internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* pointer) => dtor(pointer);

    internal static void _com_issue_error(int hr) => throw new COMException("COM error", hr);
}

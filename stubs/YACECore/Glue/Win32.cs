// Stand-in for the Win32, COM and GDI+ functions the native YACE core imports: [DllImport] of the real system libraries.
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    [DllImport("kernel32.dll")] internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
    [DllImport("kernel32.dll")] internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
    [DllImport("user32.dll")] internal static extern int LoadStringW(void* hInstance, uint uID, char* lpBuffer, int cchBufferMax);
    [DllImport("user32.dll")] internal static extern long GetWindowLongPtrW(HWND__* hWnd, int nIndex);
    [DllImport("user32.dll")] internal static extern long DefWindowProcW(HWND__* hWnd, uint msg, ulong wParam, long lParam);
    [DllImport("oleaut32.dll")] internal static extern void VariantInit(tagVARIANT* pvarg);
    [DllImport("oleaut32.dll")] internal static extern int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc);
    [DllImport("gdiplus.dll")] internal static extern void* GdipAlloc(ulong size);
    [DllImport("gdiplus.dll")] internal static extern void GdipFree(void* ptr);
}

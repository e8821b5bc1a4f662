// Stand-in for the native YACE core's own C++ classes and the Win32/COM/GDI+ types it uses: empty structs, used only as pointer targets by the decompiled glue.
internal struct LayerTransformGroup { }
internal struct VideoEncoderBuffer { }
internal struct KeyboardManager { internal struct KeyMapItem { } }
internal struct ScreenTextureBuffer { }
internal struct LayerTextureBuffer { }
internal struct ScreenTextureManager { }
internal struct LayerTextureManager { }
internal enum ViewModes { }
internal struct _variant_t { }
internal struct tagVARIANT { }
internal struct RenderWindow { }
internal struct DirectXWindow { }
internal struct AutoLockCS { }
internal struct type_info { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct IStream { }
internal struct IAudioCapture { }
internal struct HWND__ { }
namespace Gdiplus
{
    internal struct Bitmap { }
    internal struct GpPath { }
    internal struct GraphicsPath { }
}
namespace YACERuntime
{
    internal struct AutoString { }
    internal struct AutoWideString { }
}

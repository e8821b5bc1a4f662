// Stand-in for the obfuscated internals of the native YACE core called by the decompiled glue: plain functions doing the least (return the argument, null or 0).
using System;

internal unsafe partial class Module1
{
    internal static std._Nil akl, dkg;
    internal static void* s_hMod;
    internal static float s_vicPixelSize = 1f, s_vicPixelSize13, s_vicPixelSize23;

    internal static void ThrowBadAlloc() => throw new InsufficientMemoryException();

    internal static std.eo* AssignString(std.eo* s, std.eo* right, ulong pos, ulong count) => s;
    internal static std.cm* AssignString(std.cm* s, std.cm* right, ulong pos, ulong count) => s;
    internal static void TidyString(std.cm* s, bool built, ulong newSize) { }
    internal static void ezj(std.cm* s, std.cm* right) { }
    internal static void TidyString(std.eo* s, bool built, ulong newSize) { }
    internal static bool StringLess(std.cm* left, std.cm* right) => false;
    internal static bool StringLess(std.eo* left, std.eo* right) => false;

    internal static void* FindNode(std.cn* s, std.cm* key) => null;
    internal static void* FindNode(std.es* s, int* key) => null;
    internal static void* FindNode(std.fb* s, ViewModes* key) => null;
    internal static void* FindNode(std.fc* s, ViewModes* key) => null;
    internal static void* FindNode(std.ld* s, std.eo* key) => null;
    internal static void* LowerBoundNode(std.er* s, int* key) => null;
    internal static void* FindNode(std.er* s, int* key) => null;
    internal static void fhk(std.er* s, std.fj* result, int* key) { }
    internal static std.eq* fob(std.er* s, std.eq* result, bool leftish, int* value, std._Nil nil) => result;
    internal static std.eq* hgm(std.er* s, std.eq* result, bool leftish, int* value, std._Nil nil) => result;

    internal static std.ft* BuyNode(std.gs* s, long a, long b) => (std.ft*)@new(16);
    internal static std.fw* BuyNode(std.ln* s, long a, long b) => (std.fw*)@new(16);
    internal static std.os* BuyNode(std.ot* s, long a, long b) => (std.os*)@new(16);
    internal static std.pt* BuyNode(std.pr* s, long a, long b) => (std.pt*)@new(16);
    internal static std.rl* BuyNode(std.rm* s, long a, long b) => (std.rl*)@new(16);
    internal static std.rr* BuyNode(std.rs* s, long a, long b) => (std.rr*)@new(16);
    internal static std.fk* BuyNode(std.ia* s, int* value) => (std.fk*)@new(32);

    internal static LayerTransformGroup* gre(LayerTransformGroup* first, LayerTransformGroup* last, LayerTransformGroup* dest, std.mm* al, long a, std._Nonscalar_ptr_iterator_tag tag)
    {
        long n = (byte*)last - (byte*)first;
        Buffer.MemoryCopy(first, dest, n, n);
        return (LayerTransformGroup*)((byte*)dest + n);
    }

    internal static void DeletePair(std.co* p, uint flags) { }
    internal static void ConstructKeyMapItem(KeyboardManager.KeyMapItem* dest, KeyboardManager.KeyMapItem* src) { }
    internal static void ConstructPair(std.lf* dest, std.lc* src) { }
    internal static void AssignShared(std.gj* s, std.gj* right) { }
    internal static void AssignShared(std.gk* s, std.gk* right) { }
    internal static void IncrementIterator(std.cw* s) { }
    internal static void DecrementIterator(std.cw* s) { }
    internal static void IncrementIterator(std.fy* s) { }
    internal static void gks(std.lt* s) { }
    internal static void gnp(std.lt* s) { }
    internal static void Tidy(std.eu* s) { }
    internal static void Tidy(std.ex* s) { }
    internal static void Tidy(std.od* s) { }
    internal static void Tidy(std.pm* s) { }
    internal static void Tidy(std.re* s) { }
    internal static void Tidy(std.rf* s) { }
    internal static void Tidy(std.mi* s) { }
    internal static void DestroyException(std.exception* s) { }
    internal static void DestroyScreenTextureBuffer(ScreenTextureBuffer* s) { }
    internal static void DestroyLayerTextureBuffer(LayerTextureBuffer* s) { }

    internal static void ezo(KeyboardManager* s) { }
    internal static void ezw(KeyboardManager* s, int cbmKey, bool pressed) { }
    internal static void RunWindowThread(DirectXWindow* s) { }
    internal static long HandleWindowMessage(long window, HWND__* hWnd, uint msg, ulong wParam, long lParam) => DefWindowProcW(hWnd, msg, wParam, lParam);
    internal static Gdiplus.Bitmap* ConstructBitmap(Gdiplus.Bitmap* s, IStream* stream, int useEmbeddedColorManagement) => s;
    internal static bool hox(int index, int* width, int* height, int* refreshNumerator, int* refreshDenumerator, bool* stereo, bool* useable) => false;
    internal static int hoy(int width, int height, int fpsNumerator, int fpsDenumerator, bool stereo) => -1;
    internal static bool hoz() => false;
}

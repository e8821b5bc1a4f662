/*
 * Wraps native render window, DirectInput, sound output and MIDI objects as disposable .NET
 * classes. Each constructor gets an opaque handle from NativeMethods and keeps it in a nint field.
 * Every instance method passes that handle back, widened to ulong, to the matching native call,
 * and bools cross the boundary as 0 or 1 ints. Dispose(true) releases the handle through the
 * matching delete call and then zeroes the field, so a second Dispose does nothing and later calls
 * pass a zero handle. The sound and MIDI wrappers are created from a Computer's system handle, and
 * the render window is created with the computer, drive and 3D view handles it works with.
 */
using System.Runtime.InteropServices;
using System;
namespace YACERuntime
{
 public class RenderWindow3D : IDisposable
 {
  /// <summary>
  /// Native window handle, zero once disposed; Dispose(bool) tests it for zero so the native window
  /// is deleted at most once.
  /// </summary>
  nint m_windowHandle;
  /// <summary>
  /// SetViewMode casts these values to int, so the explicit numbers are what the native side
  /// receives.
  /// </summary>
  public enum DisplayMode
  {
   VicPalette = 0,
   Flat2DEmu = 1,
   Flat2DScreen = 2,
   ScreenWith3D = 3,
   Edit3D = 4
  }
  public RenderWindow3D([MarshalAs(UnmanagedType.U1)] bool stereo, int displayMode, [MarshalAs(UnmanagedType.U1)] bool exclusiveFullscreen, nint hComputer, nint hDrive8, nint hDrive9, nint hConfig3DViews)
  {
   // The computer, drive and view handles are passed as raw values widened to ulong, and the
   // returned handle is stored without a check.
   m_windowHandle = (nint)YACERuntime.NativeMethods.createRenderWindow((stereo ? 1 : 0), displayMode, (exclusiveFullscreen ? 1 : 0), (ulong)hComputer, (ulong)hDrive8, (ulong)hDrive9, (ulong)hConfig3DViews);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public static bool HasStereoscopicDisplay()
  {
   return YACERuntime.NativeMethods.hasStereoscopicDisplay() != 0;
  }
  /// <summary>
  /// The frame rate is a fraction: 50 Hz is 50/1, and a rate such as 59.94 Hz can be given as
  /// 60000/1001.
  /// </summary>
  public static int FindDisplayMode(int width, int height, int fpsNumerator, int fpsDenumerator, [MarshalAs(UnmanagedType.U1)] bool stereo)
  {
   return YACERuntime.NativeMethods.findDisplayMode(width, height, fpsNumerator, fpsDenumerator, (stereo ? 1 : 0));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public static unsafe bool GetDisplayMode(int index, out int width, out int height, out int fpsNumerator, out int fpsDenumerator, [MarshalAs(UnmanagedType.U1)] out bool stereo, [MarshalAs(UnmanagedType.U1)] out bool useable)
  {
   // Native code writes through pointers, and out parameters can't be addressed without pinning,
   // so it writes into these stack locals instead; they start at zero, so the outputs read zero or
   // false if the native side leaves them untouched.
   int w = 0, h = 0, numerator = 0, denumerator = 0, isStereo = 0, isUseable = 0;
   // The result is kept aside so every out parameter is still assigned when the native call
   // reports failure.
   bool result = YACERuntime.NativeMethods.getDisplayMode(index, &w, &h, &numerator, &denumerator, &isStereo, &isUseable) != 0;
   width = w;
   height = h;
   fpsNumerator = numerator;
   fpsDenumerator = denumerator;
   stereo = isStereo != 0;
   useable = isUseable != 0;
   return result;
  }
  public void WaitWindowReady()
  {
  }
  public void SetJoystick1(int port)
  {
   // Joystick number 1 here and 2 in SetJoystick2; both share one native call with the port as the
   // third argument.
   YACERuntime.NativeMethods.renderWindowSetJoystick((ulong)m_windowHandle, 1, port);
  }
  public void SetJoystick2(int port)
  {
   YACERuntime.NativeMethods.renderWindowSetJoystick((ulong)m_windowHandle, 2, port);
  }
  public void SetMouse([MarshalAs(UnmanagedType.U1)] bool enable)
  {
   YACERuntime.NativeMethods.renderWindowSetMouse((ulong)m_windowHandle, (enable ? 1 : 0));
  }
  public void Notify(nint source, int key, nint data)
  {
   // The source is widened to ulong and the data to a signed long.
   YACERuntime.NativeMethods.renderWindowNotify((ulong)m_windowHandle, (ulong)source, key, (long)data);
  }
  public nint GetAudioCaptureHandle()
  {
   return (nint)YACERuntime.NativeMethods.renderWindowGetAudioCapture((ulong)m_windowHandle);
  }
  public void StartEncoding(string path, string name, TimeSpan maxLength, int width, int height, int bitRateMBit, double quality)
  {
   // Builds the output file as the folder plus the name with ".mp4": path "rec" and name "demo"
   // give "rec\demo.mp4" on Windows; the length is sent as fractional seconds, so 90 s 500 ms
   // gives 90.5.
   YACERuntime.NativeMethods.startEncoding((ulong)m_windowHandle, System.IO.Path.Combine(path, name + ".mp4"), maxLength.TotalSeconds, width, height);
  }
  public void StopEncoding()
  {
   YACERuntime.NativeMethods.stopEncoding((ulong)m_windowHandle);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public bool IsEncoding()
  {
   return YACERuntime.NativeMethods.isEncoding((ulong)m_windowHandle) != 0;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public bool IsStereoscopicDisplay()
  {
   return YACERuntime.NativeMethods.renderWindowIsStereo((ulong)m_windowHandle) != 0;
  }
  public unsafe void GetWindowPos(ref int x, ref int y, ref int width, ref int height)
  {
   // Pins the four ref variables so the native call writes the position and size straight into the
   // caller's variables.
   fixed (int* pX = &x, pY = &y, pWidth = &width, pHeight = &height)
    YACERuntime.NativeMethods.renderWindowGetPos((ulong)m_windowHandle, pX, pY, pWidth, pHeight);
  }
  public void MoveWindow(int x, int y, int width, int height)
  {
   YACERuntime.NativeMethods.renderWindowMove((ulong)m_windowHandle, x, y, width, height);
  }
  public void SetViewMode(YACERuntime.RenderWindow3D.DisplayMode mode)
  {
   YACERuntime.NativeMethods.renderWindowSetViewMode((ulong)m_windowHandle, (int)mode);
  }
  public void Focus()
  {
   YACERuntime.NativeMethods.renderWindowFocus((ulong)m_windowHandle);
  }
  public void LoadPreset(string fileNameAndPath)
  {
   YACERuntime.NativeMethods.renderWindowLoadPreset((ulong)m_windowHandle, fileNameAndPath);
  }
  public void SavePreset(string fileNameAndPath)
  {
   YACERuntime.NativeMethods.renderWindowSavePreset((ulong)m_windowHandle, fileNameAndPath);
  }
  public void OnDebugBreak(int rasterline, int rasterCycle)
  {
   YACERuntime.NativeMethods.renderWindowDebugBreak((ulong)m_windowHandle, rasterline, rasterCycle);
  }
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing && m_windowHandle != 0)
   {
    // Runs only with disposing true and a live handle; zeroing the field afterwards makes repeated
    // Dispose calls no-ops.
    YACERuntime.NativeMethods.deleteRenderWindow((ulong)m_windowHandle);
    m_windowHandle = 0;
   }
  }
  public void Dispose()
  {
   Dispose(true);
   // Suppresses finalization, because Dispose(true) has already released the native handle.
   GC.SuppressFinalize(this);
  }
 }

 public class DirectInput : IDisposable
 {
  nint m_inputHandle;
  public DirectInput()
  {
   // Each instance owns one native DirectInput object, released by Dispose.
   m_inputHandle = (nint)YACERuntime.NativeMethods.createDirectInput();
  }
  public static System.Collections.Generic.Dictionary<Guid, string> QueryDevices()
  {
   // Static, because listing devices needs no handle; the result maps each device Guid to a
   // string.
   return YACERuntime.NativeMethods.queryDirectInputDevices();
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public bool Open(Guid device, string name)
  {
   // True when the native open returns nonzero.
   return YACERuntime.NativeMethods.openDirectInput((ulong)m_inputHandle, device) != 0;
  }
  public int GetJoystickPort()
  {
   return YACERuntime.NativeMethods.getDirectInputPort((ulong)m_inputHandle);
  }
  public void SetJoystickPort(int port)
  {
   YACERuntime.NativeMethods.setDirectInputPort((ulong)m_inputHandle, port);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public bool ReadState()
  {
   return YACERuntime.NativeMethods.readDirectInput((ulong)m_inputHandle) != 0;
  }
  public int GetReleaseState()
  {
   return YACERuntime.NativeMethods.getDirectInputReleaseState((ulong)m_inputHandle);
  }
  public int GetSetState()
  {
   return YACERuntime.NativeMethods.getDirectInputSetState((ulong)m_inputHandle);
  }
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing && m_inputHandle != 0)
   {
    YACERuntime.NativeMethods.deleteDirectInput((ulong)m_inputHandle);
    m_inputHandle = 0;
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
 }

 public class AudioPlayerWrapper : IDisposable
 {
  nint m_playerHandle;
  public AudioPlayerWrapper(YACERuntime.Computer computer, int sampleRate)
  {
   // The output is tied at creation to the computer's system handle and to the given sample rate.
   m_playerHandle = (nint)YACERuntime.NativeMethods.createSoundOutput((ulong)computer.getSystemHandle(), sampleRate);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public bool open()
  {
   return YACERuntime.NativeMethods.openSoundOutput((ulong)m_playerHandle) != 0;
  }
  public void close()
  {
   YACERuntime.NativeMethods.closeSoundOutput((ulong)m_playerHandle);
  }
  public void setAudioCapture(nint hCapture)
  {
   YACERuntime.NativeMethods.setSoundOutputCapture((ulong)m_playerHandle, (ulong)hCapture);
  }
  public void demoSound()
  {
   YACERuntime.NativeMethods.playSoundOutputDemo((ulong)m_playerHandle);
  }
  public void demoValue(int value)
  {
   YACERuntime.NativeMethods.setSoundOutputDemoValue((ulong)m_playerHandle, value);
  }
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing && m_playerHandle != 0)
   {
    // The output is closed before the native object is deleted, so callers need not call close()
    // first.
    close();
    YACERuntime.NativeMethods.deleteSoundOutput((ulong)m_playerHandle);
    m_playerHandle = 0;
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
 }

 public class MIDIReceiverWrapper : IDisposable
 {
  nint m_midiHandle;
  public MIDIReceiverWrapper(YACERuntime.Computer computer)
  {
   // Bound at creation to the computer's system handle, like AudioPlayerWrapper.
   m_midiHandle = (nint)YACERuntime.NativeMethods.createMidi((ulong)computer.getSystemHandle());
  }
  public string[] getMiniInDevices()
  {
   // Both device lists are native queries that take no handle.
   return YACERuntime.NativeMethods.getMidiInDevices();
  }
  public string[] getMiniOutDevices()
  {
   return YACERuntime.NativeMethods.getMidiOutDevices();
  }
  public uint startReceive(uint port)
  {
   return YACERuntime.NativeMethods.midiStartReceive((ulong)m_midiHandle, port);
  }
  public void stopReceive()
  {
   YACERuntime.NativeMethods.midiStopReceive((ulong)m_midiHandle);
  }
  public uint startSend(uint port)
  {
   return YACERuntime.NativeMethods.midiStartSend((ulong)m_midiHandle, port);
  }
  public void stopSend()
  {
   YACERuntime.NativeMethods.midiStopSend((ulong)m_midiHandle);
  }
  public void setMidi6850(nint h6850)
  {
   YACERuntime.NativeMethods.midiSet6850((ulong)m_midiHandle, (ulong)h6850);
  }
  public void setMidiConfiguration(int channelConfig, int play1, int play2, int play3, int control1, int control2, int control3, int transpose1, int transpose2, int transpose3)
  {
   // Packs the ten settings into one array in a fixed order: channel config, the three play
   // values, the three control values, then the three transpose values; the native side reads them
   // by position.
   YACERuntime.NativeMethods.midiSetConfiguration((ulong)m_midiHandle, new int[] { channelConfig, play1, play2, play3, control1, control2, control3, transpose1, transpose2, transpose3 });
  }
  public int waitMidiEventState()
  {
   return YACERuntime.NativeMethods.midiWaitEventState((ulong)m_midiHandle);
  }
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing && m_midiHandle != 0)
   {
    YACERuntime.NativeMethods.deleteMidi((ulong)m_midiHandle);
    m_midiHandle = 0;
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
 }

}

/*
 * Wraps a native emulator core in managed classes: the Computer, DiscDrive, Disc, RemoteServer and
 * FileLibraryWrapper classes each hold one or more native handles, and most methods forward their
 * arguments with such a handle to a NativeMethods call. A Clock handle is needed first to create a
 * Computer, and a Computer handle to create a DiscDrive, mount a Disc or build a file library, so
 * objects are created clock first, then computer, then the objects that depend on it. Optional
 * expansion devices are attached to the computer in numbered port slots and detached before they
 * are freed. Dispose releases the native objects, and the static YACE class owns one process-wide
 * native buffer freed at shutdown.
 */
using System.Runtime.InteropServices;
using System;
namespace YACERuntime
{
 /// <summary>
 /// Exposes sound chip control of a computer: register access, per-oscillator waveform, frequency,
 /// envelope, ring and sync, the shared filter, and a copy of the oscillator output; the lookup
 /// helpers near the end need no handle.
 /// </summary>
 public class AudioSID
 {
  /// <summary>
  /// Copied once from the computer in the constructor; this class does not own or free it, and a
  /// later change to the Computer's handle is not seen here.
  /// </summary>
  nint m_computerHandle;
  /// <summary>
  /// The computer must already have its native system created, since its handle is read here and
  /// reused by every instance call.
  /// </summary>
  public AudioSID(YACERuntime.Computer computer)
  {
   m_computerHandle = computer.getSystemHandle();
  }
  public unsafe void audioSetFilterType(YACERuntime.enumSidFilterType filterTypeMask)
  {
   YACERuntime.NativeMethods.audioSetFilterType((void*)m_computerHandle, filterTypeMask);
  }
  public unsafe int RegisterRead(int registerIndex)
  {
   return YACERuntime.NativeMethods.audioRegisterRead((void*)m_computerHandle, registerIndex);
  }
  public unsafe void RegisterWrite(int registerIndex, int registerValue)
  {
   YACERuntime.NativeMethods.audioRegisterWrite((void*)m_computerHandle, registerIndex, registerValue);
  }
  public unsafe void audioSetVolume(int volume)
  {
   YACERuntime.NativeMethods.audioSetVolume((void*)m_computerHandle, volume);
  }
  public unsafe int audioGetVolume()
  {
   return YACERuntime.NativeMethods.audioGetVolume((void*)m_computerHandle);
  }
  public unsafe void audioStart(int oscIndex)
  {
   YACERuntime.NativeMethods.audioStart((void*)m_computerHandle, oscIndex);
  }
  public unsafe void audioStop(int oscIndex)
  {
   YACERuntime.NativeMethods.audioStop((void*)m_computerHandle, oscIndex);
  }
  public unsafe void audioSetWaveForm(int oscIndex, int waveForm)
  {
   YACERuntime.NativeMethods.audioSetWaveForm((void*)m_computerHandle, oscIndex, waveForm);
  }
  public unsafe void audioSetPulseWidth(int oscIndex, float widthPercent)
  {
   YACERuntime.NativeMethods.audioSetPulseWidth((void*)m_computerHandle, oscIndex, widthPercent);
  }
  public unsafe void audioSetFrequenceIndex(int oscIndex, int frequencyIndex)
  {
   YACERuntime.NativeMethods.audioSetFrequenceIndex((void*)m_computerHandle, oscIndex, frequencyIndex);
  }
  public unsafe int audioGetFrequenceIndex(int oscIndex)
  {
   return YACERuntime.NativeMethods.audioGetFrequenceIndex((void*)m_computerHandle, oscIndex);
  }
  public unsafe void audioSetADSR(int oscIndex, int attackTimeIndex, int decayTimeIndex, int sustainLevel, int releaseTimeIndex)
  {
   YACERuntime.NativeMethods.audioSetADSR((void*)m_computerHandle, oscIndex, attackTimeIndex, decayTimeIndex, sustainLevel, releaseTimeIndex);
  }
  public unsafe void audioSetCutoffFrequenceIndex(int frequenceIndex)
  {
   YACERuntime.NativeMethods.audioSetCutoffFrequenceIndex((void*)m_computerHandle, frequenceIndex);
  }
  public unsafe int audioGetCutoffFrequenceIndex()
  {
   return YACERuntime.NativeMethods.audioGetCutoffFrequenceIndex((void*)m_computerHandle);
  }
  public unsafe void audioSetResonance(int resonance)
  {
   YACERuntime.NativeMethods.audioSetResonance((void*)m_computerHandle, resonance);
  }
  public unsafe YACERuntime.enumSidFilterType audioGetFilterType()
  {
   return YACERuntime.NativeMethods.audioGetFilterType((void*)m_computerHandle);
  }
  public unsafe void audioSetFilterState(YACERuntime.enumSidFilterOsc filterEnableMask)
  {
   YACERuntime.NativeMethods.audioSetFilterState((void*)m_computerHandle, filterEnableMask);
  }
  public unsafe YACERuntime.enumSidFilterOsc audioGetFilterState()
  {
   return YACERuntime.NativeMethods.audioGetFilterState((void*)m_computerHandle);
  }
  public unsafe void audioSetRing(int oscIndex, int ringEnable)
  {
   YACERuntime.NativeMethods.audioSetRing((void*)m_computerHandle, oscIndex, ringEnable);
  }
  public unsafe void audioSetSync(int oscIndex, int syncEnable)
  {
   YACERuntime.NativeMethods.audioSetSync((void*)m_computerHandle, oscIndex, syncEnable);
  }
  public int audioGetAttackTime(int v)
  {
   return YACERuntime.NativeMethods.audioGetAttackTime(v);
  }
  public int audioGetDecayTime(int v)
  {
   return YACERuntime.NativeMethods.audioGetDecayTime(v);
  }
  public int audioGetReleaseTime(int v)
  {
   return YACERuntime.NativeMethods.audioGetReleaseTime(v);
  }
  public int audioDataToFrequence(int data)
  {
   return YACERuntime.NativeMethods.audioDataToFrequence(data);
  }
  public int audioDataToCutoffFrequence(int data)
  {
   return YACERuntime.NativeMethods.audioDataToCutoffFrequence(data);
  }
  public float audioDataToPulseWidth(int data)
  {
   return YACERuntime.NativeMethods.audioDataToPulseWidth(data);
  }
  /// <summary>
  /// Returns a fresh managed array on each call, sized by NativeMethods.OscilatorSamples and filled
  /// by the native side.
  /// </summary>
  public unsafe short[] getOscilatorBuffer()
  {
   short[] buffer = new short[YACERuntime.NativeMethods.OscilatorSamples];
   // Pins the array so the garbage collector cannot move it while native code writes up to
   // buffer.Length samples into it.
   fixed (short* pBuffer = buffer)
    YACERuntime.NativeMethods.audioGetOscilatorBuffer((void*)m_computerHandle, pBuffer, buffer.Length);
   return buffer;
  }
 }

 /// <summary>
 /// Owns the native computer plus the optional REU1750 and MIDI6850 devices it creates; the REU
 /// always sits in port slot 2 and the 6850 in slot 1, in both the create and the remove paths.
 /// </summary>
 public class Computer : YACERuntime.EmulationSystem, IDisposable
 {
  public Computer(YACERuntime.Clock clock, string kernal, string basic, string chargen) : base(clock)
  {
   // The clock's handle ties the new computer to that clock; the three strings are passed as given
   // to createComputer, and the returned value is widened through long into the IntPtr kept by the
   // base class.
   setSystemHandle(new IntPtr((long)YACERuntime.NativeMethods.createComputer((ulong)clock.getSystemHandle(), kernal, basic, chargen)));
  }
  public void setRenderer(YACERuntime.ICallback renderer)
  {
   YACERuntime.NativeMethods.setRenderer((ulong)m_systemHandle, renderer);
  }
  public void sendAsciiText(string asciiText)
  {
   YACERuntime.NativeMethods.sendAsciiText((ulong)m_systemHandle, asciiText);
  }
  public void saveNextFrame(string fileNameAndPath)
  {
   YACERuntime.NativeMethods.saveNextFrame((ulong)m_systemHandle, fileNameAndPath);
  }
  /// <summary>
  /// Targets the MIDI device made by setMIDI6850 rather than the computer itself, so it passes
  /// whatever m_6850Handle holds at the time.
  /// </summary>
  public void injectMidiData(byte data)
  {
   YACERuntime.NativeMethods.injectMidiData((ulong)m_6850Handle, data);
  }
  /// <summary>
  /// Zero means no REU is attached; set and cleared only by setREU and Dispose.
  /// </summary>
  nint m_reuHandle;
  /// <summary>
  /// Zero means no 6850 device is attached; set and cleared only by setMIDI6850 and Dispose.
  /// </summary>
  nint m_6850Handle;
  /// <summary>
  /// Does nothing when disposing is false; when true it frees both devices, then the computer, and
  /// zeros the handles so the device checks skip already freed objects.
  /// </summary>
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing)
   {
    if (m_reuHandle != 0)
    {
     // Each device is taken out of its port slot before it is deleted, so the computer no longer
     // refers to it when it goes away.
     YACERuntime.NativeMethods.removePortDevice((ulong)m_systemHandle, 2);
     YACERuntime.NativeMethods.deleteREU1750((ulong)m_reuHandle);
     m_reuHandle = 0;
    }
    if (m_6850Handle != 0)
    {
     YACERuntime.NativeMethods.removePortDevice((ulong)m_systemHandle, 1);
     YACERuntime.NativeMethods.deleteMIDI6850((ulong)m_6850Handle);
     m_6850Handle = 0;
    }
    // The computer is deleted last, after both devices that were attached to it.
    YACERuntime.NativeMethods.deleteComputer((ulong)m_systemHandle);
    m_systemHandle = IntPtr.Zero;
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
  public void startComputer()
  {
   YACERuntime.NativeMethods.startComputer((ulong)m_systemHandle);
  }
  public void stopComputer()
  {
   YACERuntime.NativeMethods.stopComputer((ulong)m_systemHandle);
  }
  public void setRenderMode([MarshalAs(UnmanagedType.U1)] bool stereo)
  {
   YACERuntime.NativeMethods.setRenderMode((ulong)m_systemHandle, stereo);
  }
  /// <summary>
  /// The bool is sent as 1 for key down and 0 for key up, together with the key code unchanged.
  /// </summary>
  public void setKeyboard([MarshalAs(UnmanagedType.U1)] bool down, uint code)
  {
   YACERuntime.NativeMethods.setKeyboardMask((ulong)m_systemHandle, (down ? 1 : 0), code);
  }
  /// <summary>
  /// Always drops the current REU first, then creates one only for a positive size: setREU(512)
  /// twice deletes the first unit and builds a new one, while setREU(0) or a negative size just
  /// leaves no REU attached.
  /// </summary>
  public unsafe void setREU(int sizeKB)
  {
   if (m_reuHandle != 0)
   {
    YACERuntime.NativeMethods.removePortDevice((ulong)m_systemHandle, 2);
    YACERuntime.NativeMethods.deleteREU1750((ulong)m_reuHandle);
    m_reuHandle = 0;
   }
   if (sizeKB > 0)
   {
    m_reuHandle = new IntPtr(YACERuntime.NativeMethods.createREU1750((ulong)m_systemHandle, sizeKB));
    YACERuntime.NativeMethods.insertPortDevice((ulong)m_systemHandle, 2, (ulong)m_reuHandle);
   }
  }
  /// <summary>
  /// Four cases by active and the current handle: inactive with no device returns 0 and does
  /// nothing; inactive with a device removes and deletes it and returns 0; active with no device
  /// creates and inserts one; active with a device only rewrites its register settings. The last
  /// two return the device handle.
  /// </summary>
  public unsafe nint setMIDI6850([MarshalAs(UnmanagedType.U1)] bool active, int controlRegister, int statusRegister, int receiveRegister, int transmitRegister, int frequ, int irq)
  {
   if ((m_6850Handle != 0) && (!active))
   {
    YACERuntime.NativeMethods.removePortDevice((ulong)m_systemHandle, 1);
    YACERuntime.NativeMethods.deleteMIDI6850((ulong)m_6850Handle);
    m_6850Handle = 0;
    return 0;
   }
   else if ((m_6850Handle != 0) || (active))
   {
    if (m_6850Handle == 0)
    {
     // The fixed value 56832 is passed as the second argument on every creation; later register
     // updates do not resend it.
     m_6850Handle = new IntPtr(YACERuntime.NativeMethods.createMIDI6850((ulong)m_systemHandle, 56832, controlRegister, statusRegister, receiveRegister, transmitRegister, frequ, irq));
     YACERuntime.NativeMethods.insertPortDevice((ulong)m_systemHandle, 1, (ulong)m_6850Handle);
    }
    else
    {
     // Reuses the existing device, so a change of settings does not detach it from port slot 1.
     YACERuntime.NativeMethods.setMIDI6850Register((ulong)m_6850Handle, controlRegister, statusRegister, receiveRegister, transmitRegister, frequ, irq);
    }
   }
   return m_6850Handle;
  }
  public nint getMIDI6850()
  {
   return m_6850Handle;
  }
  public void setPotX(int potX)
  {
   YACERuntime.NativeMethods.setPotX((ulong)m_systemHandle, potX);
  }
  public void setPotY(int potY)
  {
   YACERuntime.NativeMethods.setPotY((ulong)m_systemHandle, potY);
  }
  public void setJoystick(int joystickId, YACERuntime.Joystick joystick)
  {
   YACERuntime.NativeMethods.setJoystick((ulong)m_systemHandle, joystickId, (int)joystick);
  }
  public void releaseJoystick(int joystickId, YACERuntime.Joystick joystick)
  {
   YACERuntime.NativeMethods.releaseJoystick((ulong)m_systemHandle, joystickId, (int)joystick);
  }
  public unsafe void setFileLibrary(YACERuntime.FileLibraryWrapper fileLibrary)
  {
   YACERuntime.IFileLibrary* library = fileLibrary.getFileLibrary();
   YACERuntime.NativeMethods.setFileLibrary((ulong)m_systemHandle, library);
  }
  public unsafe nint getCharBitmap(int charIndex)
  {
   return (nint)YACERuntime.NativeMethods.getCharBitmap((ulong)m_systemHandle, charIndex);
  }
  public void enableScreenTrace([MarshalAs(UnmanagedType.U1)] bool enable)
  {
   YACERuntime.NativeMethods.logScreenEnable((ulong)m_systemHandle, (enable ? 1 : 0));
  }
  public void enableScreenLineBreak(int rasterline, [MarshalAs(UnmanagedType.U1)] bool enable)
  {
   int state;
   if (enable)
   {
    state = 1;
   }
   else
   {
    state = 0;
   }
   YACERuntime.NativeMethods.logScreenEnableLineBreak((ulong)m_systemHandle, rasterline, state);
  }
  public void disableScreenLineBreaks()
  {
   YACERuntime.NativeMethods.logScreenDisableLineBreaks((ulong)m_systemHandle);
  }
  /// <summary>
  /// Builds a 312 by 130 grid indexed [rasterline, cycle] with one native query per cell, 40560
  /// calls in all, so each call is a full snapshot rather than a cheap read.
  /// </summary>
  public YACERuntime.ScreenBufferState[,] getScreenBufferStates()
  {
   YACERuntime.ScreenBufferState[,] states = new YACERuntime.ScreenBufferState[312, 130];
   for (int rasterline = 0; rasterline < 312; rasterline++)
    for (int cycle = 0; cycle < 130; cycle++)
     states[rasterline, cycle] = YACERuntime.NativeMethods.logScreenGetState((ulong)m_systemHandle, rasterline, cycle);
   return states;
  }
  public void setOverlayPosition(int key, int x, int y)
  {
   YACERuntime.NativeMethods.setOverlayPosition((ulong)m_systemHandle, key, x, y);
  }
  /// <summary>
  /// Pins the array for the native call and passes its length; an empty array gives a null pointer
  /// with a length of 0.
  /// </summary>
  public unsafe void addOverlay(int key, int x, int y, int color, uint[] romChars)
  {
   fixed (uint* pChars = romChars)
    YACERuntime.NativeMethods.addOverlay((ulong)m_systemHandle, key, x, y, color, pChars, romChars.Length);
  }
  public void remOverlay(int key)
  {
   YACERuntime.NativeMethods.remOverlay((ulong)m_systemHandle, key);
  }
  public uint ascciToRomChar(sbyte ascii)
  {
   return YACERuntime.NativeMethods.ascciToRomChar(ascii);
  }
  /// <summary>
  /// Produces one entry per UTF-16 code unit of the string, so "HI" gives a two-element array and
  /// an empty string gives an empty array.
  /// </summary>
  public uint[] stringToRomChar(string str)
  {
   int index = 0;
   uint[] romCharBuf = new uint[str.Length];
   for (; index < str.Length; index++)
   {
    // The cast keeps only the low 8 bits as a signed byte: 'A' (65) stays 65, while a char such as
    // 0xE9 becomes -23 before conversion.
    sbyte value = (sbyte)str[index];
    romCharBuf[index] = YACERuntime.NativeMethods.ascciToRomChar(value);
   }
   return romCharBuf;
  }
 }

 /// <summary>
 /// Owns one native disc drive attached to a given clock and computer.
 /// </summary>
 public class DiscDrive : YACERuntime.EmulationSystem, IDisposable
 {
  /// <summary>
  /// Kept because deleting the native drive needs the computer's handle as well as the drive's own.
  /// </summary>
  YACERuntime.Computer m_computer;
  public DiscDrive(YACERuntime.Clock clock, YACERuntime.Computer computer, int deviceNumber, string romC000, string romE000) : base(clock)
  {
   m_computer = computer;
   setSystemHandle(new IntPtr((long)YACERuntime.NativeMethods.createDiscDrive1541((ulong)clock.getSystemHandle(), (ulong)computer.getSystemHandle(), deviceNumber, romC000, romE000)));
  }
  /// <summary>
  /// Deletes the drive through the computer it was created with, so that computer's handle must
  /// still be valid at this point.
  /// </summary>
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing)
   {
    YACERuntime.NativeMethods.deleteDiscDrive1541((ulong)m_computer.getSystemHandle(), (ulong)m_systemHandle);
    m_systemHandle = IntPtr.Zero;
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
  public void startDiscDrive()
  {
   YACERuntime.NativeMethods.startDiscDrive1541((ulong)m_systemHandle);
  }
  public void stopDiscDrive()
  {
   YACERuntime.NativeMethods.stopDiscDrive1541((ulong)m_systemHandle);
  }
  public void powerOn()
  {
   YACERuntime.NativeMethods.discDrive1541PowerOn((ulong)m_systemHandle);
  }
  public void powerOff()
  {
   YACERuntime.NativeMethods.discDrive1541PowerOff((ulong)m_systemHandle);
  }
  /// <summary>
  /// The bool is sent as 1 when protection is on and 0 when it is off.
  /// </summary>
  public void setWriteProtection([MarshalAs(UnmanagedType.U1)] bool protectionOn)
  {
   int state;
   if (protectionOn != false)
   {
    state = 1;
   }
   else
   {
    state = 0;
   }
   YACERuntime.NativeMethods.setDiscWriteProtected((ulong)m_systemHandle, state);
  }
  public void insertEmptyDisc()
  {
   YACERuntime.NativeMethods.insertEmptyDisc((ulong)m_systemHandle);
  }
  /// <summary>
  /// Copies the native null-terminated name into a new managed string on each call.
  /// </summary>
  public unsafe string currentDiskFile()
  {
   return new string(YACERuntime.NativeMethods.getCurrentDiskName((ulong)m_systemHandle));
  }
  public void ejectDisk()
  {
   YACERuntime.NativeMethods.clearDiscDrive((ulong)m_systemHandle);
  }
  public int saveDiscG64(string fileNameAndPath)
  {
   return YACERuntime.NativeMethods.saveDiscG64((ulong)m_systemHandle, fileNameAndPath);
  }
 }

 /// <summary>
 /// Tracks one mounted disc image and the file names read from it; m_hDisc of 0 means nothing is
 /// mounted.
 /// </summary>
 public class Disc : YACERuntime.EmulationSystem, IDisposable
 {
  ulong m_hDisc;
  /// <summary>
  /// Filled only by a successful mount and cleared at the start of each mount; getFiles returns
  /// this same list object, not a copy.
  /// </summary>
  System.Collections.Generic.List<string> m_fileList = new System.Collections.Generic.List<string>();
  public Disc(YACERuntime.Clock clock) : base(clock)
  {
   m_hDisc = 0;
  }
  /// <summary>
  /// Only unmounts when disposing is true and a disc is mounted.
  /// </summary>
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing)
   {
    if (m_hDisc != 0)
    {
     unmount();
    }
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Works the same whether or not a disc is mounted: with no disc it does nothing, so repeated
  /// calls are harmless.
  /// </summary>
  public void unmount()
  {
   ulong hDisc = m_hDisc;
   if (hDisc != 0)
   {
    YACERuntime.NativeMethods.unmoutDisc(hDisc);
    m_hDisc = 0;
   }
  }
  public System.Collections.Generic.IList<string> getFiles()
  {
   return m_fileList;
  }
  /// <summary>
  /// Returns false when the native mount gives a zero handle; the file list is then left empty and
  /// no disc is held.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public unsafe bool mount(YACERuntime.Computer computer, YACERuntime.DiscDrive discDrive, string fileNameAndPath)
  {
   // Any earlier disc is released and its names dropped before the new mount, so a failed mount
   // never leaves the old disc's data behind.
   unmount();
   m_fileList.Clear();
   // A null drive is passed as handle 0, so mounting works without a drive object while the
   // computer is still required.
   ulong hDrive = (discDrive == null) ? 0 : (ulong)discDrive.getSystemHandle();
   m_hDisc = YACERuntime.NativeMethods.mountDisc((ulong)computer.getSystemHandle(), hDrive, fileNameAndPath);
   if (m_hDisc == 0)
   {
    return false;
   }
   // Names are read once here by index from 0 to count-1; later changes to the image are not
   // reflected until the next mount.
   int count = YACERuntime.NativeMethods.getDiscFileCount(m_hDisc);
   for (int index = 0; index < count; index++)
   {
    m_fileList.Add(new string(YACERuntime.NativeMethods.getDiscFileName(m_hDisc, index)));
   }
   return true;
  }
  public void injectFile(YACERuntime.Computer computer, int index)
  {
   YACERuntime.NativeMethods.injectFile(m_hDisc, (ulong)computer.getSystemHandle(), index);
  }
 }

 /// <summary>
 /// Holds a table of static key code values; the numbers are used as given and the fields are
 /// mutable statics, not constants.
 /// </summary>
 public class KeyCodes
 {
  public KeyCodes()
  {
  }
  public static uint Return = 0x0201;
  public static uint Delete = 0x0101;
  public static uint At = 0x4020;
  public static uint LeftShift = 0x8002;
  public static uint RightShift = 0x1040;
  public static uint CrsrDown = 0x8001;
  public static uint CrsrRight = 0x0401;
  public static uint Plus = 0x0120;
  public static uint Minus = 0x0820;
  public static uint Semicolon = 0x0440;
  public static uint Doublepoint = 0x2020;
  public static uint Slash = 0x8040;
  public static uint Ctrl = 0x0480;
  public static uint Commodore = 0x2080;
  public static uint A = 0x0402;
  public static uint B = 0x1008;
  public static uint C = 0x1004;
  public static uint D = 0x0404;
  public static uint E = 0x4002;
  public static uint F = 0x2004;
  public static uint G = 0x0408;
  public static uint H = 0x2008;
  public static uint I = 0x0210;
  public static uint J = 0x0410;
  public static uint K = 0x2010;
  public static uint L = 0x0420;
  public static uint M = 0x1010;
  public static uint N = 0x8010;
  public static uint O = 0x4010;
  public static uint P = 0x0220;
  public static uint Q = 0x4080;
  public static uint R = 0x0204;
  public static uint S = 0x2002;
  public static uint T = 0x4004;
  public static uint U = 0x4008;
  public static uint V = 0x8008;
  public static uint W = 0x0202;
  public static uint X = 0x8004;
  public static uint Y = 0x0208;
  public static uint Z = 0x1002;
  public static uint N0 = 0x0810;
  public static uint N1 = 0x0180;
  public static uint N2 = 0x0880;
  public static uint N3 = 0x0102;
  public static uint N4 = 0x0802;
  public static uint N5 = 0x0104;
  public static uint N6 = 0x0804;
  public static uint N7 = 0x0108;
  public static uint N8 = 0x0808;
  public static uint N9 = 0x0110;
  public static uint F1 = 0x1001;
  public static uint F3 = 0x2001;
  public static uint F5 = 0x4001;
  public static uint F7 = 0x0801;
  public static uint Comma = 0x8020;
  public static uint Dot = 0x1020;
  public static uint Space = 0x1080;
  public static uint Equal = 0x2040;
  public static uint Star = 0x0240;
  public static uint Stop = 0x8080;
  public static uint UpArrow = 0x4040;
 }

 /// <summary>
 /// Carries one disassembled line as read-only values, except Breakpoint, which is read from and
 /// written to the native system on every access.
 /// </summary>
 public class MOS6502Disassembly
 {
  ulong m_hSystem;
  int m_address;
  int m_jumpToAddress;
  string m_label;
  string m_commandLine;
  string m_description;
  string m_comment;
  public MOS6502Disassembly(ulong hSystem, int address, int jumpToAddress, string label, string commandLine, string description, string comment)
  {
   m_hSystem = hSystem;
   m_address = address;
   m_jumpToAddress = jumpToAddress;
   m_label = label;
   m_commandLine = commandLine;
   m_description = description;
   m_comment = comment;
  }
  public bool Breakpoint {
   [return: MarshalAs(UnmanagedType.U1)]
   get
   {
    // Any nonzero native result reads as true; the value is not cached, so it always reflects the
    // current native state for this address.
    return (YACERuntime.NativeMethods.getBreakpoint(m_hSystem, m_address) == 0) ? false : true;
   }
   [param: MarshalAs(UnmanagedType.U1)]
   set
   {
    YACERuntime.NativeMethods.setBreakpoint(m_hSystem, m_address, (value == false ? 0 : 1));
   }
  }
  public int Address {
   get
   {
    return m_address;
   }
  }
  public int JumpToAddress {
   get
   {
    return m_jumpToAddress;
   }
  }
  public string Label {
   get
   {
    return m_label;
   }
  }
  public string CommandLine {
   get
   {
    return m_commandLine;
   }
  }
  public string Description {
   get
   {
    return m_description;
   }
  }
  public string Comment {
   get
   {
    return m_comment;
   }
  }
 }

 public partial class MOS6502Disassembler : IDisposable
 {
  /// <summary>
  /// Holds the handle of the system passed in and does not own it; releaseDisassembler and Dispose
  /// only zero it and free nothing.
  /// </summary>
  ulong m_hDisassembler;
  public MOS6502Disassembler(YACERuntime.EmulationSystem system)
  {
   m_hDisassembler = (ulong)system.getSystemHandle();
  }
  public void releaseDisassembler()
  {
   m_hDisassembler = 0;
  }
  /// <summary>
  /// Passes the address range, output file name and this instance to the native disassembler.
  /// </summary>
  public void disassemble(int start, int end, string file)
  {
   YACERuntime.NativeMethods.disassemble(m_hDisassembler, start, end, file, this);
  }
  public delegate void DisassemblyEventHandler(object sender, int line, YACERuntime.MOS6502Disassembly disassembly);
  public enum State
  {
   CLEAR = 0,
   START = 1,
   ENTRY = 2,
   DONE = 3
  }
  /// <summary>
  /// Turns a state code into the matching event: ENTRY raises OnEntry with the line and its
  /// disassembly, while CLEAR, START and DONE raise their events with null EventArgs; with no
  /// subscriber the call does nothing.
  /// </summary>
  public void onDisassemble(int line, YACERuntime.MOS6502Disassembler.State state, YACERuntime.MOS6502Disassembly disassembly)
  {
   if (state == MOS6502Disassembler.State.ENTRY)
   {
    if (OnEntry != null)
     OnEntry(this, line, disassembly);
   }
   else if (state == MOS6502Disassembler.State.CLEAR)
   {
    if (OnClear != null)
     OnClear(this, null);
   }
   else if (state == MOS6502Disassembler.State.DONE)
   {
    if (OnDone != null)
     OnDone(this, null);
   }
   else if (state == MOS6502Disassembler.State.START)
   {
    if (OnStart != null)
     OnStart(this, null);
   }
  }
  /// <summary>
  /// Each event below has a matching protected raise method that copies the delegate to a local
  /// before the null check.
  /// </summary>
  public event EventHandler OnClear;
  protected void raise_OnClear(object sender, EventArgs e)
  {
   EventHandler handler = this.OnClear;
   if (handler != null)
    handler(sender, e);
  }
  public event EventHandler OnStart;
  protected void raise_OnStart(object sender, EventArgs e)
  {
   EventHandler handler = this.OnStart;
   if (handler != null)
    handler(sender, e);
  }
  public event EventHandler OnDone;
  protected void raise_OnDone(object sender, EventArgs e)
  {
   EventHandler handler = this.OnDone;
   if (handler != null)
    handler(sender, e);
  }
  public event DisassemblyEventHandler OnEntry;
  protected void raise_OnEntry(object sender, int line, YACERuntime.MOS6502Disassembly disassembly)
  {
   DisassemblyEventHandler handler = this.OnEntry;
   if (handler != null)
    handler(sender, line, disassembly);
  }
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing)
   {
    releaseDisassembler();
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
 }

 /// <summary>
 /// Manages at most one native server at a time, built from the handles of a computer, a clock and
 /// two disc drives captured at construction.
 /// </summary>
 public class RemoteServer : IDisposable
 {
  nint m_computerHandle;
  nint m_clockHandle;
  nint m_serverHandle;
  nint m_discDriveHandle1;
  nint m_discDriveHandle2;
  /// <summary>
  /// Both drives must be non-null, because their handles are read here.
  /// </summary>
  public RemoteServer(YACERuntime.Computer system, YACERuntime.Clock clock, YACERuntime.DiscDrive discDrive1, YACERuntime.DiscDrive discDrive2)
  {
   m_computerHandle = system.getSystemHandle();
   m_clockHandle = clock.getSystemHandle();
   m_serverHandle = 0;
   m_discDriveHandle1 = discDrive1.getSystemHandle();
   m_discDriveHandle2 = discDrive2.getSystemHandle();
  }
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing)
   {
    close();
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Reports success as a nonzero server handle; the two bools are sent as 1 or 0.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public bool open(int port, string address, string password, [MarshalAs(UnmanagedType.U1)] bool autopause, int tcpBuffer, [MarshalAs(UnmanagedType.U1)] bool tcpNoDelay)
  {
   // Any server already open is closed first, so calling open again replaces it rather than adding
   // a second one.
   close();
   m_serverHandle = (nint)YACERuntime.NativeMethods.openServer((ulong)m_computerHandle, (ulong)m_clockHandle, (ulong)m_discDriveHandle1, (ulong)m_discDriveHandle2, address, port, password, (autopause ? 1 : 0), tcpBuffer, (tcpNoDelay ? 1 : 0));
   return m_serverHandle != 0;
  }
  /// <summary>
  /// Zeroes the handle after closing, so repeated close and Dispose calls do nothing more.
  /// </summary>
  public void close()
  {
   if (m_serverHandle != 0)
   {
    YACERuntime.NativeMethods.closeServer((ulong)m_serverHandle);
    m_serverHandle = 0;
   }
  }
 }

 /// <summary>
 /// Owns a native file library built from a computer, two drives and an image path, and exposes it
 /// through an interface pointer for Computer.setFileLibrary.
 /// </summary>
 public class FileLibraryWrapper : IDisposable
 {
  unsafe YACERuntime.FileLibrary* m_pFileLibrary;
  public unsafe FileLibraryWrapper(YACERuntime.Computer computer, YACERuntime.DiscDrive discDrive8, YACERuntime.DiscDrive discDrive9, string diskImagePath)
  {
   m_pFileLibrary = YACERuntime.NativeMethods.createFileLibrary((ulong)computer.getSystemHandle(), (ulong)discDrive8.getSystemHandle(), (ulong)discDrive9.getSystemHandle(), diskImagePath);
  }
  /// <summary>
  /// Runs the native destructor and then frees the memory, in that order, and nulls the field so a
  /// second Dispose skips both steps.
  /// </summary>
  protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
   if (disposing)
   {
    YACERuntime.FileLibrary* pFileLibrary = m_pFileLibrary;
    if (pFileLibrary != null)
    {
     YACERuntime.NativeMethods.destructFileLibrary(pFileLibrary);
     YACERuntime.NativeMethods.delete((void*)pFileLibrary);
     m_pFileLibrary = null;
    }
   }
  }
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Returns the same native object seen through its interface type; it stays valid only until
  /// Dispose frees it.
  /// </summary>
  public unsafe YACERuntime.IFileLibrary* getFileLibrary()
  {
   return (YACERuntime.IFileLibrary*)m_pFileLibrary;
  }
 }

 /// <summary>
 /// Groups static helpers for tracing, state save and load, and the lifetime of the shared native
 /// buffer NativeMethods.s_pSourceBuffer.
 /// </summary>
 public class YACE
 {
  public YACE()
  {
  }
  public static void setTraceFilePath(string path)
  {
   Module1.setTraceFilePath(path);
  }
  public static void saveState(YACERuntime.Configuration context, YACERuntime.Computer computer, YACERuntime.Clock clock, YACERuntime.DiscDrive[] discDrives)
  {
   // Converts the drive array to handles in the same order; a null array throws from
   // Array.ConvertAll, and a null element throws inside the lambda.
   ulong[] hDrives = Array.ConvertAll(discDrives, discDrive => (ulong)discDrive.getSystemHandle());
   YACERuntime.NativeMethods.saveState((ulong)context.getSystemHandle(), (ulong)computer.getSystemHandle(), (ulong)clock.getSystemHandle(), hDrives);
  }
  /// <summary>
  /// Passes the handles in the same way as saveState and returns the native result; the ref
  /// arguments are only read here and are never reassigned.
  /// </summary>
  public static int loadState(YACERuntime.Configuration context, ref YACERuntime.Computer computer, ref YACERuntime.Clock clock, ref YACERuntime.DiscDrive[] discDrives)
  {
   ulong[] hDrives = Array.ConvertAll(discDrives, discDrive => (ulong)discDrive.getSystemHandle());
   return YACERuntime.NativeMethods.loadState((ulong)context.getSystemHandle(), (ulong)computer.getSystemHandle(), (ulong)clock.getSystemHandle(), hDrives);
  }
  /// <summary>
  /// Sets the shared buffer pointer to null without freeing anything, so it belongs before any use
  /// of that buffer.
  /// </summary>
  public static unsafe void startup()
  {
   YACERuntime.NativeMethods.s_pSourceBuffer = null;
  }
  /// <summary>
  /// Frees the shared buffer only when it is set and then nulls it, so a second shutdown, or one
  /// with no buffer, does nothing.
  /// </summary>
  public static unsafe void shutdown()
  {
   if (YACERuntime.NativeMethods.s_pSourceBuffer != null)
   {
    YACERuntime.NativeMethods.delete((void*)YACERuntime.NativeMethods.s_pSourceBuffer);
    YACERuntime.NativeMethods.s_pSourceBuffer = null;
   }
  }
 }

}

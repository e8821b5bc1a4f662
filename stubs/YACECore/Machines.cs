// Stand-in for the native C64 and 1541 machines of the YACE engine: memory maps with their ROMs, a frame buffer
// filled from the VIC colour registers, and the held state of the devices (keyboard, joysticks, paddles, SID,
// REU, 6850, drive mechanics) that the managed side sets and reads.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace YACERuntime
{
    internal partial class CoreComputer : CoreSystem
    {
        public const int FrameWidth = 504, FrameHeight = 312;
        public static readonly uint[] Palette =
        {
            0xFF000000, 0xFFFFFFFF, 0xFF68372B, 0xFF70A4B2, 0xFF6F3D86, 0xFF588D43, 0xFF352879, 0xFFB8C76F,
            0xFF6F4F25, 0xFF433900, 0xFF9A6759, 0xFF444444, 0xFF6C6C6C, 0xFF9AD284, 0xFF6C5EB5, 0xFF959595,
        };
        public byte[] CharRom;
        public ICallback Renderer;
        public readonly uint[] FrameBuffer = new uint[FrameWidth * FrameHeight];
        GCHandle m_frameHandle;
        public readonly Dictionary<ulong, int> PortDevices = new Dictionary<ulong, int>();
        public readonly uint[] KeyMatrix = new uint[8];
        public readonly int[] Joysticks = new int[3];
        public bool Stereo;
        public IntPtr FileLibrary;
        public CoreRenderWindow Window;
        public volatile string NextFrameFile;
        public readonly Queue<byte> PendingKeys = new Queue<byte>();

        public CoreComputer(CoreClock clock, string kernal, string basic, string chargen)
            : base(clock, "C64", "CPU", "VIC", "SID", "CIA1", "CIA2", "memory")
        {
            byte[] kernalRom = LoadRom(kernal, 0x2000), basicRom = LoadRom(basic, 0x2000);
            CharRom = LoadRom(chargen, 0x1000);
            Array.Copy(basicRom, 0, Memory, 0xA000, 0x2000);
            Array.Copy(kernalRom, 0, Memory, 0xE000, 0x2000);
            Memory[0xDC00] = Memory[0xDC01] = 0xFF;
            m_frameHandle = GCHandle.Alloc(FrameBuffer, GCHandleType.Pinned);
            Reset();
        }

        public void Free()
        {
            if (m_frameHandle.IsAllocated) m_frameHandle.Free();
            if (m_charHandle.IsAllocated) m_charHandle.Free();
        }

        // the VIC's border ($D020) and background ($D021) colours over the frame
        public virtual void Render()
        {
            // Only the border and background are drawn in this stub, unlike the VIC, which also
            // draws characters, bitmaps and sprites inside the border.
            uint border = Palette[Memory[0xD020] & 0x0F], background = Palette[Memory[0xD021] & 0x0F];
            for (int y = 0; y < FrameHeight; y++)
                for (int x = 0; x < FrameWidth; x++)
                    FrameBuffer[y * FrameWidth + x] = (y >= 51 && y < 251 && x >= 136 && x < 456) ? background : border;
            DrawOverlays();
        }

        public override void Frame()
        {
            NativeMethods.feedKeyboardBuffer(this);
            // screen trace: the machine stops after every frame
            if (ScreenTrace && !Paused) RaiseDebug(DebuggerState.DebuggerBreak, PC, "Frame", "");
            ICallback renderer = Renderer;
            string frameFile = NextFrameFile;
            CoreRenderWindow window = Window;
            if (!Started || (renderer == null && frameFile == null && window == null)) return;
            IntPtr source = new IntPtr((long)Handle);
            int firstLine = 0, lastLine = FrameHeight, firstX = 0, lastX = FrameWidth;
            bool scanLineEffect = false;
            if (renderer != null)
            {
                renderer.frameStart(source, IntPtr.Zero);
                renderer.frameCrop(source, IntPtr.Zero, ref firstLine, ref lastLine, ref firstX, ref lastX, ref scanLineEffect);
            }
            lock (FrameBuffer)
            {
                Render();
                if (frameFile != null)
                {
                    NextFrameFile = null;
                    try { System.IO.File.WriteAllBytes(frameFile, NativeMethods.frameToBmp(FrameBuffer, FrameWidth, FrameHeight)); }
                    catch (Exception e) when (NativeMethods.mediaError(e))
                    {
                        Module1.trace(this, 1, enumTraceLevel.TraceWarning, "Screenshot failed: " + e.Message);
                    }
                }
                if (window != null) window.Frame(FrameBuffer, FrameWidth, FrameHeight);
            }
            if (renderer != null)
                renderer.frameEnd(source, IntPtr.Zero, FrameWidth, FrameHeight, m_frameHandle.AddrOfPinnedObject(), Memory[0xD021] & 0x0F);
        }
    }

    internal class CoreDrive : CoreSystem
    {
        public CoreComputer Computer;
        public int DeviceNumber;
        public string DiscName = "";
        public byte[] Disc;
        public bool WriteProtected, PowerOn = true, Modified;

        public CoreDrive(CoreClock clock, CoreComputer computer, int deviceNumber, string romC000, string romE000)
            : base(clock, "1541-" + deviceNumber, "CPU", "VIA1", "VIA2", "disc")
        {
            Computer = computer;
            DeviceNumber = deviceNumber;
            Array.Copy(LoadRom(romC000, 0x2000), 0, Memory, 0xC000, 0x2000);
            Array.Copy(LoadRom(romE000, 0x2000), 0, Memory, 0xE000, 0x2000);
            Reset();
        }

        // VIA2 port B bit 4 reads the disc's write protection, low while protected
        public override int Read(int address)
        {
            int value = base.Read(address);
            if ((address & 0xFFFF) != 0x1C00) return value;
            return WriteProtected ? value & ~0x10 : value | 0x10;
        }

        public void Insert(string name, byte[] disc)
        {
            DiscName = name ?? "";
            Disc = disc;
            Modified = false;
            Module1.trace(this, 3, enumTraceLevel.TraceInf, disc == null ? "Disc ejected" : "Disc inserted: " + DiscName);
            RaiseInfo(EmulationSystem.InfoKey.DiskChanged, disc == null ? 0 : 1);
        }
    }

    internal static unsafe partial class NativeMethods
    {
        internal static byte* s_pSourceBuffer;

        internal static void delete(void* p)
        {
            Module1.delete(p);
        }

        internal static CoreComputer computer(ulong hSystem) { return Handles.Get<CoreComputer>(hSystem); }
        internal static CoreDrive drive(ulong hSystem) { return Handles.Get<CoreDrive>(hSystem); }

        internal static ulong createComputer(ulong hClock, string kernal, string basic, string chargen)
        {
            return new CoreComputer(Handles.Get<CoreClock>(hClock), kernal, basic, chargen).Handle;
        }

        internal static void deleteComputer(ulong hSystem)
        {
            CoreComputer computer = NativeMethods.computer(hSystem);
            if (computer == null) return;
            lock (computer.Clock.Systems) computer.Clock.Systems.Remove(computer);
            computer.Free();
            Handles.Remove(hSystem);
        }

        internal static void startComputer(ulong hSystem) { computer(hSystem).Started = true; }
        internal static void stopComputer(ulong hSystem) { computer(hSystem).Started = false; }
        internal static void setRenderer(ulong hSystem, ICallback renderer) { computer(hSystem).Renderer = renderer; }
        internal static void setRenderMode(ulong hSystem, bool stereo) { computer(hSystem).Stereo = stereo; }

        internal static ulong createDiscDrive1541(ulong hClock, ulong hComputer, int deviceNumber, string romC000, string romE000)
        {
            return new CoreDrive(Handles.Get<CoreClock>(hClock), computer(hComputer), deviceNumber, romC000, romE000).Handle;
        }

        internal static void deleteDiscDrive1541(ulong hComputer, ulong hSystem)
        {
            CoreDrive drive = NativeMethods.drive(hSystem);
            if (drive == null) return;
            lock (drive.Clock.Systems) drive.Clock.Systems.Remove(drive);
            Handles.Remove(hSystem);
        }

        internal static void startDiscDrive1541(ulong hSystem) { drive(hSystem).Started = true; }
        internal static void stopDiscDrive1541(ulong hSystem) { drive(hSystem).Started = false; }

        internal static void discDrive1541PowerOn(ulong hSystem)
        {
            CoreDrive drive = NativeMethods.drive(hSystem);
            drive.PowerOn = true;
            drive.Reset();
        }

        internal static void discDrive1541PowerOff(ulong hSystem)
        {
            CoreDrive drive = NativeMethods.drive(hSystem);
            drive.PowerOn = false;
            drive.RaiseInfo(EmulationSystem.InfoKey.DriveLED, 0);
            drive.RaiseInfo(EmulationSystem.InfoKey.DriveMotor, 0);
        }

        internal static void setDiscWriteProtected(ulong hSystem, int state) { drive(hSystem).WriteProtected = state != 0; }
        internal static sbyte* getCurrentDiskName(ulong hSystem) { return Module1.nativeString(drive(hSystem).DiscName); }
        internal static void clearDiscDrive(ulong hSystem) { drive(hSystem).Insert("", null); }
        internal static void setKeyboardMask(ulong hSystem, int down, uint code)
        {
            CoreComputer computer = NativeMethods.computer(hSystem);
            for (int row = 0; row < 8; row++)
            {
                if ((code & (1u << row)) == 0) continue;
                if (down != 0) computer.KeyMatrix[row] |= (code >> 8) & 0xFF;
                else computer.KeyMatrix[row] &= ~((code >> 8) & 0xFF);
            }
        }

        // joystick bits are active low where CIA1 reads them: port 2 on $DC00, port 1 on $DC01 (CoreComputer.Read)
        internal static void setJoystick(ulong hSystem, int joystickId, int joystick)
        {
            CoreComputer computer = NativeMethods.computer(hSystem);
            computer.Joysticks[joystickId] |= joystick;
        }

        internal static void releaseJoystick(ulong hSystem, int joystickId, int joystick)
        {
            CoreComputer computer = NativeMethods.computer(hSystem);
            computer.Joysticks[joystickId] &= ~joystick;
        }

        // paddles are read by the SID at $D419 and $D41A
        internal static void setPotX(ulong hSystem, int potX) { computer(hSystem).Memory[0xD419] = (byte)potX; }
        internal static void setPotY(ulong hSystem, int potY) { computer(hSystem).Memory[0xD41A] = (byte)potY; }
    }
}

// Stand-in for the native DirectX render window of the YACE engine (no window: the state it holds, on a fixed list of display modes
// of the stand-in display), its video encoder (writes the frames it gets as a BMP sequence into the named file) and DirectInput (no devices).
using System;
using System.Collections.Generic;
using System.IO;

namespace YACERuntime
{
    internal class CoreRenderWindow
    {
        // width, height, refresh rate numerator and denominator, stereo (frame sequential, 120 Hz)
        public static readonly int[][] Modes =
        {
            new[] { 1920, 1080, 60, 1, 0 }, new[] { 1920, 1080, 50, 1, 0 }, new[] { 1280, 720, 60, 1, 0 },
            new[] { 800, 600, 60, 1, 0 }, new[] { 1920, 1080, 120, 1, 1 }, new[] { 1280, 720, 120, 1, 1 },
        };

        // a mode is useable when it shows the C64 frame at twice its size
        public static bool Useable(int[] mode) { return mode[0] >= 2 * CoreComputer.FrameWidth && mode[1] >= 2 * CoreComputer.FrameHeight; }

        public ulong Handle, Views;
        public CoreComputer Computer;
        public bool Stereo, Fullscreen, Mouse, Focused;
        public int DisplayMode, Joystick1, Joystick2, ViewMode, X, Y, Width, Height, BreakLine = -1, BreakCycle = -1;
        public readonly Dictionary<Tuple<long, int>, long> Infos = new Dictionary<Tuple<long, int>, long>();
        FileStream m_encoder;
        int m_encoderFrames, m_encoderMaxFrames, m_encoderWidth, m_encoderHeight;

        public CoreRenderWindow(bool stereo, int displayMode, bool fullscreen, ulong hComputer, ulong hViews)
        {
            Stereo = stereo;
            DisplayMode = displayMode;
            Fullscreen = fullscreen;
            Views = hViews;
            int[] mode = Modes[displayMode >= 0 && displayMode < Modes.Length ? displayMode : 0];
            Width = mode[0];
            Height = mode[1];
            ReadViewMode();
            Handle = Handles.Add(this);
            Computer = NativeMethods.computer(hComputer);
            Computer.Window = this;
        }

        public void ReadViewMode()
        {
            string viewMode = Views == 0 ? null : Module1.readConfigurationValue(Views, "ViewMode");
            if (viewMode != null) ViewMode = int.Parse(viewMode);
        }

        public bool Encoding { get { lock (this) return m_encoder != null; } }

        public void StartEncoding(string file, double seconds, int width, int height)
        {
            lock (this)
            {
                StopEncoding();
                CoreClock clock = Computer.Clock;
                m_encoderMaxFrames = (int)(seconds * clock.Frequency / (clock.Lines * clock.CyclesPerLine));
                m_encoderFrames = 0;
                m_encoderWidth = width;
                m_encoderHeight = height;
                m_encoder = new FileStream(file, FileMode.Create, FileAccess.Write);
            }
        }

        public void StopEncoding()
        {
            lock (this)
            {
                if (m_encoder != null) m_encoder.Dispose();
                m_encoder = null;
            }
        }

        // a frame of the computer, scaled to the encoder's size
        public void Frame(uint[] pixels, int width, int height)
        {
            lock (this)
            {
                if (m_encoder == null) return;
                uint[] scaled = new uint[m_encoderWidth * m_encoderHeight];
                for (int y = 0; y < m_encoderHeight; y++)
                    for (int x = 0; x < m_encoderWidth; x++)
                        scaled[y * m_encoderWidth + x] = pixels[y * height / m_encoderHeight * width + x * width / m_encoderWidth];
                byte[] bmp = NativeMethods.frameToBmp(scaled, m_encoderWidth, m_encoderHeight);
                m_encoder.Write(bmp, 0, bmp.Length);
                if (++m_encoderFrames >= m_encoderMaxFrames) StopEncoding();
            }
        }

        public void Delete()
        {
            StopEncoding();
            if (Computer.Window == this) Computer.Window = null;
            Handles.Remove(Handle);
        }
    }

    internal class CoreDirectInput
    {
        // the game controllers attached to the stand-in: none
        public static readonly Dictionary<Guid, string> Devices = new Dictionary<Guid, string>();
        public ulong Handle;
        public Guid Device;
        public int Port;
        public CoreDirectInput() { Handle = Handles.Add(this); }
    }

    internal static unsafe partial class NativeMethods
    {
        internal static int hasStereoscopicDisplay()
        {
            foreach (int[] mode in CoreRenderWindow.Modes)
                if (mode[4] != 0 && CoreRenderWindow.Useable(mode)) return 1;
            return 0;
        }

        // the first useable mode that matches; -1 in a value matches any
        internal static int findDisplayMode(int width, int height, int fpsNumerator, int fpsDenumerator, int stereo)
        {
            for (int index = 0; index < CoreRenderWindow.Modes.Length; index++)
            {
                int[] mode = CoreRenderWindow.Modes[index];
                if (!CoreRenderWindow.Useable(mode) || mode[4] != stereo) continue;
                if ((width < 0 || width == mode[0]) && (height < 0 || height == mode[1]) &&
                    (fpsNumerator < 0 || fpsDenumerator <= 0 || (long)fpsNumerator * mode[3] == (long)mode[2] * fpsDenumerator))
                    return index;
            }
            return -1;
        }

        internal static int getDisplayMode(int index, int* width, int* height, int* fpsNumerator, int* fpsDenumerator, int* stereo, int* useable)
        {
            if (index < 0 || index >= CoreRenderWindow.Modes.Length) return 0;
            int[] mode = CoreRenderWindow.Modes[index];
            *width = mode[0];
            *height = mode[1];
            *fpsNumerator = mode[2];
            *fpsDenumerator = mode[3];
            *stereo = mode[4];
            *useable = CoreRenderWindow.Useable(mode) ? 1 : 0;
            return 1;
        }

        static CoreRenderWindow window(ulong hWindow) { return Handles.Get<CoreRenderWindow>(hWindow); }

        internal static ulong createRenderWindow(int stereo, int displayMode, int fullscreen, ulong hComputer, ulong hDrive8, ulong hDrive9, ulong hViews)
        {
            return new CoreRenderWindow(stereo != 0, displayMode, fullscreen != 0, hComputer, hViews).Handle;
        }
        internal static void deleteRenderWindow(ulong hWindow) { window(hWindow).Delete(); }
        internal static void renderWindowSetJoystick(ulong hWindow, int joystickId, int port)
        {
            if (joystickId == 1) window(hWindow).Joystick1 = port;
            else window(hWindow).Joystick2 = port;
        }
        internal static void renderWindowSetMouse(ulong hWindow, int enable) { window(hWindow).Mouse = enable != 0; }
        internal static void renderWindowNotify(ulong hWindow, ulong hSource, int key, long data)
        {
            CoreRenderWindow renderWindow = window(hWindow);
            lock (renderWindow.Infos) renderWindow.Infos[Tuple.Create((long)hSource, key)] = data;
        }
        internal static int renderWindowIsStereo(ulong hWindow) { return window(hWindow).Stereo ? 1 : 0; }
        internal static void renderWindowGetPos(ulong hWindow, int* x, int* y, int* width, int* height)
        {
            CoreRenderWindow renderWindow = window(hWindow);
            *x = renderWindow.X;
            *y = renderWindow.Y;
            *width = renderWindow.Width;
            *height = renderWindow.Height;
        }
        internal static void renderWindowMove(ulong hWindow, int x, int y, int width, int height)
        {
            CoreRenderWindow renderWindow = window(hWindow);
            renderWindow.X = x;
            renderWindow.Y = y;
            renderWindow.Width = width;
            renderWindow.Height = height;
        }
        internal static void renderWindowSetViewMode(ulong hWindow, int viewMode)
        {
            CoreRenderWindow renderWindow = window(hWindow);
            renderWindow.ViewMode = viewMode;
            if (renderWindow.Views != 0) Module1.writeConfigurationValue(renderWindow.Views, "ViewMode", viewMode.ToString());
        }
        internal static void renderWindowFocus(ulong hWindow) { window(hWindow).Focused = true; }
        internal static void renderWindowDebugBreak(ulong hWindow, int rasterline, int rasterCycle)
        {
            window(hWindow).BreakLine = rasterline;
            window(hWindow).BreakCycle = rasterCycle;
        }
        internal static int renderWindowLoadPreset(ulong hWindow, string file)
        {
            CoreRenderWindow renderWindow = window(hWindow);
            if (loadPreset3D(renderWindow.Views, file) != 0)
            {
                Module1.trace(renderWindow.Computer, 1, enumTraceLevel.TraceError, "3D preset not loaded: " + file);
                return -1;
            }
            renderWindow.ReadViewMode();
            return 0;
        }
        internal static void renderWindowSavePreset(ulong hWindow, string file) { savePreset3D(window(hWindow).Views, file); }
        internal static ulong renderWindowGetAudioCapture(ulong hWindow) { return hWindow; }
        internal static void startEncoding(ulong hWindow, string file, double seconds, int width, int height) { window(hWindow).StartEncoding(file, seconds, width, height); }
        internal static void stopEncoding(ulong hWindow) { window(hWindow).StopEncoding(); }
        internal static int isEncoding(ulong hWindow) { return window(hWindow).Encoding ? 1 : 0; }

        internal static Dictionary<Guid, string> queryDirectInputDevices() { return new Dictionary<Guid, string>(CoreDirectInput.Devices); }
        internal static ulong createDirectInput() { return new CoreDirectInput().Handle; }
        internal static void deleteDirectInput(ulong hInput) { Handles.Remove(hInput); }
        internal static int openDirectInput(ulong hInput, Guid device)
        {
            if (!CoreDirectInput.Devices.ContainsKey(device)) return 0;
            Handles.Get<CoreDirectInput>(hInput).Device = device;
            return 1;
        }
        internal static int getDirectInputPort(ulong hInput) { return Handles.Get<CoreDirectInput>(hInput).Port; }
        internal static void setDirectInputPort(ulong hInput, int port) { Handles.Get<CoreDirectInput>(hInput).Port = port; }
        // a device that was opened is read; the stand-in has none, so no joystick bits change
        internal static int readDirectInput(ulong hInput) { return CoreDirectInput.Devices.ContainsKey(Handles.Get<CoreDirectInput>(hInput).Device) ? 1 : 0; }
        internal static int getDirectInputReleaseState(ulong hInput) { return 0; }
        internal static int getDirectInputSetState(ulong hInput) { return 0; }
    }
}

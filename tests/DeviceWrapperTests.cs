using System;
using System.IO;
using System.Threading;
using Xunit;
using YACERuntime;

namespace YACE.Tests
{
    public class DeviceWrapperTests
    {
        [Fact]
        public void DisplayModesAreListedAndFoundAsConfigurationWindowAndMainWindowUseThem()
        {
            int index = 0, width, height, numerator, denumerator, useableStereo = 0;
            bool stereo, useable;
            while (RenderWindow3D.GetDisplayMode(index, out width, out height, out numerator, out denumerator, out stereo, out useable))
            {
                Assert.Equal(useable ? index : -1, RenderWindow3D.FindDisplayMode(width, height, numerator, denumerator, stereo));
                if (useable && stereo) useableStereo++;
                index++;
            }
            Assert.True(index > 1);
            Assert.Equal(useableStereo > 0, RenderWindow3D.HasStereoscopicDisplay());
            Assert.Equal(RenderWindow3D.FindDisplayMode(1920, 1080, 50, 1, false), RenderWindow3D.FindDisplayMode(1920, 1080, 100, 2, false));
            Assert.Equal(-1, RenderWindow3D.FindDisplayMode(2560, 1440, 60, 1, false));

            // no settings yet: the first useable mode of that kind
            Assert.True(RenderWindow3D.GetDisplayMode(RenderWindow3D.FindDisplayMode(-1, -1, -1, -1, true), out width, out height, out numerator, out denumerator, out stereo, out useable));
            Assert.True(stereo && useable);

            // DirectInput without devices: nothing listed, a device doesn't open
            Assert.Empty(DirectInput.QueryDevices());
            using (DirectInput input = new DirectInput())
            {
                Assert.False(input.Open(Guid.NewGuid(), "Joystick"));
                Assert.False(input.ReadState());
            }
        }

        [Fact]
        public void PresetKeepsTheViewSettingsAndTheEncoderWritesFrames()
        {
            using (TestMachine machine = new TestMachine())
            {
                Configuration config = new Configuration(Path.Combine(machine.Folder, "YACE.cfg"));
                Configuration views = config.createContext("3D").createContext("Views");
                int mode = RenderWindow3D.FindDisplayMode(1280, 720, 60, 1, false);
                using (RenderWindow3D window = new RenderWindow3D(false, mode, false, machine.Computer.getSystemHandle(), machine.Drive8.getSystemHandle(), machine.Drive9.getSystemHandle(), views.getSystemHandle()))
                {
                    int x = 0, y = 0, width = 0, height = 0;
                    window.GetWindowPos(ref x, ref y, ref width, ref height);
                    Assert.Equal(new[] { 1280, 720 }, new[] { width, height });

                    window.SetViewMode(RenderWindow3D.DisplayMode.ScreenWith3D);
                    views.createContext("Camera").writeString("Position", "1.5,2,-3");
                    string preset = Path.Combine(machine.Folder, "view.y3d");
                    window.SavePreset(preset);

                    window.SetViewMode(RenderWindow3D.DisplayMode.Edit3D);
                    views.getContext("Camera").writeString("Position", "0,0,0");
                    views.writeString("Other", "x");
                    window.LoadPreset(preset);
                    Assert.Equal((int)RenderWindow3D.DisplayMode.ScreenWith3D, views.readInt("ViewMode"));
                    Assert.Equal("1.5,2,-3", views.getContext("Camera").readString("Position"));
                    Assert.Null(views.readString("Other"));

                    // a missing preset changes nothing
                    window.SetViewMode(RenderWindow3D.DisplayMode.Flat2DEmu);
                    window.LoadPreset(Path.Combine(machine.Folder, "missing.y3d"));
                    Assert.Equal((int)RenderWindow3D.DisplayMode.Flat2DEmu, views.readInt("ViewMode"));

                    // 0.1 s at 50 frames per second: 5 frames of 64x36 as BMPs in the named file, then the encoder stops
                    machine.Clock.addSystem(machine.Computer);
                    machine.Computer.startComputer();
                    machine.Clock.startSystemClock();
                    window.StartEncoding(machine.Folder, "capture", TimeSpan.FromSeconds(0.1), 64, 36, 5, 1.0);
                    Assert.True(Recorder.WaitFor(() => !window.IsEncoding()));
                    byte[] file = File.ReadAllBytes(Path.Combine(machine.Folder, "capture.mp4"));
                    Assert.Equal(5 * (54 + 64 * 3 * 36), file.Length);
                    Assert.Equal((byte)'B', file[0]);
                }
            }
        }

        [Fact]
        public void MidiLoopBackReachesThe6850AndTheSid()
        {
            using (TestMachine machine = new TestMachine(false))
            using (MIDIReceiverWrapper cartridge = new MIDIReceiverWrapper(machine.Computer))
            using (MIDIReceiverWrapper sid = new MIDIReceiverWrapper(machine.Computer))
            {
                Assert.Single(cartridge.getMiniInDevices());
                Assert.Single(cartridge.getMiniOutDevices());
                Assert.NotEqual(0u, cartridge.startReceive(1));
                Assert.NotEqual(0u, cartridge.startSend(1));
                Assert.Equal(0u, cartridge.startReceive(0));
                Assert.Equal(4u, sid.startReceive(0));   // the in port is taken
                Assert.Equal(0u, cartridge.startSend(0));

                // cartridge mode as MainWindow sets it up: control $DE04, status $DE06, receive $DE07, transmit $DE05
                machine.Computer.setMIDI6850(true, 4, 6, 7, 5, 1, 0);
                cartridge.setMidi6850(machine.Computer.getMIDI6850());
                machine.Computer.writeMemory(0xDE05, 0x91);
                Assert.Equal(1, machine.Computer.readMemory(0xDE06) & 1);
                Assert.Equal(0x91, machine.Computer.readMemory(0xDE07));
                Assert.Equal(1 | 2 | (2 << 8), cartridge.waitMidiEventState());   // sent, received, channel 2
                Assert.Equal(0, cartridge.waitMidiEventState());   // the lights go off

                // SID mode on the receiving side: oscillator 1 plays channel 2 an octave up
                cartridge.stopReceive();
                Assert.Equal(0u, sid.startReceive(0));
                sid.setMidiConfiguration(-1, 2, -1, -1, -1, -1, -1, 12, 0, 0);
                foreach (byte data in new byte[] { 0x91, 69, 100 }) machine.Computer.writeMemory(0xDE05, data);
                AudioSID audio = new AudioSID(machine.Computer);
                Assert.Equal((int)(880L * 16777216 / 985248), audio.RegisterRead(0) | audio.RegisterRead(1) << 8);
                Assert.Equal(1, audio.RegisterRead(4) & 1);

                // waiting ends when a port stops (MainWindow's MIDI thread at shutdown) and for good on Dispose
                Assert.Equal(2 | (2 << 8), sid.waitMidiEventState());
                Assert.Equal(0, sid.waitMidiEventState());
                int state = -1;
                Func<Thread> waiting = () =>
                {
                    Thread thread = new Thread(() => state = sid.waitMidiEventState());
                    thread.Start();
                    Assert.False(thread.Join(300));
                    return thread;
                };
                Thread midiThread = waiting();
                sid.stopReceive();
                Assert.True(midiThread.Join(1000));
                Assert.Equal(0, state & 8);
                midiThread = waiting();
                sid.Dispose();
                Assert.True(midiThread.Join(1000));
                Assert.Equal(8, state);
            }
        }
    }
}

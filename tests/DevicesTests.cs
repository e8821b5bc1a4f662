/*
 * Drives an emulated machine from TestMachine through its device entry points and checks what the
 * emulated chips then show. Keyboard, joystick, mouse and paddle input are read back through the
 * CIA and SID registers. The REU and the 6850 MIDI chip are switched on and off and read at their
 * I/O addresses, and the SID helpers are checked against the raw register values they write. The
 * last test attaches a Recorder as renderer and callback, adds the machine to the clock, and reads
 * frames, screenshots, raster breaks and the screen trace back from it; Pixel, NextFrame and Lit
 * serve only that test.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using YACERuntime;

namespace YACE.Tests
{
    public class DevicesTests
    {
        [Fact]
        public void KeysJoysticksPaddlesAndMouseReachTheCiaAndSidPorts()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                Computer c64 = machine.Computer;
                c64.writeMemory(0xDC00, 0xFE);   // the KERNAL scans row 0
                c64.setKeyboard(true, KeyCodes.Return);
                c64.setKeyboard(true, KeyCodes.A);
                // With row 0 selected only Return's column, bit 1, reads low, giving 0xFD;
                // selecting row 1 with 0xFD then gives 0xFB for A in bit 2.
                Assert.Equal(0xFD, c64.readMemory(0xDC01));
                c64.writeMemory(0xDC00, 0xFD);
                Assert.Equal(0xFB, c64.readMemory(0xDC01));
                c64.writeMemory(0xDC00, 0x00);
                // Writing 0x00 selects every row, so both keys show at once: 0xFD & 0xFB = 0xF9.
                Assert.Equal(0xF9, c64.readMemory(0xDC01));
                c64.setKeyboard(false, KeyCodes.Return);
                c64.setKeyboard(false, KeyCodes.A);
                // Releasing both keys returns every column line high, 0xFF, even with all rows
                // still selected.
                Assert.Equal(0xFF, c64.readMemory(0xDC01));

                // Port 2 is read at $DC00, the register written above for the row select, so it is
                // set back to 0xFF first so that no written row bit holds a line low.
                c64.writeMemory(0xDC00, 0xFF);
                c64.setJoystick(2, Joystick.JoystickUp | Joystick.JoystickFire);
                // Up clears bit 0 and fire clears bit 4: 0xFF without 0x01 and 0x10 is 0xEE.
                Assert.Equal(0xEE, c64.readMemory(0xDC00));
                c64.releaseJoystick(2, Joystick.JoystickAll);
                c64.setJoystick(1, Joystick.JoystickLeft);
                c64.setJoystick(1, Joystick.MouseRight);   // the 1351's right button is the up line
                // Port 1 reads at $DC01: left clears bit 2 (0xFB), and the right mouse button
                // clears bit 0, giving 0xFA.
                Assert.Equal(0xFA, c64.readMemory(0xDC01));
                c64.setJoystick(1, Joystick.MouseLeft);
                // The left mouse button pulls the fire line, bit 4, so 0xFA becomes 0xEA.
                Assert.Equal(0xEA, c64.readMemory(0xDC01));
                c64.releaseJoystick(1, Joystick.MouseAll);   // MainWindow when mouse support goes off
                // MouseAll releases only the mouse lines; the joystick's left stays pressed, so
                // bit 2 still reads low.
                Assert.Equal(0xFB, c64.readMemory(0xDC01));
                // Port 2 was released in full above, so $DC00 is back to 0xFF.
                Assert.Equal(0xFF, c64.readMemory(0xDC00));

                c64.setPotX(100);
                c64.setPotY(200);
                AudioSID sid = new AudioSID(c64);
                // The paddle values appear unchanged in SID registers 0x19 and 0x1A, read once
                // through AudioSID and once through the memory map at $D400 + 0x1A.
                Assert.Equal(100, sid.RegisterRead(0x19));
                Assert.Equal(200, c64.readMemory(0xD41A));
            }
        }

        [Fact]
        public void ReuRegistersAndThe6850ReceivesInjectedMidiData()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                Computer c64 = machine.Computer;
                // Without an REU $DF00 reads 0; setREU(512) makes it report 0x10.
                Assert.Equal(0, c64.readMemory(0xDF00));
                c64.setREU(512);
                Assert.Equal(0x10, c64.readMemory(0xDF00));   // 256 KB chips
                c64.writeMemory(0xDF02, 0xC0);
                // With the REU present, register $DF02 reads back the value written to it.
                Assert.Equal(0xC0, c64.readMemory(0xDF02));
                c64.setREU(0);
                Assert.Equal(0, c64.readMemory(0xDF00));   // no REU: the port is empty

                // MainWindow's cartridge defaults: control $DE04, status $DE06, receive $DE07, transmit $DE05
                IntPtr h6850 = c64.setMIDI6850(true, 4, 6, 7, 5, 1, 0);
                // setMIDI6850 returns a non-zero handle, and getMIDI6850 reports that same handle.
                Assert.NotEqual(IntPtr.Zero, h6850);
                Assert.True(h6850 == c64.getMIDI6850());
                // Status 0x02 is the 6850's transmit-empty bit; two injected bytes add
                // receive-full, bit 0, for 0x03.
                Assert.Equal(0x02, c64.readMemory(0xDE06));
                c64.injectMidiData(0x90);
                c64.injectMidiData(0x3C);
                Assert.Equal(0x03, c64.readMemory(0xDE06));
                c64.writeMemory(0xDE04, 0x95);   // receive interrupt on
                // Control 0x95 sets bit 7, receive interrupt enable; with a byte waiting, the
                // status adds the interrupt bit: 0x80 | 0x03 = 0x83.
                Assert.Equal(0x83, c64.readMemory(0xDE06));
                // The injected bytes are queued and read in order; once both are read, the status
                // drops back to 0x02 and the interrupt bit clears.
                Assert.Equal(0x90, c64.readMemory(0xDE07));
                Assert.Equal(0x3C, c64.readMemory(0xDE07));
                Assert.Equal(0x02, c64.readMemory(0xDE06));

                // Passport registers: status and control at $DE08, receive and transmit at $DE09
                Assert.True(h6850 == c64.setMIDI6850(true, 8, 8, 9, 9, 0, 1));
                c64.injectMidiData(0xF8);
                // Only bit 0 is checked, because at this address status and control share one
                // register.
                Assert.Equal(0x01, c64.readMemory(0xDE08) & 0x01);
                Assert.Equal(0xF8, c64.readMemory(0xDE09));
                c64.injectMidiData(0xFE);
                c64.writeMemory(0xDE08, 0x03);   // master reset drops what waits
                // After the reset only transmit-empty remains set, 0x02.
                Assert.Equal(0x02, c64.readMemory(0xDE08));
                // Disabling the chip returns a zero handle.
                Assert.True(c64.setMIDI6850(false, 8, 8, 9, 9, 0, 1) == 0);
                c64.injectMidiData(0x90);   // no cartridge: the byte is dropped
                // With the chip gone, $DE06 reads 0.
                Assert.Equal(0, c64.readMemory(0xDE06));
            }
        }

        [Fact]
        public void SidHelpersSetTheRegistersAndTheOscillatorsPlayThem()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                AudioSID sid = new AudioSID(machine.Computer);
                // Voice 1 is the second voice: its frequency, pulse width, control and envelope
                // land in registers 7 to 13.
                sid.audioSetFrequenceIndex(1, 0x1CD6);
                sid.audioSetPulseWidth(1, 50);
                sid.audioSetADSR(1, 9, 10, 12, 3);
                sid.audioSetWaveForm(1, 0x40);
                sid.audioSetRing(1, 1);
                sid.audioSetSync(1, 1);
                sid.audioStart(1);
                sid.audioSetCutoffFrequenceIndex(0x5A3);
                sid.audioSetResonance(7);
                sid.audioSetFilterState(enumSidFilterOsc.enumSidFilterOsc2);
                sid.audioSetFilterType(enumSidFilterType.enumSidFilterLowPass | enumSidFilterType.enumSidFilterVoice3Off);
                sid.audioSetVolume(15);
                // Frequency 0x1CD6 splits into 0xD6 and 0x1C. Pulse width 50 gives 0x800, half of
                // the 12 bit range. Control 0x47 combines pulse 0x40, ring 0x04, sync 0x02 and the
                // gate 0x01 that audioStart sets. 0x9A and 0xC3 pack attack 9, decay 10, sustain
                // 12 and release 3 as nibbles.
                Assert.Equal(new[] { 0xD6, 0x1C, 0x00, 0x08, 0x47, 0x9A, 0xC3 }, new[] { 7, 8, 9, 10, 11, 12, 13 }.Select(sid.RegisterRead));
                // Cutoff 0x5A3 splits into its low 3 bits, 0x03, and the rest shifted right by 3,
                // 0xB4. 0x72 is resonance 7 in the high nibble with filter bit 0x02 for voice 1.
                // 0x9F is volume 15 plus low-pass 0x10 and voice 3 off 0x80.
                Assert.Equal(new[] { 0x03, 0xB4, 0x72, 0x9F }, new[] { 0x15, 0x16, 0x17, 0x18 }.Select(sid.RegisterRead));
                // The getters read the same registers back and reassemble the values from them.
                Assert.Equal(0x1CD6, sid.audioGetFrequenceIndex(1));
                Assert.Equal(0x5A3, sid.audioGetCutoffFrequenceIndex());
                Assert.Equal(15, sid.audioGetVolume());
                Assert.Equal(enumSidFilterOsc.enumSidFilterOsc2, sid.audioGetFilterState());
                Assert.Equal(enumSidFilterType.enumSidFilterLowPass | enumSidFilterType.enumSidFilterVoice3Off, sid.audioGetFilterType());

                // the SID window's labels
                Assert.Equal(433, sid.audioDataToFrequence(0x1CD6));
                Assert.Equal(30, sid.audioDataToCutoffFrequence(0));
                // The cutoff scale runs from 30 at 0 to just under 12000 at the 11 bit maximum,
                // 2047.
                Assert.InRange(sid.audioDataToCutoffFrequence(2047), 11800, 12000);
                Assert.Equal(50f, sid.audioDataToPulseWidth(2048), 1);
                // Envelope times are looked up per nibble value: attack 0 and 15, decay 0 and 15,
                // and release 9.
                Assert.Equal(new[] { 2, 8000, 6, 24000, 750 }, new[] { sid.audioGetAttackTime(0), sid.audioGetAttackTime(15), sid.audioGetDecayTime(0), sid.audioGetDecayTime(15), sid.audioGetReleaseTime(9) });

                // the gated pulse reaches the oscillator buffer
                Assert.Contains(sid.getOscilatorBuffer(), sample => sample != 0);

                // Envelope indexes run from 0 to 15 and voices from 0 to 2; anything outside these
                // ranges throws ArgumentOutOfRangeException.
                Assert.Throws<ArgumentOutOfRangeException>(() => sid.audioGetAttackTime(16));
                Assert.Throws<ArgumentOutOfRangeException>(() => sid.audioGetReleaseTime(-1));
                Assert.Throws<ArgumentOutOfRangeException>(() => sid.audioSetFrequenceIndex(3, 100));
            }
        }

        /// <summary>
        /// The recorded frame is 504 pixels wide at 4 bytes each, stored row after row, so (x, y)
        /// starts at byte (y * 504 + x) * 4.
        /// </summary>
        static uint Pixel(Recorder recorder, int x, int y) { return (uint)Marshal.ReadInt32(recorder.LastBuffer, (y * 504 + x) * 4); }

        // a frame drawn after the changes, read with the clock stopped
        static void NextFrame(TestMachine machine, Recorder recorder)
        {
            int frames = recorder.Frames;
            machine.Clock.startSystemClock();
            // The test waits for two more frames rather than one, because the frame in progress
            // when the clock starts may have begun before the changes.
            Assert.True(Recorder.WaitFor(() => recorder.Frames > frames + 1));
            // Stopping the clock keeps new frames from replacing LastBuffer while the test reads
            // pixels from it.
            machine.Clock.stopSystemClock();
        }

        static int Lit(Recorder recorder)
        {
            int lit = 0;
            // Counts pure white pixels in the 170 by 8 strip that runs from (334, 254) to the
            // frame's right edge, where overlay 2 is drawn.
            for (int x = 334; x < 504; x++) for (int y = 254; y < 262; y++) if (Pixel(recorder, x, y) == 0xFFFFFFFF) lit++;
            return lit;
        }

        [Fact]
        public void OverlaysCharBitmapsScreenTraceAndRasterLineBreaks()
        {
            using (TestMachine machine = new TestMachine(false))
            {
                Computer c64 = machine.Computer;
                Recorder recorder = new Recorder();
                c64.setRenderer(recorder);
                c64.setCallback(recorder);
                machine.Clock.addSystem(c64);
                c64.startComputer();
                c64.writeMemory(0xD020, 2);
                c64.writeMemory(0xD021, 6);

                // Letters map to screen codes regardless of case, H to 8 and e to 5; characters
                // with no code, here { and ä, become the space, 32.
                Assert.Equal(new uint[] { 8, 5, 12, 12, 15, 32, 0, 27, 49, 29, 30, 31, 63, 32, 32 }, c64.stringToRomChar("Hello @[1]^_?{\u00e4"));
                byte[] rom = File.ReadAllBytes(Path.Combine(machine.Folder, "char.rom")), bitmap = new byte[8];
                Marshal.Copy(c64.getCharBitmap(300), bitmap, 0, 8);
                // getCharBitmap(300) points at the 8 bytes of glyph 300 in the character ROM, at
                // offset 300 * 8 = 2400.
                Assert.Equal(rom.Skip(300 * 8).Take(8), bitmap);

                // MainWindow's screenshot overlay reaches past the right edge: clipped there
                c64.addOverlay(2, 334, 254, 1, c64.stringToRomChar("WWW.EMULATOR-HOME.EXAMPLE"));
                // Overlay 1 draws X, screen code 24, at (127, 212).
                c64.addOverlay(1, 127, 212, 7, c64.stringToRomChar("X"));
                NextFrame(machine, recorder);
                // Bits of X's glyph are tested from bit 7 leftwards: each set bit must show one
                // colour and each clear bit the other. The clear value equals the border colour
                // that the BMP check below finds.
                for (int row = 0; row < 8; row++)
                    for (int bit = 0; bit < 8; bit++)
                        Assert.Equal((rom[24 * 8 + row] & (0x80 >> bit)) != 0 ? 0xFFB8C76Fu : 0xFF68372Bu, Pixel(recorder, 127 + bit, 212 + row));
                // Overlay 2's text starts 334 pixels in and is clipped at the right edge, but it
                // still lights pixels in the strip.
                Assert.True(Lit(recorder) > 0);
                // Moving overlay 1 to the origin and removing overlay 2 must clear both old
                // places; removing 9, which was never added, must not fail.
                c64.setOverlayPosition(1, 0, 0);
                c64.remOverlay(2);
                c64.remOverlay(9);
                NextFrame(machine, recorder);
                Assert.Equal(0, Lit(recorder));
                for (int bit = 0; bit < 8; bit++) Assert.Equal(0xFF68372Bu, Pixel(recorder, 127 + bit, 212));
                // The top left pixel of X now sits at (0, 0).
                Assert.Equal((rom[24 * 8] & 0x80) != 0 ? 0xFFB8C76Fu : 0xFF68372Bu, Pixel(recorder, 0, 0));

                // raster line break: the beam stops at the start of line 100; 400 is past the frame and never reached
                c64.enableScreenLineBreak(400, true);
                c64.enableScreenLineBreak(100, true);
                machine.Clock.startSystemClock();
                // The break is reported as a debug entry ending in "FCE2 Rasterline"; Debugs is
                // locked because callbacks can add to it while the test reads it.
                Assert.True(Recorder.WaitFor(() => { lock (recorder.Debugs) return recorder.Debugs.Exists(entry => entry.EndsWith("FCE2 Rasterline")); }));
                uint cycle = machine.Clock.getCurrentCycle();
                c64.enableScreenLineBreak(100, false);
                c64.run();
                Assert.True(Recorder.WaitFor(() => machine.Clock.getCurrentCycle() > cycle + 312 * 63 * 2));
                c64.disableScreenLineBreaks();
                Assert.Single(recorder.Debugs, entry => entry.EndsWith("Rasterline"));

                // screenshot: the next frame as a 24 bit BMP, its bottom row in the border colour
                string bmp = Path.Combine(machine.Folder, "frame.bmp");
                c64.saveNextFrame(bmp);
                // The file is complete at 54 header bytes plus 312 rows of 504 pixels at 3 bytes,
                // 54 + 471744 = 471798. Each row is 1512 bytes, a multiple of 4, so rows carry no
                // padding.
                Assert.True(Recorder.WaitFor(() => File.Exists(bmp) && new FileInfo(bmp).Length == 54 + 504 * 3 * 312));
                byte[] image = File.ReadAllBytes(bmp);
                Assert.Equal(new byte[] { (byte)'B', (byte)'M' }, image.Take(2));
                // BMP rows run bottom up and pixels are stored as blue, green, red, so the first
                // bytes after the header are the bottom left pixel, in the border colour.
                Assert.Equal(new byte[] { 0x2B, 0x37, 0x68 }, image.Skip(54).Take(3));
                c64.getTraceModules()[1].Level = TraceModule.TraceModuleLevel.Warning;   // a folder that doesn't exist: a warning, the machine goes on
                c64.saveNextFrame(Path.Combine(machine.Folder, "missing", "frame.bmp"));
                // A failed save is reported as a warning trace rather than as an exception.
                Assert.True(Recorder.WaitFor(() => { lock (recorder.Traces) return recorder.Traces.Exists(entry => entry.StartsWith("W C64 VIC Screenshot failed")); }));

                // screen trace: a break after each frame, its half cycle where the states show the CPU;
                // bad lines of $D011's Y scroll, video matrix reads from $D018 with their colour RAM
                Assert.Equal(0, c64.getScreenBufferStates()[0x33, 22].States);
                c64.enableScreenTrace(true);
                Assert.True(Recorder.WaitFor(() => { lock (recorder.Debugs) return recorder.Debugs.Exists(entry => entry.EndsWith("FCE2 Frame")); }));
                // The frame break leaves the recorder at the raster line and half cycle where the
                // machine stopped, and the state there shows the CPU at $FCE2.
                Assert.Equal("$FCE2", c64.getScreenBufferStates()[recorder.Rasterline, recorder.RasterCycle].CPU);
                c64.writeMemory(0xD011, 0x1B);
                c64.writeMemory(0xD018, 0x15);
                c64.writeMemory(0xDD00, 0x97);   // VIC bank 0, as the KERNAL sets it
                c64.writeMemory(0xD800 + 41, 0x0E);
                // The states form 312 rows, one per raster line, each with 130 entries.
                ScreenBufferState[,] states = c64.getScreenBufferStates();
                Assert.Equal(312 * 130, states.Length);
                Assert.Equal((long)ScreenBufferStateInfo.ReadyForNewBadline, states[0x30, 0].States);
                Assert.Equal((long)ScreenBufferStateInfo.BadLineCondition, states[0x3B, 22].States);
                Assert.Equal((long)ScreenBufferStateInfo.BadLineConditionTerminated, states[0x3B, 109].States);
                Assert.Equal(0, states[0x3C, 22].States);
                // At half cycle 2 * 15 + 1 of that line the VIC reads the video matrix at $0400 +
                // 41, row 1 column 1 of a 40 column screen placed at $0400 by $D018 = 0x15. The
                // read comes with the colour written to $D800 + 41.
                Assert.Equal(new[] { 0x0429 }, states[0x3B, 2 * 15 + 1].Data);
                Assert.Equal(new[] { 0x0E }, states[0x3B, 2 * 15 + 1].Colors);
            }
        }
    }
}

// Stand-in for the native Windows MIDI ports of the YACE engine: one loop-back in and out port (what is sent on the out port arrives
// on the in port); received bytes go to the computer's 6850 cartridge, or in SID mode their notes play the SID's oscillators.
using System;
using System.Collections.Generic;
using System.Threading;

namespace YACERuntime
{
    internal class CoreMidi
    {
        public const string InPort = "YACE MIDI Loop-back In", OutPort = "YACE MIDI Loop-back Out";
        public const int Sent = 1, Received = 2, Closed = 8;
        static CoreMidi s_receiver;
        public static readonly List<CoreMidi> All = new List<CoreMidi>();
        public ulong Handle, H6850;
        public CoreComputer Computer;
        public bool Sending;
        // channel config, osc 1-3 play channels, osc 1-3 control channels (-1 off, 0 all, 1-16), osc 1-3 transpose (semitones)
        public int[] Configuration = { -1, -1, -1, -1, -1, -1, -1, 0, 0, 0 };
        readonly int[] m_notes = { -1, -1, -1 };
        int m_state, m_lastState, m_status, m_data, m_count;
        bool m_wake, m_closed;

        public CoreMidi(ulong hComputer)
        {
            Computer = NativeMethods.computer(hComputer);
            Handle = Handles.Add(this);
            lock (All) All.Add(this);
        }

        public uint StartReceive(uint port)
        {
            if (port != 0) return 2;   // MMSYSERR_BADDEVICEID
            CoreMidi owner = Interlocked.CompareExchange(ref s_receiver, this, null);
            return owner == null || owner == this ? 0u : 4u;   // MMSYSERR_ALLOCATED
        }

        public void StopReceive()
        {
            Interlocked.CompareExchange(ref s_receiver, null, this);
            Event(0);
        }

        public void StopSend()
        {
            Sending = false;
            Event(0);
        }

        // a byte the computer's 6850 transmits goes out on the out port, to whoever receives on the in port
        public void Send(byte data)
        {
            if (!Sending) return;
            Event(Sent);
            CoreMidi receiver = s_receiver;
            if (receiver != null) receiver.Receive(data);
        }

        void Receive(byte data)
        {
            int channel = 0;
            if (data >= 0x80 && data < 0xF8)
            {
                m_status = data;
                m_count = 0;
                if (data < 0xF0) channel = (data & 0x0F) + 1;
            }
            else if (data < 0x80 && m_status >= 0x80 && m_status < 0xF0)
            {
                channel = (m_status & 0x0F) + 1;
                int kind = m_status & 0xF0;
                if (kind == 0xC0 || kind == 0xD0 || m_count == 1)
                {
                    if (H6850 == 0) Play(kind, channel, m_data, data);
                    m_count = 0;
                }
                else
                {
                    m_data = data;
                    m_count = 1;
                }
            }
            if (H6850 != 0) NativeMethods.injectMidiData(H6850, data);
            Event(Received | (channel << 8));
        }

        static bool Listens(int configured, int channel) { return configured == 0 || configured == channel; }

        // SID mode: notes on an oscillator's play channel set its frequency and gate; the modulation wheel on its control
        // channel its pulse width; the volume controller on the channel config channel the SID volume
        void Play(int kind, int channel, int data1, int data2)
        {
            for (int osc = 0; osc < 3; osc++)
            {
                int voice = 0xD400 + osc * 7;
                if (Listens(Configuration[1 + osc], channel) && (kind == 0x90 || kind == 0x80))
                {
                    if (kind == 0x90 && data2 > 0)
                    {
                        double hz = 440 * Math.Pow(2, (data1 + Configuration[7 + osc] - 69) / 12.0);
                        int value = Math.Min(0xFFFF, (int)(hz * 16777216 / Computer.Clock.Frequency));
                        Computer.Write(voice, value & 0xFF);
                        Computer.Write(voice + 1, value >> 8);
                        Computer.Write(voice + 4, Computer.Memory[voice + 4] | 1);
                        m_notes[osc] = data1;
                    }
                    else if (m_notes[osc] == data1)
                    {
                        Computer.Write(voice + 4, Computer.Memory[voice + 4] & 0xFE);
                        m_notes[osc] = -1;
                    }
                }
                if (Listens(Configuration[4 + osc], channel) && kind == 0xB0 && data1 == 1)
                {
                    Computer.Write(voice + 2, (data2 << 5) & 0xFF);
                    Computer.Write(voice + 3, data2 >> 3);
                }
            }
            if (Listens(Configuration[0], channel) && kind == 0xB0 && data1 == 7)
                Computer.Write(0xD418, (Computer.Memory[0xD418] & 0xF0) | (data2 >> 3));
        }

        void Event(int state)
        {
            lock (this)
            {
                m_state |= state;
                m_wake = true;
                Monitor.PulseAll(this);
            }
        }

        // blocks until something was sent or received, a port stopped, or (after activity) 100 ms passed so the lights go off
        public int WaitState()
        {
            lock (this)
            {
                while (!m_wake && !m_closed)
                    if (!Monitor.Wait(this, m_lastState != 0 ? 100 : Timeout.Infinite)) break;
                int state = m_closed ? Closed : m_state;
                m_state = 0;
                m_wake = false;
                m_lastState = state;
                return state;
            }
        }

        public void Delete()
        {
            lock (this)
            {
                m_closed = true;
                Monitor.PulseAll(this);
            }
            StopSend();
            StopReceive();
            lock (All) All.Remove(this);
            Handles.Remove(Handle);
        }
    }

    internal static unsafe partial class NativeMethods
    {
        static CoreMidi midi(ulong hMidi) { return Handles.Get<CoreMidi>(hMidi); }

        internal static ulong createMidi(ulong hComputer) { return new CoreMidi(hComputer).Handle; }
        internal static void deleteMidi(ulong hMidi) { midi(hMidi).Delete(); }
        /// <summary>
        /// Only the one loop-back port is listed in this stub, unlike the engine, which lists the
        /// Windows MIDI devices.
        /// </summary>
        internal static string[] getMidiInDevices() { return new[] { CoreMidi.InPort }; }
        internal static string[] getMidiOutDevices() { return new[] { CoreMidi.OutPort }; }
        internal static uint midiStartReceive(ulong hMidi, uint port) { return midi(hMidi).StartReceive(port); }
        internal static void midiStopReceive(ulong hMidi) { midi(hMidi).StopReceive(); }
        internal static uint midiStartSend(ulong hMidi, uint port)
        {
            if (port != 0) return 2;   // MMSYSERR_BADDEVICEID
            midi(hMidi).Sending = true;
            return 0;
        }
        internal static void midiStopSend(ulong hMidi) { midi(hMidi).StopSend(); }
        internal static void midiSet6850(ulong hMidi, ulong h6850) { midi(hMidi).H6850 = h6850; }
        internal static void midiSetConfiguration(ulong hMidi, int[] configuration) { midi(hMidi).Configuration = configuration; }
        internal static int midiWaitEventState(ulong hMidi) { return midi(hMidi).WaitState(); }

        // the 6850 transmits a byte: it goes out on the out port of the MIDI wrapper attached to that 6850
        internal static void midi6850Transmit(ulong h6850, byte data)
        {
            CoreMidi[] wrappers;
            lock (CoreMidi.All) wrappers = CoreMidi.All.ToArray();
            foreach (CoreMidi wrapper in wrappers)
                if (wrapper.H6850 == h6850) wrapper.Send(data);
        }
    }
}

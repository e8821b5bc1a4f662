// Stand-in for the YACE engine's expansion port devices and CIA1 input ports: the REU 1750 (its registers
// at $DF00, no RAM, no DMA), the MIDI 6850 cartridge's registers at $DE00, and the keyboard matrix, joysticks and 1351 buttons at $DC00/$DC01.
using System;
using System.Collections.Generic;

namespace YACERuntime
{
    internal class CoreREU
    {
        public ulong Handle;
        public readonly byte[] Registers = new byte[11];

        public CoreREU(int sizeKB)
        {
            Registers[0] = (byte)(sizeKB >= 256 ? 0x10 : 0);
            Handle = Handles.Add(this);
        }

        public int Read(int register)
        {
            return register > 10 ? 0xFF : Registers[register];
        }

        public void Write(CoreComputer computer, int register, int value)
        {
            // Writing the command register starts no transfer in this stub, unlike the 1750, which
            // copies data between its RAM and the C64's memory.
            if (register > 0 && register <= 10) Registers[register] = (byte)value;
        }
    }

    internal class CoreMIDI6850
    {
        public ulong Handle;
        public int Control, Status, Receive, Transmit, Frequency, Irq, ControlValue, Data;
        public readonly Queue<byte> Received = new Queue<byte>();

        public CoreMIDI6850() { Handle = Handles.Add(this); }

        // status: RDRF (bit 0) while received bytes wait, TDRE (bit 1) always, IRQ (bit 7) with RDRF and receive IRQ enabled
        public int Read(int offset)
        {
            lock (Received)
            {
                int rdrf = Received.Count > 0 ? 1 : 0;
                if (offset == Status) return rdrf | 0x02 | ((rdrf != 0 && (ControlValue & 0x80) != 0) ? 0x80 : 0);
                if (offset == Receive && rdrf != 0) Data = Received.Dequeue();
                return offset == Receive ? Data : -1;
            }
        }

        public void Write(int offset, int value)
        {
            if (offset == Transmit) NativeMethods.midi6850Transmit(Handle, (byte)value);
            if (offset != Control) return;
            ControlValue = value;
            if ((value & 3) == 3) lock (Received) Received.Clear();
        }
    }

    internal partial class CoreComputer
    {
        // a port's active low lines: joystick bits, the 1351's left button on fire and right button on up
        int PortBits(int port)
        {
            int joystick = Joysticks[port];
            return (joystick & 0x1F) | ((joystick & 0x20) != 0 ? 0x10 : 0) | ((joystick & 0x40) != 0 ? 0x01 : 0);
        }

        public override int Read(int address)
        {
            int value = base.Read(address);
            address &= 0xFFFF;
            if (address == 0xDC00) return value & ~PortBits(2);
            if (address == 0xDC01)
            {
                // The rows come straight from the last byte written to $DC00, ignoring the
                // direction register $DC02, unlike the CIA, where only lines set as outputs drive
                // a row low.
                int rows = ~(Memory[0xDC00] & ~PortBits(2)), columns = 0xFF;
                for (int row = 0; row < 8; row++)
                    if ((rows & (1 << row)) != 0) columns &= ~(int)KeyMatrix[row];
                return columns & ~PortBits(1);
            }
            if (address < 0xDE00 || address > 0xDFFF) return value;
            lock (PortDevices)
                foreach (ulong hDevice in PortDevices.Keys)
                {
                    CoreREU reu = Handles.Get<CoreREU>(hDevice);
                    CoreMIDI6850 midi = Handles.Get<CoreMIDI6850>(hDevice);
                    if (reu != null && address >= 0xDF00) return reu.Read(address & 0x1F);
                    int data = midi != null && address < 0xDE10 ? midi.Read(address & 0x0F) : -1;
                    if (data >= 0) return data;
                }
            return value;
        }

        public override void Write(int address, int value)
        {
            base.Write(address, value);
            address &= 0xFFFF;
            if (address < 0xDE00 || address > 0xDFFF) return;
            lock (PortDevices)
                foreach (ulong hDevice in PortDevices.Keys)
                {
                    CoreREU reu = Handles.Get<CoreREU>(hDevice);
                    CoreMIDI6850 midi = Handles.Get<CoreMIDI6850>(hDevice);
                    if (reu != null && address >= 0xDF00) reu.Write(this, address & 0x1F, value);
                    if (midi != null && address < 0xDE10) midi.Write(address & 0x0F, value);
                }
        }
    }

    internal static unsafe partial class NativeMethods
    {
        internal static void* createREU1750(ulong hSystem, int sizeKB) { return (void*)new CoreREU(sizeKB).Handle; }
        internal static void deleteREU1750(ulong hDevice) { Handles.Remove(hDevice); }
        internal static void* createMIDI6850(ulong hSystem, int baseAddress, int controlRegister, int statusRegister, int receiveRegister, int transmitRegister, int frequ, int irq)
        {
            CoreMIDI6850 midi = new CoreMIDI6850();
            setMIDI6850Register(midi.Handle, controlRegister, statusRegister, receiveRegister, transmitRegister, frequ, irq);
            return (void*)midi.Handle;
        }
        internal static void setMIDI6850Register(ulong hDevice, int controlRegister, int statusRegister, int receiveRegister, int transmitRegister, int frequ, int irq)
        {
            CoreMIDI6850 midi = Handles.Get<CoreMIDI6850>(hDevice);
            midi.Control = controlRegister; midi.Status = statusRegister; midi.Receive = receiveRegister; midi.Transmit = transmitRegister;
            midi.Frequency = frequ; midi.Irq = irq;
        }
        internal static void deleteMIDI6850(ulong hDevice) { Handles.Remove(hDevice); }

        // without a cartridge the byte has nowhere to go
        internal static void injectMidiData(ulong hDevice, byte data)
        {
            CoreMIDI6850 midi = Handles.Get<CoreMIDI6850>(hDevice);
            if (midi != null) lock (midi.Received) midi.Received.Enqueue(data);
        }
        internal static void insertPortDevice(ulong hSystem, int port, ulong hDevice)
        {
            Dictionary<ulong, int> devices = computer(hSystem).PortDevices;
            lock (devices) devices[hDevice] = port;
        }
        internal static void removePortDevice(ulong hSystem, int port)
        {
            Dictionary<ulong, int> devices = computer(hSystem).PortDevices;
            lock (devices) foreach (ulong hDevice in new List<ulong>(devices.Keys)) if (devices[hDevice] == port) devices.Remove(hDevice);
        }
    }
}

/*
 * Holds one snapshot of the emulated CPU's registers and status flags for an EmulationSystem. read
 * asks the native module for six ints through the system handle and unpacks them into the fields.
 * After that, the getters only return cached values until the next read.
 * EmulationSystem.getRegistersCPU reuses a single instance, so CreateCopy gives callers a snapshot
 * that the next read won't overwrite.
 */
using System.Runtime.InteropServices;
using YACERuntime;

namespace YACERuntime
{
public class CPURegisters
{
    private int m_regA;
    private int m_regX;
    private int m_regY;
    private int m_regSP;
    private int m_regPC;

    private bool m_flagC;
    private bool m_flagZ;
    private bool m_flagI;
    private bool m_flagD;
    private bool m_flagB;
    private bool m_flagV;
    private bool m_flagN;

    public CPURegisters()
    {
    }

    /// <summary>
    /// Copies every register and flag field into a new object; the copy has no link to the system
    /// and is never refreshed.
    /// </summary>
    public CPURegisters CreateCopy()
    {
        CPURegisters ret = new CPURegisters();
        ret.m_regA = this.m_regA;
        ret.m_regX = this.m_regX;
        ret.m_regY = this.m_regY;
        ret.m_regSP = this.m_regSP;
        ret.m_regPC = this.m_regPC;
        ret.m_flagC = this.m_flagC;
        ret.m_flagZ = this.m_flagZ;
        ret.m_flagI = this.m_flagI;
        ret.m_flagD = this.m_flagD;
        ret.m_flagB = this.m_flagB;
        ret.m_flagV = this.m_flagV;
        ret.m_flagN = this.m_flagN;
        return ret;
    }

    public unsafe void read(EmulationSystem system)
    {
        ulong hSystem = (ulong)system.getSystemHandle().ToInt64();
        // Slots 0 to 4 of this stack buffer are copied to A, X, Y, SP and PC, and slot 5 holds all
        // flags packed as bits; the buffer exists only for this call.
        int* pRegisters = stackalloc int[6];
        Module1.getRegistersCPU(hSystem, pRegisters);
        m_regA = pRegisters[0];
        m_regX = pRegisters[1];
        m_regY = pRegisters[2];
        m_regSP = pRegisters[3];
        m_regPC = pRegisters[4];
        // Each flag is one bit of slot 5; for example 0x83 sets C, Z and N and clears the rest.
        // Bit 0x20 is not mapped to any flag.
        m_flagC = (pRegisters[5] & 0x01) != 0;
        m_flagZ = (pRegisters[5] & 0x02) != 0;
        m_flagI = (pRegisters[5] & 0x04) != 0;
        m_flagD = (pRegisters[5] & 0x08) != 0;
        m_flagB = (pRegisters[5] & 0x10) != 0;
        m_flagV = (pRegisters[5] & 0x40) != 0;
        m_flagN = (pRegisters[5] & 0x80) != 0;
    }

    public int RegA { get { return m_regA; } }
    public int RegX { get { return m_regX; } }
    public int RegY { get { return m_regY; } }
    public int RegSP { get { return m_regSP; } }
    public int RegPC { get { return m_regPC; } }
    public bool FlagC { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagC; } }
    public bool FlagZ { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagZ; } }
    public bool FlagI { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagI; } }
    public bool FlagD { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagD; } }
    public bool FlagB { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagB; } }
    public bool FlagV { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagV; } }
    public bool FlagN { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_flagN; } }
}
} // namespace YACERuntime

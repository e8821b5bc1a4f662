/*
 * Owns a native clock handle that drives emulated systems. The constructor creates the clock, and
 * addSystem and remSystem attach or detach EmulationSystem handles. The start, stop, speed, NTSC
 * and cycle methods forward to the native module with that handle. Dispose deletes the clock and
 * zeroes the handle; Dispose(false) does nothing and no finalizer is declared, so the clock is
 * released only by an explicit Dispose.
 */
using System;
using System.Runtime.InteropServices;
using YACERuntime;

namespace YACERuntime
{
    public class Clock : IDisposable
    {
        
        private System.IntPtr m_clockHandle;

        public unsafe Clock()
        {
            m_clockHandle = new System.IntPtr( (long)Module1.createSystemClock() );
        }

        public System.IntPtr getSystemHandle()
        {
           return m_clockHandle;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
        {
            if (disposing) {
                destroy();
            }
        }
        private void destroy()
        {
            Module1.deleteSystemClock((ulong)m_clockHandle.ToInt64());
            // Zeroing the handle means any later call passes 0 rather than the deleted clock's
            // value.
            m_clockHandle = System.IntPtr.Zero;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public void startSystemClock()
        {
            Module1.startSystemClock((ulong)m_clockHandle.ToInt64());
        }

        public void stopSystemClock()
        {
            Module1.stopSystemClock((ulong)m_clockHandle.ToInt64());
        }

        public void addSystem(EmulationSystem system)
        {
            // Both handles are widened to ulong; the system's handle is IntPtr.Zero until its
            // owner sets it, and is then passed as 0.
            Module1.addSystemClock((ulong)m_clockHandle.ToInt64(), (ulong)system.getSystemHandle().ToInt64());
        }

        public void remSystem(EmulationSystem system)
        {
            Module1.remSystemClock((ulong)m_clockHandle.ToInt64(), (ulong)system.getSystemHandle().ToInt64());
        }

        public void setSpeed(float speed)
        {
            ulong hSystem = (ulong)m_clockHandle.ToInt64();
            Module1.setSpeed(hSystem, speed);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isNTSC()
        {
           ulong hSystem = (ulong)m_clockHandle.ToInt64();
           // The native result is an int, and any nonzero value counts as NTSC.
           return Module1.isNTSC(hSystem) != 0;
        }

        public void setNTSC(Computer computer, DiscDrive[] discDrives, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool ntsc)
        {
            // The flag reaches the native side as 1 or 0.
            Module1.setNTSC((ulong)m_clockHandle.ToInt64(), ntsc ? 1 : 0);
        }

        public uint getCurrentCycle()
        {
            return Module1.getCurrentCycle((ulong)m_clockHandle.ToInt64());
        }

        public void setBreakCycle(uint cycle)
        {
            Module1.setBreakCycle((ulong)m_clockHandle.ToInt64(), cycle);
        }
    }
} // namespace YACERuntime

using System;
using System.Runtime.InteropServices;
using YACERuntime;

namespace YACERuntime
{
public class Configuration : IDisposable
{
    private ulong m_hConfiguration;

    public unsafe System.IntPtr getSystemHandle()
    {
        return new System.IntPtr((long)m_hConfiguration);
    }

    public Configuration(ulong hConfigurationContext)
    {
        m_hConfiguration = hConfigurationContext;
    }

    private void destroy()
    {
        Module1.writeConfiguration(m_hConfiguration);
    }

    public void save()
    {
        Module1.writeConfiguration(m_hConfiguration);
    }

    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool A_0)
    {
        if (A_0) {
            destroy();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
} // namespace YACERuntime

/*
 * Wraps a native configuration handle that is either opened from a file or obtained as a named
 * child context of another configuration. Values travel as strings, and the int and bool helpers
 * format and parse them, returning null when a stored value doesn't parse. Disposing writes the
 * configuration through the same native call as save.
 */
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

    public Configuration(string file)
    {
        m_hConfiguration = Module1.openConfiguration(file);
    }

    public Configuration getContext(string name)
    {
        ulong hContext = Module1.getConfigurationContext(m_hConfiguration, name, 0);
        // A zero handle means there is no such context, so null is returned. createContext differs
        // only in passing 1 instead of 0, and it wraps whatever handle comes back without checking
        // it.
        return hContext == 0 ? null : new Configuration(hContext);
    }

    public Configuration createContext(string name)
    {
        return new Configuration(Module1.getConfigurationContext(m_hConfiguration, name, 1));
    }

    public string readString(string key)
    {
        return Module1.readConfigurationValue(m_hConfiguration, key);
    }

    public int? readInt(string key)
    {
        int value;
        // Integer style with the invariant culture accepts an optional sign and surrounding
        // whitespace; "42" gives 42, while "4.2" or an empty or null string gives null.
        return int.TryParse(readString(key), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : (int?)null;
    }

    public bool? readBool(string key)
    {
        bool value;
        // bool.TryParse ignores case, so the "True" or "False" written by writeBool reads back;
        // anything else yields null.
        return bool.TryParse(readString(key), out value) ? value : (bool?)null;
    }

    public void writeString(string key, string value)
    {
        Module1.writeConfigurationValue(m_hConfiguration, key, value ?? "");
    }

    public void writeInt(string key, int value)
    {
        Module1.writeConfigurationValue(m_hConfiguration, key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public void writeBool(string key, bool value)
    {
        Module1.writeConfigurationValue(m_hConfiguration, key, value.ToString());
    }

    private void destroy()
    {
        Module1.writeConfiguration(m_hConfiguration);
    }

    public void save()
    {
        Module1.writeConfiguration(m_hConfiguration);
    }

    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
    {
        if (disposing) {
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

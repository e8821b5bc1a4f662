using System.Collections.Generic;
using System.IO;
using YACERuntime;

namespace YACERuntime
{
    internal static unsafe partial class NativeMethods
    {
        // a .y3d preset holds the 3D view settings (the keys and contexts of the 3D/Views context) in the configuration file format
        internal static void savePreset3D(ulong hViews, string file)
        {
            ConfigurationNode preset = new ConfigurationNode { File = file };
            copyViews(Handles.Get<ConfigurationNode>(hViews), preset);
            preset.Save();
        }

        internal static int loadPreset3D(ulong hViews, string file)
        {
            if (!File.Exists(file)) return -1;
            ConfigurationNode preset = new ConfigurationNode { File = file };
            preset.Load();
            copyViews(preset, Handles.Get<ConfigurationNode>(hViews));
            return 0;
        }

        // the settings of 'to' become those of 'from'; its contexts stay (their handles are held), emptied when 'from' has none
        static void copyViews(ConfigurationNode from, ConfigurationNode to)
        {
            to.Values.Clear();
            foreach (KeyValuePair<string, string> value in from.Values) to.Values[value.Key] = value.Value;
            foreach (KeyValuePair<string, ConfigurationNode> context in to.Contexts)
                if (!from.Contexts.ContainsKey(context.Key)) copyViews(new ConfigurationNode(), context.Value);
            foreach (KeyValuePair<string, ConfigurationNode> context in from.Contexts)
                copyViews(context.Value, to.Context(context.Key, true));
        }
    }
}

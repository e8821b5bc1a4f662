/*
 * Keeps settings as a tree of nodes, each holding string key/value pairs and named child contexts,
 * and hands nodes to callers as ulong handles from Handles. openConfiguration creates a root tied
 * to a file and loads it when the file exists. getConfigurationContext walks down from a node, and
 * the value functions read or write a single node. writeConfiguration saves the whole tree from
 * the root of any node. The file is a run of "[path]" headers, each followed by key=value lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using YACERuntime;

namespace YACERuntime
{
    // a configuration context: typed keys and nested contexts; the root knows its file
    internal class ConfigurationNode
    {
        /// <summary>
        /// Set only on a root; Save and Load use it as is, and writeConfiguration skips saving when
        /// it is null or empty.
        /// </summary>
        public string File;
        public ConfigurationNode Parent;
        /// <summary>
        /// 0 means no handle has been registered yet; handleOf fills it once, so a node always maps
        /// to the same handle.
        /// </summary>
        public ulong Handle;
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public readonly Dictionary<string, ConfigurationNode> Contexts = new Dictionary<string, ConfigurationNode>();

        public ConfigurationNode Root { get { return Parent == null ? this : Parent.Root; } }

        public ConfigurationNode Context(string name, bool create)
        {
            // When the name is missing and create is false, node keeps its default null and null
            // is returned, which handleOf turns into handle 0.
            if (!Contexts.TryGetValue(name, out ConfigurationNode node) && create)
            {
                node = new ConfigurationNode { Parent = this };
                Contexts[name] = node;
            }
            return node;
        }

        static string Escape(string text)
        {
            // Backslashes are doubled first so the backslashes added for \r and \n are not doubled
            // again; a value with a real line break becomes "a\nb" on one line.
            return text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                // Any escaped character other than n or r stands for itself, so "\\" gives one
                // backslash; a lone backslash at the end is copied unchanged.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char c = text[++i];
                    result.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else result.Append(text[i]);
            }
            return result.ToString();
        }

        // [path/of/context] sections with key=value lines
        void Write(TextWriter writer, string path)
        {
            // The root writes "[]", a child "a" writes "[/a]" and its child "b" writes "[/a/b]".
            writer.WriteLine("[" + path + "]");
            foreach (KeyValuePair<string, string> value in Values)
                writer.WriteLine(Escape(value.Key).Replace("=", "\\=") + "=" + Escape(value.Value));
            foreach (KeyValuePair<string, ConfigurationNode> context in Contexts)
                context.Value.Write(writer, path + "/" + context.Key.Replace("/", "\\/"));
        }

        public void Save()
        {
            // Replaces the whole file, written as UTF-8.
            using (StreamWriter writer = new StreamWriter(File, false, Encoding.UTF8))
                Write(writer, "");
        }

        public void Load()
        {
            // Lines before the first header belong to this node.
            ConfigurationNode node = this;
            foreach (string line in System.IO.File.ReadAllLines(File, Encoding.UTF8))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Each header is resolved again from this node; the empty segment before the
                    // leading '/' is skipped and missing contexts are created.
                    node = this;
                    foreach (string name in System.Text.RegularExpressions.Regex.Split(line.Substring(1, line.Length - 2), @"(?<!\\)/"))
                        if (name.Length > 0) node = node.Context(name.Replace("\\/", "/"), true);
                    continue;
                }
                int split = line.IndexOf('=');
                while (split > 0 && line[split - 1] == '\\') split = line.IndexOf('=', split + 1);
                // Lines with no '=' or starting with '=' are ignored, and a repeated key keeps its
                // last value.
                if (split > 0) node.Values[Unescape(line.Substring(0, split).Replace("\\=", "="))] = Unescape(line.Substring(split + 1));
            }
        }
    }
}

internal partial class Module1
{
    static ConfigurationNode configuration(ulong hConfiguration)
    {
        return Handles.Get<ConfigurationNode>(hConfiguration);
    }

    static ulong handleOf(ConfigurationNode node)
    {
        if (node != null && node.Handle == 0) node.Handle = Handles.Add(node);
        return node == null ? 0 : node.Handle;
    }

    internal static ulong openConfiguration(string file)
    {
        ConfigurationNode root = new ConfigurationNode { File = file };
        // A missing file leaves an empty root that still remembers its path, so a later
        // writeConfiguration creates the file.
        if (File.Exists(file)) root.Load();
        return handleOf(root);
    }

    internal static ulong getConfigurationContext(ulong hConfiguration, string name, int create)
    {
        // With create 0 and no such context, the result is handle 0.
        return handleOf(configuration(hConfiguration).Context(name, create != 0));
    }

    internal static string readConfigurationValue(ulong hConfiguration, string key)
    {
        // An absent key gives null, not an empty string.
        return configuration(hConfiguration).Values.TryGetValue(key, out string value) ? value : null;
    }

    internal static void writeConfigurationValue(ulong hConfiguration, string key, string value)
    {
        configuration(hConfiguration).Values[key] = value;
    }

    internal static void writeConfiguration(ulong hConfiguration)
    {
        // Any node's handle saves the whole tree it belongs to.
        ConfigurationNode root = configuration(hConfiguration).Root;
        if (!string.IsNullOrEmpty(root.File)) root.Save();
    }
}

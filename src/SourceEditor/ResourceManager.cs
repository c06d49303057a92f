namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The editor's images and code snippets. Snippets come from snippet folders (named by file
    /// name), from the host's strings (named by their first line) and from the built-in folder
    /// embedded in the assembly.
    /// </summary>
    internal sealed class ResourceManager
    {
        private const string BuiltInFolder = "Snippets/";
        private readonly Dictionary<string, string> folderSnippets = new Dictionary<string, string>();
        private Dictionary<string, string> hostSnippets = new Dictionary<string, string>();

        /// <summary>Each image's pixels, copied from the native image.</summary>
        internal Dictionary<string, byte[]> Images { get; } = new Dictionary<string, byte[]>();

        /// <summary>Every snippet by name; the host's strings win over a folder's file of the same name.</summary>
        internal Dictionary<string, string> CodeSnippets => folderSnippets.Concat(hostSnippets).GroupBy(snippet => snippet.Key).ToDictionary(group => group.Key, group => group.Last().Value);

        /// <summary>Copies width x height pixels of depth bits, so the native image can be freed.</summary>
        internal void SetImageResource(string name, int width, int height, int depth, IntPtr image)
        {
            byte[] pixels = new byte[(width * depth + 7) / 8 * height];
            Marshal.Copy(image, pixels, 0, pixels.Length);
            Images[name] = pixels;
        }

        internal void AddCodeSnippetFolder(string folder)
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                folderSnippets[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
            }
        }

        /// <summary>Each string is one snippet: its first line names it, the rest is its text. They replace the earlier ones.</summary>
        internal void SetCodeSnippets(List<string> snippets)
        {
            hostSnippets = new Dictionary<string, string>();
            foreach (string snippet in snippets)
            {
                string[] parts = snippet.Split(new[] { '\n' }, 2);
                hostSnippets[parts[0].TrimEnd('\r')] = parts.Length > 1 ? parts[1] : string.Empty;
            }
        }

        internal void ResetCodeSnippets()
        {
            folderSnippets.Clear();
            hostSnippets.Clear();
        }

        internal void LoadCodeSnippetFolderFromResources()
        {
            Assembly assembly = typeof(ResourceManager).Assembly;
            foreach (string resource in assembly.GetManifestResourceNames().Where(name => name.StartsWith(BuiltInFolder)))
            {
                using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                {
                    folderSnippets[Path.GetFileNameWithoutExtension(resource.Substring(BuiltInFolder.Length))] = reader.ReadToEnd();
                }
            }
        }
    }
}

namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;

    /// <summary>The editor's images and code snippets. Its jobs come with a later issue.</summary>
    internal sealed class ResourceManager
    {
        internal void SetImageResource(string name, int width, int height, int depth, IntPtr image) => throw new NotImplementedException();
        internal void AddCodeSnippetFolder(string folder) => throw new NotImplementedException();
        internal void SetCodeSnippets(List<string> snippets) => throw new NotImplementedException();
        internal void ResetCodeSnippets() => throw new NotImplementedException();
        internal void LoadCodeSnippetFolderFromResources() => throw new NotImplementedException();
    }
}

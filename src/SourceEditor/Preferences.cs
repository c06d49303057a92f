namespace NationalInstruments.CVI.SourceEditor
{
    using System;

    /// <summary>The editor's named preferences and highlighting styles. Its jobs come with a later issue.</summary>
    internal sealed class Preferences
    {
        internal void SetEditorPreference(string name, object value) => throw new NotImplementedException();
        internal T GetEditorPreference<T>(string name) => throw new NotImplementedException();
        internal void SetPrintingPreference(string name, object value) => throw new NotImplementedException();
        internal void SetHighlightingStyleForeground(string styleName, int color, bool isDefault) => throw new NotImplementedException();
        internal void SetHighlightingStyleBackground(string styleName, int color, bool isDefault) => throw new NotImplementedException();
        internal void SetHighlightingStyleBorderColor(string styleName, int color, bool isDefault) => throw new NotImplementedException();
        internal void SetHighlightingStyleFontFamilyName(string styleName, string fontFamilyName) => throw new NotImplementedException();
        internal void SetHighlightingStyleFontSize(string styleName, int fontSize) => throw new NotImplementedException();
    }
}

namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The editor's named preferences, read back converted to the type asked for (unset: that type's
    /// default), the printing preferences, and the highlighting styles, one a name, made on first use.
    /// </summary>
    internal sealed class Preferences
    {
        private readonly Dictionary<string, object> editorPreferences = new Dictionary<string, object>();

        internal Dictionary<string, object> PrintingPreferences { get; } = new Dictionary<string, object>();

        internal Dictionary<string, HighlightingStyle> HighlightingStyles { get; } = new Dictionary<string, HighlightingStyle>();

        internal void SetEditorPreference(string name, object value)
        {
            editorPreferences[name] = value;
        }

        internal T GetEditorPreference<T>(string name)
        {
            return editorPreferences.TryGetValue(name, out object value) ? (T) Convert.ChangeType(value, typeof(T)) : default(T);
        }

        internal void SetPrintingPreference(string name, object value)
        {
            PrintingPreferences[name] = value;
        }

        /// <summary>isDefault puts the style's colour back to its default, null.</summary>
        internal void SetHighlightingStyleForeground(string styleName, int color, bool isDefault)
        {
            Style(styleName).Foreground = isDefault ? (int?) null : color;
        }

        internal void SetHighlightingStyleBackground(string styleName, int color, bool isDefault)
        {
            Style(styleName).Background = isDefault ? (int?) null : color;
        }

        internal void SetHighlightingStyleBorderColor(string styleName, int color, bool isDefault)
        {
            Style(styleName).BorderColor = isDefault ? (int?) null : color;
        }

        internal void SetHighlightingStyleFontFamilyName(string styleName, string fontFamilyName)
        {
            Style(styleName).FontFamilyName = fontFamilyName;
        }

        internal void SetHighlightingStyleFontSize(string styleName, int fontSize)
        {
            Style(styleName).FontSize = fontSize;
        }

        private HighlightingStyle Style(string name)
        {
            if (!HighlightingStyles.TryGetValue(name, out HighlightingStyle style))
            {
                style = HighlightingStyles[name] = new HighlightingStyle();
            }
            return style;
        }

        /// <summary>A style's colours as the host gives them, ARGB ints kept as they are (nothing turns them into WPF colours here); null is the default.</summary>
        internal sealed class HighlightingStyle
        {
            internal int? Foreground;
            internal int? Background;
            internal int? BorderColor;
            internal string FontFamilyName;
            internal int? FontSize;
        }
    }
}

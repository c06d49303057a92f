// Stand-in for the third-party editor control's view and for the clipboard: a written replacement,
// not the control. It draws nothing; it keeps what a view shows and the metrics it would draw with.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    using System.Collections.Generic;

    /// <summary>A view of the editor.</summary>
    public interface IEditorView
    {
    }

    /// <summary>The renderer's stand-in: one view's selection, scroll position and fixed metrics.</summary>
    public sealed class EditorView : IEditorView
    {
        /// <summary>A character cell at zoom 1, in pixels.</summary>
        public const double CharacterWidth = 8;
        public const double LineHeight = 16;
        public const double GlyphMarginWidth = 40;

        /// <summary>The editor area that the views share, in pixels.</summary>
        public const double AreaHeight = 480;

        /// <summary>Document offsets: where the selection begins, and its end, where the caret is.</summary>
        public int SelectionAnchor;
        public int Caret;
        public bool BlockSelection;
        public bool InactiveSelection;
        public int FirstVisibleLine;
        public bool IsVisible = true;

        /// <summary>How many times each margin was redrawn, by name.</summary>
        public readonly Dictionary<string, int> MarginRefreshes = new Dictionary<string, int>();

        public void RefreshMargin(string margin)
        {
            MarginRefreshes.TryGetValue(margin, out int count);
            MarginRefreshes[margin] = count + 1;
        }
    }

    /// <summary>The clipboard's stand-in: one text for the whole process.</summary>
    public static class Clipboard
    {
        public static string Text = string.Empty;
    }
}

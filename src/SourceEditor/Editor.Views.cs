namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using ActiproSoftware.Text;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    /// Selection, views, zoom, scrolling and edit actions. Each view keeps its selection as document
    /// offsets, which move with the text through every change. Top always exists; Bottom while the
    /// editor area is split.
    /// </summary>
    internal sealed partial class Editor
    {
        private const double ZoomIncrement = 0.25;
        private const int LinesPerWheelUnit = 3;
        internal EditorView[] Views { get; } = { new EditorView(), new EditorView() };
        private readonly EditorView[] savedSelections = new EditorView[2];
        private ViewPlacement activeView;

        /// <summary>The WPF element that CreateView made, kept as an object so that Editor loads under Mono.</summary>
        private object visual;

        /// <summary>The Top view's share of the editor area's height; Bottom exists while it is between 0 and 100.</summary>
        internal double SplitPercentage { get; set; } = 100;

        internal double ZoomLevel { get; set; } = 1;

        private EditorView ActiveView => Views[(int) activeView];

        private TextPosition CaretPosition => Snapshot.OffsetToPosition(ActiveView.Caret);

        /// <summary>A line's height at the zoom level, in pixels.</summary>
        private double LineHeight => EditorView.LineHeight * ZoomLevel;

        internal void SetSelection(TextPositionRange range, SelectionType selectionType, SelectedTextColoring coloring, ViewPlacement placement)
        {
            SetSelection(range, selectionType, coloring, Views[(int) placement]);
        }

        /// <summary>A null view is the active one.</summary>
        internal void SetSelection(TextPositionRange range, SelectionType selectionType, SelectedTextColoring coloring, IEditorView view)
        {
            EditorView target = (EditorView) view ?? ActiveView;
            target.SelectionAnchor = Snapshot.PositionToOffset(range.StartPosition);
            target.Caret = Snapshot.PositionToOffset(range.EndPosition);
            target.BlockSelection = selectionType == SelectionType.Block;
            target.InactiveSelection = coloring == SelectedTextColoring.Inactive;
        }

        /// <summary>Keeps the view's selection and scroll position, one saved state a view.</summary>
        internal void CaptureSelectionState(ViewPlacement placement)
        {
            savedSelections[(int) placement] = CopySelectionState(Views[(int) placement], new EditorView());
        }

        internal void RestoreSelectionState(ViewPlacement placement)
        {
            if (savedSelections[(int) placement] != null)
            {
                CopySelectionState(savedSelections[(int) placement], Views[(int) placement]);
            }
        }

        internal void DiscardSelectionState(ViewPlacement placement)
        {
            savedSelections[(int) placement] = null;
        }

        /// <summary>The part of the view's selection on the line; an empty range at the line's start when none.</summary>
        internal TextPositionRange GetSelectionPositionRangeForLine(ViewPlacement placement, int line)
        {
            TextSnapshotLine text = Lines[line];
            foreach (TextRange range in SelectedRanges(Views[(int) placement]))
            {
                int start = Math.Max(range.StartOffset, text.StartOffset);
                int end = Math.Min(range.EndOffset, text.EndOffset);
                if (start < end)
                {
                    return new TextPositionRange(line, start - text.StartOffset, line, end - text.StartOffset);
                }
            }
            return new TextPositionRange(line, 0, line, 0);
        }

        /// <summary>The active view's selected text; a block's lines are joined with \r\n.</summary>
        internal string GetSelectedText()
        {
            string text = Snapshot.GetText(LineTerminator.Newline);
            return string.Join("\n", SelectedRanges(ActiveView).Select(range => text.Substring(range.StartOffset, range.EndOffset - range.StartOffset))).Replace("\n", "\r\n");
        }

        internal void ReplaceSelectedText(string text)
        {
            if (!ReadOnly)
            {
                ReplaceSelection(ActiveView, text, null);
            }
        }

        /// <summary>A change of view closes the prototype session when PrototypeCloseOnLostFocus is set.</summary>
        internal void SetActiveView(ViewPlacement placement)
        {
            if (placement != activeView && PrototypeCloseOnLostFocus)
            {
                CloseFunctionPrototype();
            }
            activeView = placement;
        }

        internal bool IsViewPlacementExistent(ViewPlacement placement)
        {
            return placement == ViewPlacement.Top || (SplitPercentage > 0 && SplitPercentage < 100);
        }

        /// <summary>The start of the view's first visible line.</summary>
        internal TextPosition GetFirstVisiblePositionInView(ViewPlacement placement)
        {
            return new TextPosition(Views[(int) placement].FirstVisibleLine, 0, false);
        }

        /// <summary>The end of the view's last visible line, partly shown lines included.</summary>
        internal TextPosition GetLastVisiblePositionInView(ViewPlacement placement)
        {
            int line = Math.Min(Views[(int) placement].FirstVisibleLine + VisibleLineCount(placement) - 1, Lines.Count - 1);
            return new TextPosition(line, Lines[line].Text.Length, false);
        }

        internal void SetVisibility(bool visible)
        {
            foreach (EditorView view in Views)
            {
                view.IsVisible = visible;
            }
        }

        internal void ZoomInByDefaultIncrement()
        {
            ZoomLevel += ZoomIncrement;
        }

        /// <summary>A step down, unless that would reach 0.</summary>
        internal void ZoomOutByDefaultIncrement()
        {
            if (ZoomLevel > ZoomIncrement)
            {
                ZoomLevel -= ZoomIncrement;
            }
        }

        /// <summary>The least scroll of the active view that shows the caret's line.</summary>
        internal void ScrollToCaret()
        {
            ScrollToLine(CaretPosition.Line);
        }

        /// <summary>Three lines a unit, positive up, kept within the document.</summary>
        internal void ScrollVerticallyByMouseWheelUnits(int units)
        {
            ActiveView.FirstVisibleLine = Math.Max(0, Math.Min(Lines.Count - 1, ActiveView.FirstVisibleLine - units * LinesPerWheelUnit));
        }

        /// <summary>The caret in the active view, in pixels.</summary>
        internal System.Windows.Rect GetCaretRect()
        {
            TextPosition caret = CaretPosition;
            return new System.Windows.Rect(EditorView.GlyphMarginWidth + caret.Character * EditorView.CharacterWidth * ZoomLevel, (caret.Line - ActiveView.FirstVisibleLine) * LineHeight, 1, LineHeight);
        }

        /// <summary>
        /// Margin left of the text, Text, or None below the last line, with the nearest position;
        /// exact when on a character. The point is relative to the active view, or to the editor area,
        /// where it hits the view under it.
        /// </summary>
        internal SourceLocationType GetHitTestResult(bool relativeToView, int x, int y, out TextPosition position, out bool exact)
        {
            ViewPlacement placement = relativeToView ? activeView
                : IsViewPlacementExistent(ViewPlacement.Bottom) && y >= ViewHeight(ViewPlacement.Top) ? ViewPlacement.Bottom : ViewPlacement.Top;
            double top = relativeToView || placement == ViewPlacement.Top ? 0 : ViewHeight(ViewPlacement.Top);
            int line = Views[(int) placement].FirstVisibleLine + (int) Math.Floor((y - top) / LineHeight);
            double column = (x - EditorView.GlyphMarginWidth) / (EditorView.CharacterWidth * ZoomLevel);
            exact = false;
            if (line >= Lines.Count)
            {
                position = Snapshot.OffsetToPosition(Snapshot.Length);
                return SourceLocationType.None;
            }
            int length = Lines[line].Text.Length;
            position = new TextPosition(line, column < 0 ? 0 : Math.Min((int) (column + 0.5), length), false);
            if (column < 0)
            {
                return SourceLocationType.Margin;
            }
            exact = column < length;
            return SourceLocationType.Text;
        }

        /// <summary>Runs an edit action in the active view as a change of its type; other names do nothing.</summary>
        internal void ExecuteEditActionCommand(string command)
        {
            EditorView view = ActiveView;
            bool selected = view.SelectionAnchor != view.Caret;
            if (ReadOnly)
            {
                return;
            }
            switch (command)
            {
                case "Cut":
                    if (selected)
                    {
                        Clipboard.Text = GetSelectedText();
                        ReplaceSelection(view, string.Empty, TextChangeTypes.Cut);
                    }
                    break;
                case "Paste":
                    ReplaceSelection(view, Clipboard.Text, TextChangeTypes.Paste);
                    break;
                case "Enter":
                    ReplaceSelection(view, "\n", TextChangeTypes.Enter);
                    break;
                case "Delete":
                    if (selected || view.Caret < Snapshot.Length)
                    {
                        ReplaceSelection(view, string.Empty, TextChangeTypes.Delete, selected ? 0 : 1);
                    }
                    break;
                case "Backspace":
                    if (selected || view.Caret > 0)
                    {
                        ReplaceSelection(view, string.Empty, TextChangeTypes.Backspace, selected ? 0 : -1);
                    }
                    break;
                case "Indent":
                case "Outdent":
                    Change(command == "Indent" ? TextChangeTypes.Indent : TextChangeTypes.Outdent, () =>
                    {
                        foreach (int line in SelectedLines(view))
                        {
                            if (command == "Indent")
                            {
                                Replace(Lines[line].StartOffset, 0, "\t");
                            }
                            else if (Lines[line].Text.StartsWith("\t"))
                            {
                                Replace(Lines[line].StartOffset, 1, string.Empty);
                            }
                        }
                    });
                    break;
                case "OpenLine":
                    int below = SelectedLines(view).Last();
                    Replace(Lines[below].EndOffset, 0, "\n", TextChangeTypes.OpenLine);
                    view.SelectionAnchor = view.Caret = Lines[below + 1].StartOffset;
                    break;
            }
        }

        /// <summary>Keeps the handlers for change notifications and returns a plain WPF element showing the text.</summary>
        internal System.Windows.Media.Visual CreateView(EditorEventHandlers handlers)
        {
            Handlers = handlers;
            System.Windows.Controls.TextBlock block = new System.Windows.Controls.TextBlock { Text = GetText() };
            visual = block;
            return block;
        }

        internal void DestroyView()
        {
            Handlers = null;
            visual = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowText()
        {
            ((System.Windows.Controls.TextBlock) visual).Text = GetText();
        }

        private static EditorView CopySelectionState(EditorView from, EditorView to)
        {
            to.SelectionAnchor = from.SelectionAnchor;
            to.Caret = from.Caret;
            to.BlockSelection = from.BlockSelection;
            to.InactiveSelection = from.InactiveSelection;
            to.FirstVisibleLine = from.FirstVisibleLine;
            return to;
        }

        private IEnumerable<int> SelectedLines(EditorView view)
        {
            int anchor = Snapshot.OffsetToPosition(view.SelectionAnchor).Line;
            int caret = Snapshot.OffsetToPosition(view.Caret).Line;
            return Enumerable.Range(Math.Min(anchor, caret), Math.Abs(anchor - caret) + 1);
        }

        /// <summary>The selected offsets: one range for a stream selection, one a line for a block.</summary>
        private List<TextRange> SelectedRanges(EditorView view)
        {
            if (!view.BlockSelection)
            {
                return new List<TextRange> { new TextRange(Math.Min(view.SelectionAnchor, view.Caret), Math.Max(view.SelectionAnchor, view.Caret)) };
            }
            int anchor = Snapshot.OffsetToPosition(view.SelectionAnchor).Character;
            int caret = Snapshot.OffsetToPosition(view.Caret).Character;
            return SelectedLines(view).Select(line => new TextRange(
                Math.Min(Lines[line].StartOffset + Math.Min(anchor, caret), Lines[line].EndOffset),
                Math.Min(Lines[line].StartOffset + Math.Max(anchor, caret), Lines[line].EndOffset))).ToList();
        }

        /// <summary>
        /// Replaces each selected range with the text, as one change, and leaves an empty selection
        /// after it. With nothing selected, extend takes that many characters after (or before) the caret.
        /// </summary>
        private void ReplaceSelection(EditorView view, string text, ITextChangeType type, int extend = 0)
        {
            List<TextRange> ranges = extend == 0 ? SelectedRanges(view)
                : new List<TextRange> { new TextRange(Math.Min(view.Caret, view.Caret + extend), Math.Max(view.Caret, view.Caret + extend)) };
            Change(type, () =>
            {
                for (int i = ranges.Count - 1; i >= 0; i--)
                {
                    Replace(ranges[i].StartOffset, ranges[i].EndOffset - ranges[i].StartOffset, text);
                }
            });
            view.SelectionAnchor = view.Caret = Math.Max(view.SelectionAnchor, view.Caret);
            view.BlockSelection = false;
        }

        /// <summary>The least scroll of the active view that shows the line whole.</summary>
        private void ScrollToLine(int line)
        {
            EditorView view = ActiveView;
            int count = Math.Max(1, (int) (ViewHeight(activeView) / LineHeight));
            if (line < view.FirstVisibleLine)
            {
                view.FirstVisibleLine = line;
            }
            else if (line >= view.FirstVisibleLine + count)
            {
                view.FirstVisibleLine = line - count + 1;
            }
        }

        private double ViewHeight(ViewPlacement placement)
        {
            double top = IsViewPlacementExistent(ViewPlacement.Bottom) ? EditorView.AreaHeight * SplitPercentage / 100 : EditorView.AreaHeight;
            return placement == ViewPlacement.Top ? top : EditorView.AreaHeight - top;
        }

        private int VisibleLineCount(ViewPlacement placement)
        {
            return (int) Math.Ceiling(ViewHeight(placement) / LineHeight);
        }

        /// <summary>
        /// Moves each selection and saved selection through an edit: an offset at a pure insertion
        /// moves after the new text unless the open change forces it to stay before.
        /// </summary>
        private void MoveWithText(int offset, int removed, int inserted)
        {
            bool stayBefore = openChange != null && openChange.OffsetDelta == TextChangeOffsetDelta.StayBefore;
            Func<int, int> move = at => at > offset + removed || (at == offset + removed && !(removed == 0 && stayBefore)) ? at + inserted - removed : Math.Min(at, offset);
            foreach (EditorView view in Views.Concat(savedSelections).Where(view => view != null))
            {
                view.SelectionAnchor = move(view.SelectionAnchor);
                view.Caret = move(view.Caret);
                view.FirstVisibleLine = Math.Min(view.FirstVisibleLine, Lines.Count - 1);
            }
        }
    }
}

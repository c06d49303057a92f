namespace NationalInstruments.CVI.SourceEditor
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ActiproSoftware.Text;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    /// Line markers, which move with their lines and go with a deleted line, and highlights. A change
    /// of a marker kind redraws its margin in each view, once at the end of a batch.
    /// </summary>
    internal sealed partial class Editor
    {
        private readonly int[] batchDepths = new int[4];
        private readonly bool[] refreshesPending = new bool[4];

        internal enum MarkerKind
        {
            Exclusion,
            Breakpoint,
            ErrorIndicator,
            Bookmark,
        }

        internal List<LineMarker> Markers { get; } = new List<LineMarker>();

        internal TextPositionRange? CurrentExecutionStatement { get; private set; }

        internal (TextPositionRange Range, bool IsError)? ErrorAndWarningHighlight { get; private set; }

        /// <summary>The ranges of every whole-word occurrence of the highlighted word.</summary>
        internal List<TextRange> WordHighlights { get; private set; } = new List<TextRange>();

        internal Dictionary<string, SemanticHighlightRangesCollection> SemanticHighlights { get; } = new Dictionary<string, SemanticHighlightRangesCollection>();

        internal void ExcludeLines(int firstLine, int lineCount)
        {
            UnExcludeLines(firstLine, lineCount);
            for (int line = firstLine; line < firstLine + lineCount; line++)
            {
                Markers.Add(new LineMarker { Kind = MarkerKind.Exclusion, Line = line });
            }
        }

        internal void UnExcludeLines(int firstLine, int lineCount)
        {
            SetMarkers(MarkerKind.Exclusion, marker => marker.Line >= firstLine && marker.Line < firstLine + lineCount);
        }

        internal void ClearExclusions()
        {
            SetMarkers(MarkerKind.Exclusion, marker => true);
        }

        internal bool IsLineExcluded(int line)
        {
            return Markers.Any(marker => marker.Kind == MarkerKind.Exclusion && marker.Line == line);
        }

        internal bool HasExcludedLines()
        {
            return Markers.Any(marker => marker.Kind == MarkerKind.Exclusion);
        }

        /// <summary>One breakpoint a line: the newer replaces the older.</summary>
        internal void AddBreakpoint(int line, bool enabled, bool conditional, string tooltip)
        {
            SetMarkers(MarkerKind.Breakpoint, marker => marker.Line == line, new LineMarker { Kind = MarkerKind.Breakpoint, Line = line, Enabled = enabled, Conditional = conditional, Text = tooltip });
        }

        internal void RemoveAllBreakpoints()
        {
            SetMarkers(MarkerKind.Breakpoint, marker => true);
        }

        internal void StartBreakpointsBatchOperation()
        {
            batchDepths[(int) MarkerKind.Breakpoint]++;
        }

        internal void EndBreakpointsBatchOperation()
        {
            EndBatch(MarkerKind.Breakpoint);
        }

        internal void AddErrorIndicator(int line, int character, string message, ErrorIndicatorKind kind)
        {
            SetMarkers(MarkerKind.ErrorIndicator, marker => false, new LineMarker { Kind = MarkerKind.ErrorIndicator, Line = line, Character = character, Text = message, ErrorKind = kind });
        }

        internal void RemoveAllErrorIndicators()
        {
            SetMarkers(MarkerKind.ErrorIndicator, marker => true);
        }

        internal void StartErrorIndicatorBatchOperation()
        {
            batchDepths[(int) MarkerKind.ErrorIndicator]++;
        }

        internal void EndErrorIndicatorBatchOperation()
        {
            EndBatch(MarkerKind.ErrorIndicator);
        }

        internal void SetBookmark(int line, bool set)
        {
            SetMarkers(MarkerKind.Bookmark, marker => marker.Line == line, set ? new LineMarker { Kind = MarkerKind.Bookmark, Line = line } : null);
        }

        internal bool HasBookmark(int line)
        {
            return Markers.Any(marker => marker.Kind == MarkerKind.Bookmark && marker.Line == line);
        }

        internal void RemoveAllBookmarks()
        {
            SetMarkers(MarkerKind.Bookmark, marker => true);
        }

        internal void StartBookmarksBatchOperation()
        {
            batchDepths[(int) MarkerKind.Bookmark]++;
        }

        internal void EndBookmarksBatchOperation()
        {
            EndBatch(MarkerKind.Bookmark);
        }

        /// <summary>One at a time; scrolls the active view to it when asked.</summary>
        internal void SetCurrentExecutionStatement(TextPositionRange range, bool scrollIntoView)
        {
            CurrentExecutionStatement = range;
            if (scrollIntoView)
            {
                ScrollToLine(range.StartPosition.Line);
            }
        }

        internal void ClearCurrentExecutionStatement()
        {
            CurrentExecutionStatement = null;
        }

        internal void SetErrorAndWarningHighlight(TextPositionRange range, bool isError)
        {
            ErrorAndWarningHighlight = (range, isError);
        }

        internal void ClearErrorAndWarningHighlight()
        {
            ErrorAndWarningHighlight = null;
        }

        /// <summary>An empty word clears the highlight.</summary>
        internal void SetWordHighlight(string word)
        {
            WordHighlights = word.Length == 0 ? new List<TextRange>()
                : WholeWord(Regex.Escape(word), RegexOptions.None).Matches(Snapshot.GetText(LineTerminator.Newline)).Cast<Match>().Select(match => TextRange.FromSpan(match.Index, match.Length)).ToList();
        }

        /// <summary>Replaces that style's ranges.</summary>
        internal void SetSemanticHighlight(SemanticHighlightRangesCollection rangesByLine, string styleName)
        {
            SemanticHighlights[styleName] = rangesByLine;
        }

        /// <summary>The pattern, matched only where no word character stands before or after it.</summary>
        private static Regex WholeWord(string pattern, RegexOptions options)
        {
            return new Regex(@"(?<!\w)(?:" + pattern + @")(?!\w)", options);
        }

        /// <summary>Removes the kind's markers that match, adds the new one if any, and redraws the margin.</summary>
        private void SetMarkers(MarkerKind kind, System.Predicate<LineMarker> match, LineMarker added = null)
        {
            Markers.RemoveAll(marker => marker.Kind == kind && match(marker));
            if (added != null)
            {
                Markers.Add(added);
            }
            Refresh(kind);
        }

        /// <summary>Redraws the kind's margin in each view, or once at the end of the batch.</summary>
        private void Refresh(MarkerKind kind)
        {
            if (batchDepths[(int) kind] > 0)
            {
                refreshesPending[(int) kind] = true;
                return;
            }
            foreach (EditorView view in Views)
            {
                view.RefreshMargin(kind.ToString());
            }
        }

        private void EndBatch(MarkerKind kind)
        {
            if (--batchDepths[(int) kind] == 0 && refreshesPending[(int) kind])
            {
                refreshesPending[(int) kind] = false;
                Refresh(kind);
            }
        }

        /// <summary>
        /// An edit at a line's start takes whole lines from there, and the last line too when it
        /// removes more than one line up to the end; one inside a line, or one to the end that starts
        /// with a line's terminator (as DeleteLines of the last lines makes), the lines after it. Those
        /// lines' markers go, and the markers below move by the change in line count.
        /// </summary>
        private void MoveMarkers(TextPosition at, string removed, int insertedLines, bool toEnd)
        {
            bool afterTerminator = at.Character > 0 || (toEnd && at.Line > 0 && removed.StartsWith("\n"));
            int first = afterTerminator ? at.Line + 1 : at.Line;
            int removedLines = removed.Count(c => c == '\n');
            int gone = removedLines + (!afterTerminator && toEnd && removedLines > 0 ? 1 : 0);
            Markers.RemoveAll(marker => marker.Line >= first && marker.Line < first + gone);
            foreach (LineMarker marker in Markers.Where(marker => marker.Line >= first))
            {
                marker.Line += insertedLines - removedLines;
            }
        }

        internal sealed class LineMarker
        {
            internal MarkerKind Kind;
            internal int Line;
            internal int Character;
            internal string Text;
            internal bool Enabled;
            internal bool Conditional;
            internal ErrorIndicatorKind ErrorKind;
        }
    }
}

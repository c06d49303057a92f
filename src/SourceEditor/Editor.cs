namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;

    /// <summary>
    /// One source editor over a document. Lines and characters are 0-based; GetText and
    /// GetLinesText join lines with \r\n. The views' handlers hear of each applied change and the
    /// parse-request dispatcher tokenizes the new snapshot.
    /// </summary>
    internal sealed partial class Editor
    {
        private readonly TextDocumentBase document = new TextDocumentBase();
        private bool invalidCharsReplaced;

        /// <summary>What the view was created with; it hears of every applied change.</summary>
        internal EditorEventHandlers Handlers;

        /// <summary>The newest snapshot that the parse-request dispatcher has read.</summary>
        internal volatile ITextSnapshot ParsedSnapshot;

        internal TextDocumentBase Document => document;

        /// <summary>Refuses every edit but SetText, as loading a file is not an edit.</summary>
        internal bool ReadOnly { get; set; }

        private ITextSnapshot Snapshot => document.CurrentSnapshot;

        private IReadOnlyList<TextSnapshotLine> Lines => document.CurrentSnapshot.Lines;

        internal void SetText(string text)
        {
            Replace(0, Snapshot.Length, text);
        }

        internal string GetText()
        {
            return Snapshot.GetText(LineTerminator.CarriageReturnNewline);
        }

        internal string GetLineText(int line)
        {
            return Lines[line].Text;
        }

        internal string GetLinesText(int firstLine, int lineCount)
        {
            string[] texts = new string[lineCount];
            for (int i = 0; i < lineCount; i++)
            {
                texts[i] = Lines[firstLine + i].Text;
            }
            return string.Join("\r\n", texts);
        }

        internal int GetNumLines()
        {
            return Lines.Count;
        }

        /// <summary>New lines after the last; they replace an empty document's only line.</summary>
        internal void AppendLines(string text)
        {
            Edit(Snapshot.Length, 0, Snapshot.Length == 0 ? text : "\n" + text);
        }

        internal void InsertText(TextPosition position, string text)
        {
            Edit(Snapshot.PositionToOffset(position), 0, text);
        }

        /// <summary>Whole lines before line; at the line count they are appended.</summary>
        internal void InsertLines(int line, string text)
        {
            if (line == Lines.Count)
            {
                AppendLines(text);
            }
            else
            {
                Edit(Lines[line].StartOffset, 0, text + "\n");
            }
        }

        internal void DeleteText(TextPositionRange range)
        {
            int start = Snapshot.PositionToOffset(range.StartPosition);
            Edit(start, Snapshot.PositionToOffset(range.EndPosition) - start, string.Empty);
        }

        /// <summary>Removes the lines with their terminators; the last line takes the one before it.</summary>
        internal void DeleteLines(int firstLine, int lineCount)
        {
            int end = firstLine + lineCount;
            int start = Lines[firstLine].StartOffset;
            if (end < Lines.Count)
            {
                Edit(start, Lines[end].StartOffset - start, string.Empty);
            }
            else
            {
                start = firstLine > 0 ? Lines[firstLine - 1].EndOffset : 0;
                Edit(start, Snapshot.Length - start, string.Empty);
            }
        }

        internal void ReplaceLines(int firstLine, int lineCount, string text)
        {
            int start = Lines[firstLine].StartOffset;
            Edit(start, Lines[firstLine + lineCount - 1].EndOffset - start, text);
        }

        /// <summary>Whether the last applied change had zero characters, which became spaces.</summary>
        internal bool InvalidCharsReplacedForLastTextChange()
        {
            return invalidCharsReplaced;
        }

        /// <summary>Closes the editor's sessions and view.</summary>
        internal void Close()
        {
            CloseSessions();
            DestroyView();
        }

        private void Edit(int offset, int length, string text)
        {
            CheckWritable();
            Replace(offset, length, text);
        }

        private void CheckWritable()
        {
            if (ReadOnly)
            {
                throw new InvalidOperationException("The editor is read-only.");
            }
        }

        /// <summary>An edit of the open change, or a change of its own when none is open.</summary>
        private void Replace(int offset, int length, string text, ITextChangeType type = null)
        {
            TextChange change = openChange ?? new TextChange { Type = type };
            bool invalid = text.IndexOf('\0') >= 0;
            change.Edits.Add(ReplaceText(offset, length, invalid ? text.Replace('\0', ' ') : text));
            change.InvalidCharsReplaced |= invalid;
            if (change != openChange)
            {
                Apply(change);
            }
        }

        /// <summary>Every change of the document's text goes through here.</summary>
        private TextEdit ReplaceText(int offset, int length, string text)
        {
            string old = Snapshot.GetText(LineTerminator.Newline);
            TextPosition at = Snapshot.OffsetToPosition(offset);
            document.ReplaceText(offset, length, text);
            int inserted = Snapshot.Length - old.Length + length;
            TextEdit edit = new TextEdit { Offset = offset, Removed = old.Substring(offset, length), Inserted = Snapshot.GetText(LineTerminator.Newline).Substring(offset, inserted) };
            MoveWithText(offset, length, inserted);
            MoveCollapsedNodes(offset, length, inserted);
            MoveMarkers(at, edit.Removed, edit.Inserted.Count(c => c == '\n'), offset + length == old.Length);
            return edit;
        }
    }
}

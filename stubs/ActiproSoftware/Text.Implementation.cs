// Stand-in for the third-party text library's document and snapshot implementation: a written
// replacement, not the library.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>A document's text: each change makes a new snapshot, and the old ones stay as they were.</summary>
    public class TextDocumentBase
    {
        public ITextSnapshot CurrentSnapshot { get; private set; } = new TextSnapshot(string.Empty);

        /// <summary>Replaces length characters at offset; \r\n and \r in the new text become \n.</summary>
        public void ReplaceText(int offset, int length, string text)
        {
            string old = CurrentSnapshot.GetText(LineTerminator.Newline);
            if (offset < 0 || length < 0 || offset + length > old.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }
            text = text.Replace("\r\n", "\n").Replace('\r', '\n');
            CurrentSnapshot = new TextSnapshot(old.Substring(0, offset) + text + old.Substring(offset + length));
        }
    }

    internal sealed class TextSnapshot : ITextSnapshot
    {
        private readonly string text;
        private readonly TextSnapshotLine[] lines;

        internal TextSnapshot(string text)
        {
            this.text = text;
            List<TextSnapshotLine> list = new List<TextSnapshotLine>();
            int start = 0;
            int end;
            while ((end = text.IndexOf('\n', start)) >= 0)
            {
                list.Add(new TextSnapshotLine(text.Substring(start, end - start), start));
                start = end + 1;
            }
            list.Add(new TextSnapshotLine(text.Substring(start), start));
            lines = list.ToArray();
        }

        public IReadOnlyList<TextSnapshotLine> Lines => lines;

        public int Length => text.Length;

        public string GetText(LineTerminator lineTerminator)
        {
            return lineTerminator == LineTerminator.Newline ? text : text.Replace("\n", "\r\n");
        }

        public int PositionToOffset(TextPosition position)
        {
            if (position.Line < 0 || position.Line >= lines.Length || position.Character < 0 || position.Character > lines[position.Line].Text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }
            return lines[position.Line].StartOffset + position.Character;
        }

        public TextPosition OffsetToPosition(int offset)
        {
            if (offset < 0 || offset > text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }
            int line = lines.Length - 1;
            while (lines[line].StartOffset > offset)
            {
                line--;
            }
            return new TextPosition(line, offset - lines[line].StartOffset, false);
        }
    }
}

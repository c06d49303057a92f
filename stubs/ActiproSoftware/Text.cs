// Stand-in for the third-party text library's core types (positions, ranges, snapshots and change
// types): only the members that Module1 and the editor call. A written replacement, not the library.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text
{
    /// <summary>A 0-based line and character.</summary>
    public struct TextPosition
    {
        public readonly int Line;
        public readonly int Character;

        /// <summary>The third argument is taken as the callers pass it; this stand-in keeps nothing of it.</summary>
        public TextPosition(int line, int character, bool unused)
        {
            Line = line;
            Character = character;
        }
    }

    public struct TextPositionRange
    {
        public readonly TextPosition StartPosition;
        public readonly TextPosition EndPosition;

        public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
            : this(new TextPosition(startLine, startCharacter, false), new TextPosition(endLine, endCharacter, false))
        {
        }

        public TextPositionRange(TextPosition startPosition, TextPosition endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }
    }

    /// <summary>A span of snapshot offsets; a range whose text is gone has negative offsets.</summary>
    public struct TextRange
    {
        public readonly int StartOffset;
        public readonly int EndOffset;

        public TextRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public bool IsDeleted => StartOffset < 0;

        public static TextRange FromSpan(int offset, int length)
        {
            return new TextRange(offset, offset + length);
        }
    }

    public struct TextSnapshotRange
    {
        public readonly ITextSnapshot Snapshot;
        public readonly TextRange TextRange;

        public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange)
        {
            Snapshot = snapshot;
            TextRange = textRange;
        }

        public TextPositionRange PositionRange => new TextPositionRange(Snapshot.OffsetToPosition(TextRange.StartOffset), Snapshot.OffsetToPosition(TextRange.EndOffset));
    }

    public enum LineTerminator
    {
        CarriageReturnNewline,
        Newline
    }

    public sealed class TextSnapshotLine
    {
        public readonly string Text;
        public readonly int StartOffset;

        public TextSnapshotLine(string text, int startOffset)
        {
            Text = text;
            StartOffset = startOffset;
        }

        public int EndOffset => StartOffset + Text.Length;
    }

    /// <summary>
    /// One version of a document's text; it never changes. Offsets count each line terminator as one
    /// character.
    /// </summary>
    public interface ITextSnapshot
    {
        IReadOnlyList<TextSnapshotLine> Lines { get; }

        int Length { get; }

        string GetText(LineTerminator lineTerminator);

        /// <summary>Throws ArgumentOutOfRangeException for a position outside the text.</summary>
        int PositionToOffset(TextPosition position);

        TextPosition OffsetToPosition(int offset);
    }

    public interface ITextChangeType
    {
    }

    /// <summary>The shared change types; they are told apart by reference.</summary>
    public static class TextChangeTypes
    {
        public static readonly ITextChangeType AutoComplete = new TextChangeType();
        public static readonly ITextChangeType Typing = new TextChangeType();
        public static readonly ITextChangeType Enter = new TextChangeType();
        public static readonly ITextChangeType Indent = new TextChangeType();
        public static readonly ITextChangeType Outdent = new TextChangeType();
        public static readonly ITextChangeType Backspace = new TextChangeType();
        public static readonly ITextChangeType OpenLine = new TextChangeType();
        public static readonly ITextChangeType Delete = new TextChangeType();
        public static readonly ITextChangeType Cut = new TextChangeType();
        public static readonly ITextChangeType Paste = new TextChangeType();

        private sealed class TextChangeType : ITextChangeType
        {
        }
    }

    /// <summary>Where a caret at an insertion point goes: it stays before the new text, or moves after it.</summary>
    public enum TextChangeOffsetDelta
    {
        StayBefore = 0,
        MoveAfter = 1
    }
}

namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>The editor's jobs that later issues deliver.</summary>
    internal sealed partial class Editor
    {
        // Language, tokens, outlining, find and replace.
        internal void SetLanguage(string language) => throw new NotImplementedException();
        internal void SetOutliningNodeStateForLine(int line, bool option1, bool option2) => throw new NotImplementedException();
        internal TextPosition GetLastClosedBraceBefore(int line, int character, int count) => throw new NotImplementedException();
        internal void SetTokenReaderPosition(TextPosition position) => throw new NotImplementedException();
        internal void MoveTokenReaderPositionToLineEnd() => throw new NotImplementedException();
        internal bool GetRangeForNextTokenWithId(bool forward, int tokenId, out TextPositionRange range) => throw new NotImplementedException();
        internal void ClearTokenReaderCache() => throw new NotImplementedException();
        internal bool BalanceBlock() => throw new NotImplementedException();
        internal ISearchResultSet FindNext(string text, bool matchCase, bool matchWholeWord, bool searchUp, bool regularExpression, bool wildcards, bool inSelection, bool wrap, TextPosition start) => throw new NotImplementedException();
        internal ISearchResultSet ReplaceAll(string findText, string replaceText, bool matchCase, bool matchWholeWord, bool regularExpression, bool wildcards, bool inSelection) => throw new NotImplementedException();
    }
}

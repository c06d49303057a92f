namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>The editor's jobs that later issues deliver.</summary>
    internal sealed partial class Editor
    {
        // Sessions and printing.
        internal bool IsAutoCompletionSessionOpen => throw new NotImplementedException();
        internal bool IsPrototypeSessionOpen => throw new NotImplementedException();
        internal bool IsFunctionHelpOpen => throw new NotImplementedException();
        internal bool PrototypeCloseOnLostFocus { set => throw new NotImplementedException(); }
        internal void ShowFunctionPrototype() => throw new NotImplementedException();
        internal void ShowFunctionHelp(string functionName, bool showDetails, string helpText, int parameterIndex) => throw new NotImplementedException();
        internal void CloseFunctionPrototype() => throw new NotImplementedException();
        internal void CloseCompletionSession() => throw new NotImplementedException();
        internal void CloseFunctionHelp() => throw new NotImplementedException();
        internal void ShowDataTooltip(string expression, string value, bool option1, bool option2, bool option3, TextPosition position) => throw new NotImplementedException();
        internal bool DataTooltipEditModeOn() => throw new NotImplementedException();
        internal void CloseDataTooltip() => throw new NotImplementedException();
        internal void InsertCodeSnippet() => throw new NotImplementedException();
        internal void UpdateAutocompletionSessionPosition() => throw new NotImplementedException();
        internal void UpdatePrototypeSessionPosition() => throw new NotImplementedException();
        internal void AddElementToPrototype(string element) => throw new NotImplementedException();
        internal void ClearPrototypeElements() => throw new NotImplementedException();
        internal void NotifyFunctionPrototypeData(int first, int second, bool option1, bool option2) => throw new NotImplementedException();
        internal bool PrintSilently(string printerName, string documentName, byte[] settings, string header) => throw new NotImplementedException();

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

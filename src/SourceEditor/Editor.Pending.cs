namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>The editor's jobs that later issues deliver.</summary>
    internal sealed partial class Editor
    {
        // Markers and highlights.
        internal void ExcludeLines(int firstLine, int lineCount) => throw new NotImplementedException();
        internal void UnExcludeLines(int firstLine, int lineCount) => throw new NotImplementedException();
        internal void ClearExclusions() => throw new NotImplementedException();
        internal bool IsLineExcluded(int line) => throw new NotImplementedException();
        internal bool HasExcludedLines() => throw new NotImplementedException();
        internal void AddBreakpoint(int line, bool enabled, bool conditional, string tooltip) => throw new NotImplementedException();
        internal void RemoveAllBreakpoints() => throw new NotImplementedException();
        internal void StartBreakpointsBatchOperation() => throw new NotImplementedException();
        internal void EndBreakpointsBatchOperation() => throw new NotImplementedException();
        internal void AddErrorIndicator(int line, int character, string message, ErrorIndicatorKind kind) => throw new NotImplementedException();
        internal void RemoveAllErrorIndicators() => throw new NotImplementedException();
        internal void StartErrorIndicatorBatchOperation() => throw new NotImplementedException();
        internal void EndErrorIndicatorBatchOperation() => throw new NotImplementedException();
        internal void SetBookmark(int line, bool set) => throw new NotImplementedException();
        internal bool HasBookmark(int line) => throw new NotImplementedException();
        internal void RemoveAllBookmarks() => throw new NotImplementedException();
        internal void StartBookmarksBatchOperation() => throw new NotImplementedException();
        internal void EndBookmarksBatchOperation() => throw new NotImplementedException();
        internal void SetCurrentExecutionStatement(TextPositionRange range, bool scrollIntoView) => throw new NotImplementedException();
        internal void ClearCurrentExecutionStatement() => throw new NotImplementedException();
        internal void SetErrorAndWarningHighlight(TextPositionRange range, bool isError) => throw new NotImplementedException();
        internal void ClearErrorAndWarningHighlight() => throw new NotImplementedException();
        internal void SetWordHighlight(string word) => throw new NotImplementedException();
        internal void SetSemanticHighlight(SemanticHighlightRangesCollection rangesByLine, string styleName) => throw new NotImplementedException();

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

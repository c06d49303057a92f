/*
 * Checks the line markers kept by the native editor. Exclusions, breakpoints, error indicators and
 * bookmarks follow inserted and deleted lines, batch operations hold back margin redraws, and
 * highlights can be set and cleared. All state is read back from the managed Editor's Markers,
 * Views and highlight collections.
 */
using System;
using System.Linq;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;
using static NativeEditor;

public unsafe class MarkerTests
{
    [Fact]
    public void MarkersMoveWithTheirLinesAndGoWithADeletedLine()
    {
        using NativeEditor editor = new NativeEditor("0\n1\n2\n3\n4\n5");
        bool has;
        ExcludeLines(editor, 1, 2);
        UnExcludeLines(editor, 2, 1);
        Call("old", (p, n) => AddBreakpoint(editor, 3, true, false, p));
        Call("new", (p, n) => AddBreakpoint(editor, 3, false, true, p));
        Call("e", (p, n) => AddErrorIndicator(editor, 4, 1, p, ErrorIndicatorKind.Warning));
        SetBookmark(editor, 3, true);
        SetBookmark(editor, 5, true);
        SetBookmark(editor, 5, false);
        Call("x\ny", (p, n) => InsertLines(editor, 0, p, n));
        // Inserting two lines at the top moves every marker down by two.
        Assert.Equal(new[] { "Exclusion 3 ", "Breakpoint 5 new", "ErrorIndicator 6 e", "Bookmark 5 " }, editor.Editor.Markers.Select(m => m.Kind + " " + m.Line + " " + m.Text));
        DeleteLines(editor, 5, 1);
        IsLineExcluded(editor, 3, &has);
        Assert.True(has);
        Assert.Equal(new[] { 3, 5 }, editor.Editor.Markers.Select(m => m.Line));

        ClearExclusions(editor);
        HasExcludedLines(editor, &has);
        Assert.False(has);
        RemoveAllBreakpoints(editor);
        RemoveAllErrorIndicators(editor);
        RemoveAllBookmarks(editor);
        HasBookmark(editor, 5, &has);
        Assert.False(has || editor.Editor.Markers.Any());

        Call("a\n\nc\nd", (p, n) => SetText(editor, p));
        SetBookmark(editor, 1, true);
        SetBookmark(editor, 3, true);
        editor.Start();
        DeleteLines(editor, 1, 1);
        CancelTextChange(editor);
        Call("z", (p, n) => ReplaceLines(editor, 3, 1, p, n));
        HasBookmark(editor, 3, &has);
        DeleteLines(editor, 2, 2);
        Assert.True(has && editor.Editor.Markers.Single().Line == 1);
        DeleteLines(editor, 0, 2);
        Assert.Empty(editor.Editor.Markers);
    }

    [Fact]
    public void ABatchRedrawsItsMarginOnceAtTheOutermostEnd()
    {
        using NativeEditor editor = new NativeEditor("0\n1");
        var margins = new (string Name, Func<Result> Start, Func<Result> End, Action Add)[]
        {
            ("Breakpoint", () => StartBreakpointsBatchOperation(editor), () => EndBreakpointsBatchOperation(editor), () => Call("", (p, n) => AddBreakpoint(editor, 1, true, false, p))),
            ("ErrorIndicator", () => StartErrorIndicatorBatchOperation(editor), () => EndErrorIndicatorBatchOperation(editor), () => Call("", (p, n) => AddErrorIndicator(editor, 1, 0, p, ErrorIndicatorKind.Error))),
            ("Bookmark", () => StartBookmarksBatchOperation(editor), () => EndBookmarksBatchOperation(editor), () => SetBookmark(editor, 1, true)),
        };
        foreach (var margin in margins)
        {
            // Per margin, the unbatched add redraws once and the adds inside the nested starts
            // redraw nothing. The inner End does not redraw either, and only the outermost End
            // does, for two refreshes in all.
            margin.Add();
            margin.Start();
            margin.Start();
            margin.Add();
            margin.Add();
            margin.End();
            margin.Add();
            margin.End();
            Assert.Equal(2, editor.Editor.Views[0].MarginRefreshes[margin.Name]);
        }
    }

    [Fact]
    public void HighlightsAreKeptAndAnEmptyWordClearsTheWordHighlight()
    {
        using NativeEditor editor = new NativeEditor(string.Join("\n", Enumerable.Repeat("i = ii + i;", 50)));
        TextRange range = new TextRange { start = new Position { line = 40 }, end = new Position { line = 40, character = 5 } };
        SetCurrentExecutionStatement(editor, &range, true);
        Assert.Equal(11, editor.Editor.GetFirstVisiblePositionInView(ViewPlacement.Top).Line);
        SetErrorAndWarningHighlight(editor, &range, true);
        // Clearing the execution statement leaves the error highlight in place.
        ClearCurrentExecutionStatement(editor);
        Assert.True(editor.Editor.ErrorAndWarningHighlight.Value.IsError && editor.Editor.CurrentExecutionStatement == null);
        ClearErrorAndWarningHighlight(editor);
        Assert.Null(editor.Editor.ErrorAndWarningHighlight);

        // Each line "i = ii + i;" has two whole-word "i" matches, at 0 and 9, and "ii" is not
        // counted, so 50 lines give 100 and the second starts at 9.
        Call("i", (p, n) => SetWordHighlight(editor, p));
        Assert.Equal((100, 9), (editor.Editor.WordHighlights.Count, editor.Editor.WordHighlights[1].StartOffset));
        Call("", (p, n) => SetWordHighlight(editor, p));
        Assert.Empty(editor.Editor.WordHighlights);

        Position* positions = stackalloc Position[] { new Position { line = 1, character = 4 }, new Position { line = 1 }, new Position { line = 3 } };
        Call("s", (p, n) => SetSemanticHighlight(editor, positions, 3, 2, p));
        // The second call under the same name "s" replaces the first one's ranges. The one left
        // starts at offset 16, which is position 1:4, since each line is 12 characters with its
        // newline.
        Call("s", (p, n) => SetSemanticHighlight(editor, positions, 1, 2, p));
        Assert.Equal(16, editor.Editor.SemanticHighlights["s"].Single().Value.Single().StartOffset);
    }
}

using System;
using System.Linq;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

public unsafe class MarkerTests
{
    [Fact]
    public void MarkersMoveWithTheirLinesAndGoWithADeletedLine()
    {
        using NativeEditor editor = new NativeEditor("0\n1\n2\n3\n4\n5");
        bool has;
        Module1.ExcludeLines(editor.Handle, 1, 2);
        Module1.UnExcludeLines(editor.Handle, 2, 1);
        NativeEditor.Call("old", (p, n) => Module1.AddBreakpoint(editor.Handle, 3, true, false, p));
        NativeEditor.Call("new", (p, n) => Module1.AddBreakpoint(editor.Handle, 3, false, true, p));
        NativeEditor.Call("e", (p, n) => Module1.AddErrorIndicator(editor.Handle, 4, 1, p, ErrorIndicatorKind.Warning));
        Module1.SetBookmark(editor.Handle, 3, true);
        Module1.SetBookmark(editor.Handle, 5, true);
        Module1.SetBookmark(editor.Handle, 5, false);
        NativeEditor.Call("x\ny", (p, n) => Module1.InsertLines(editor.Handle, 0, p, n));
        Assert.Equal(new[] { "Exclusion 3 ", "Breakpoint 5 new", "ErrorIndicator 6 e", "Bookmark 5 " }, editor.Editor.Markers.Select(m => m.Kind + " " + m.Line + " " + m.Text));
        Module1.DeleteLines(editor.Handle, 5, 1);
        Module1.IsLineExcluded(editor.Handle, 3, &has);
        Assert.True(has);
        Assert.Equal(new[] { 3, 5 }, editor.Editor.Markers.Select(m => m.Line));

        Module1.ClearExclusions(editor.Handle);
        Module1.HasExcludedLines(editor.Handle, &has);
        Assert.False(has);
        Module1.RemoveAllBreakpoints(editor.Handle);
        Module1.RemoveAllErrorIndicators(editor.Handle);
        Module1.RemoveAllBookmarks(editor.Handle);
        Module1.HasBookmark(editor.Handle, 5, &has);
        Assert.False(has || editor.Editor.Markers.Any());
    }

    [Fact]
    public void ABatchRedrawsItsMarginOnceAtTheOutermostEnd()
    {
        using NativeEditor editor = new NativeEditor("0\n1");
        var margins = new (string Name, Func<Result> Start, Func<Result> End, Action Add)[]
        {
            ("Breakpoint", () => Module1.StartBreakpointsBatchOperation(editor.Handle), () => Module1.EndBreakpointsBatchOperation(editor.Handle), () => NativeEditor.Call("", (p, n) => Module1.AddBreakpoint(editor.Handle, 1, true, false, p))),
            ("ErrorIndicator", () => Module1.StartErrorIndicatorBatchOperation(editor.Handle), () => Module1.EndErrorIndicatorBatchOperation(editor.Handle), () => NativeEditor.Call("", (p, n) => Module1.AddErrorIndicator(editor.Handle, 1, 0, p, ErrorIndicatorKind.Error))),
            ("Bookmark", () => Module1.StartBookmarksBatchOperation(editor.Handle), () => Module1.EndBookmarksBatchOperation(editor.Handle), () => Module1.SetBookmark(editor.Handle, 1, true)),
        };
        foreach (var margin in margins)
        {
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
        Module1.SetCurrentExecutionStatement(editor.Handle, &range, true);
        Assert.Equal(11, editor.Editor.GetFirstVisiblePositionInView(ViewPlacement.Top).Line);
        Module1.SetErrorAndWarningHighlight(editor.Handle, &range, true);
        Module1.ClearCurrentExecutionStatement(editor.Handle);
        Assert.True(editor.Editor.ErrorAndWarningHighlight.Value.IsError && editor.Editor.CurrentExecutionStatement == null);
        Module1.ClearErrorAndWarningHighlight(editor.Handle);
        Assert.Null(editor.Editor.ErrorAndWarningHighlight);

        NativeEditor.Call("i", (p, n) => Module1.SetWordHighlight(editor.Handle, p));
        Assert.Equal((100, 9), (editor.Editor.WordHighlights.Count, editor.Editor.WordHighlights[1].StartOffset));
        NativeEditor.Call("", (p, n) => Module1.SetWordHighlight(editor.Handle, p));
        Assert.Empty(editor.Editor.WordHighlights);

        Position* positions = stackalloc Position[] { new Position { line = 1, character = 4 }, new Position { line = 1 }, new Position { line = 3 } };
        NativeEditor.Call("s", (p, n) => Module1.SetSemanticHighlight(editor.Handle, positions, 3, 2, p));
        NativeEditor.Call("s", (p, n) => Module1.SetSemanticHighlight(editor.Handle, positions, 1, 2, p));
        Assert.Equal(16, editor.Editor.SemanticHighlights["s"].Single().Value.Single().StartOffset);
    }
}

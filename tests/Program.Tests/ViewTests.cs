/*
 * Exercises selections, split views, zoom, scrolling, hit testing and edit commands through
 * NativeEditor. Results are read back through editor.Selected, editor.Text, the managed views, and
 * the VisibleLine and Hit helpers.
 */
using System.Linq;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;
using static NativeEditor;

public unsafe class ViewTests
{
    [Fact]
    public void StreamAndBlockSelectionsMoveWithTheTextAndAreSavedPerView()
    {
        using NativeEditor editor = new NativeEditor("abcd\nefgh\nij");
        TextRange range;
        Position origin = new Position();
        Position* at = &origin;
        editor.Select(0, 1, 2, 1);
        Assert.Equal("bcd\r\nefgh\r\ni", editor.Selected);
        // Inserting a line above shifts the selection to 1:1-3:1, so its text is unchanged.
        Call("X\n", (p, n) => InsertText(editor, at, p, n));
        Assert.Equal("bcd\r\nefgh\r\ni", editor.Selected);
        // The top view's selection is saved for the restore below.
        CaptureSelectionState(editor, ViewPlacement.Top);

        // A block from 1:3 to 3:1 takes columns 1-2 of each line: "bc", "fg", and "j" from the
        // short line "ij".
        editor.Select(1, 3, 3, 1, SelectionType.Block);
        Assert.Equal("bc\r\nfg\r\nj", editor.Selected);
        GetSelectionRangeForLine(editor, ViewPlacement.Top, 3, &range);
        Assert.Equal((3, 1, 3, 2), (range.start.line, range.start.character, range.end.line, range.end.character));
        GetSelectionRangeForLine(editor, ViewPlacement.Top, 0, &range);
        Assert.Equal(new TextRange(), range);
        // Each row's part of the block is replaced by "-".
        Call("-", (p, n) => ReplaceSelectedText(editor, p));
        Assert.Equal("X\r\na-d\r\ne-h\r\ni-", editor.Text);

        RestoreSelectionState(editor, ViewPlacement.Top);
        // The saved stream selection 1:1-3:1 comes back over the edited text.
        Assert.Equal("-d\r\ne-h\r\ni", editor.Selected);
        DiscardSelectionState(editor, ViewPlacement.Top);
        editor.Select(0, 0, 0, 0);
        // After DiscardSelectionState, restoring leaves the empty selection as it is.
        RestoreSelectionState(editor, ViewPlacement.Top);
        Assert.Equal(string.Empty, editor.Selected);
    }

    [Fact]
    public void SplitZoomAndScrollingSetTheVisibleLinesCaretAndHits()
    {
        using NativeEditor editor = new NativeEditor(string.Join("\n", Enumerable.Range(0, 100)));
        bool exists;
        double value;
        IsViewPlacementExistent(editor, ViewPlacement.Bottom, &exists);
        Assert.False(exists);
        // A 25 percent split creates the bottom view.
        SetSplitPercentage(editor, 25);
        IsViewPlacementExistent(editor, ViewPlacement.Bottom, &exists);
        Assert.True(exists);
        Assert.Equal(7, VisibleLine(editor, ViewPlacement.Top, true));
        Assert.Equal(22, VisibleLine(editor, ViewPlacement.Bottom, true));
        // Zooming in shows fewer lines, so the last visible top line drops from 7 to 5.
        ZoomInByDefaultIncrement(editor);
        Assert.Equal(5, VisibleLine(editor, ViewPlacement.Top, true));
        for (int i = 0; i < 6; i++)
        {
            // Six steps out stop at a zoom of 0.25.
            ZoomOutByDefaultIncrement(editor);
        }
        GetZoomLevel(editor, &value);
        Assert.Equal(0.25, value);
        // Zoom goes back to 1 before the hidden-view and scrolling checks.
        SetZoomLevel(editor, 1);
        SetVisibility(editor, false);
        Assert.False(editor.Editor.Views[1].IsVisible);

        SetActiveView(editor, ViewPlacement.Bottom);
        ScrollVerticallyByMouseWheelUnits(editor, -10);
        Assert.Equal(30, VisibleLine(editor, ViewPlacement.Bottom));
        ScrollVerticallyByMouseWheelUnits(editor, 20);
        Assert.Equal(0, VisibleLine(editor, ViewPlacement.Bottom));
        editor.Select(50, 2, 50, 2);
        ScrollToCaret(editor);
        Assert.Equal(29, VisibleLine(editor, ViewPlacement.Bottom));
        NativeRect caret;
        GetCaretRect(editor, &caret);
        Assert.Equal(new NativeRect { left = 56, top = 336, right = 57, bottom = 352 }, caret);

        // Hit joins type, position and the exact flag; of these points only 51, 136 is an exact
        // hit.
        Assert.Equal("Margin 29:0 False", Hit(editor, true, 10, 0));
        Assert.Equal("Text 30:1 True", Hit(editor, false, 51, 136));
        Assert.Equal("Text 6:1 False", Hit(editor, false, 51, 100));
        Assert.Equal("Text 30:2 False", Hit(editor, true, 70, 16));
        ScrollVerticallyByMouseWheelUnits(editor, -100);
        // Scrolled past the end, a point below the text reports None at the end of the last line,
        // 99:2.
        Assert.Equal("None 99:2 False", Hit(editor, true, 51, 32));
    }

    [Fact]
    public void EditActionsReportTheirKindsAndNothingElseEdits()
    {
        using NativeEditor editor = new NativeEditor("ab\ncd");
        editor.Listen();
        editor.Select(0, 0, 0, 1);
        // Each command runs on the text the one before left. With "a" selected, Cut gives
        // "b\r\ncd" and Paste puts it back. Enter splits after "a" and Backspace rejoins. Delete
        // removes "b", Indent adds a tab and Outdent removes it. OpenLine adds an empty line after
        // "a".
        string[] commands = { "Cut", "Paste", "Enter", "Backspace", "Delete", "Indent", "Outdent", "OpenLine" };
        string[] texts = { "b\r\ncd", "ab\r\ncd", "a\r\nb\r\ncd", "ab\r\ncd", "a\r\ncd", "\ta\r\ncd", "a\r\ncd", "a\r\n\r\ncd" };
        for (int i = 0; i < commands.Length; i++)
        {
            editor.Heard = string.Empty;
            editor.Act(commands[i]);
            Assert.Equal(texts[i], editor.Text);
            // Each command reports one change named after itself.
            Assert.Equal(commands[i] + " 0 0;", editor.Heard);
        }

        editor.Heard = string.Empty;
        editor.Act("Cut");
        // This Cut and the unknown command leave the text as it was and report nothing.
        editor.Act("Frobnicate");
        SetReadOnly(editor, true);
        editor.Select(0, 0, 2, 2);
        editor.Act("Cut");
        // While read-only, neither Cut nor ReplaceSelectedText changes the text, so Heard stays
        // empty.
        Call("x", (p, n) => ReplaceSelectedText(editor, p));
        Assert.Equal("a\r\n\r\ncd", editor.Text);
        Assert.Equal(string.Empty, editor.Heard);
    }

    private static int VisibleLine(NativeEditor editor, ViewPlacement placement, bool last = false)
    {
        Position position;
        if (last)
        {
            GetLastVisiblePositionInView(editor, placement, &position);
        }
        else
        {
            GetFirstVisiblePositionInView(editor, placement, &position);
        }
        return position.line;
    }

    private static string Hit(NativeEditor editor, bool relativeToView, int x, int y)
    {
        SourceLocationType type;
        Position position;
        bool exact;
        HitTest(editor, relativeToView, x, y, &type, &position, &exact);
        return type + " " + position.line + ":" + position.character + " " + exact;
    }
}

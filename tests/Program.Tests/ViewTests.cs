using System.Linq;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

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
        NativeEditor.Call("X\n", (p, n) => Module1.InsertText(editor.Handle, at, p, n));
        Assert.Equal("bcd\r\nefgh\r\ni", editor.Selected);
        Module1.CaptureSelectionState(editor.Handle, ViewPlacement.Top);

        editor.Select(1, 3, 3, 1, SelectionType.Block);
        Assert.Equal("bc\r\nfg\r\nj", editor.Selected);
        Module1.GetSelectionRangeForLine(editor.Handle, ViewPlacement.Top, 3, &range);
        Assert.Equal((3, 1, 3, 2), (range.start.line, range.start.character, range.end.line, range.end.character));
        Module1.GetSelectionRangeForLine(editor.Handle, ViewPlacement.Top, 0, &range);
        Assert.Equal(new TextRange(), range);
        NativeEditor.Call("-", (p, n) => Module1.ReplaceSelectedText(editor.Handle, p));
        Assert.Equal("X\r\na-d\r\ne-h\r\ni-", editor.Text);

        Module1.RestoreSelectionState(editor.Handle, ViewPlacement.Top);
        Assert.Equal("-d\r\ne-h\r\ni", editor.Selected);
        Module1.DiscardSelectionState(editor.Handle, ViewPlacement.Top);
        editor.Select(0, 0, 0, 0);
        Module1.RestoreSelectionState(editor.Handle, ViewPlacement.Top);
        Assert.Equal(string.Empty, editor.Selected);
    }

    [Fact]
    public void SplitZoomAndScrollingSetTheVisibleLinesCaretAndHits()
    {
        using NativeEditor editor = new NativeEditor(string.Join("\n", Enumerable.Range(0, 100)));
        bool exists;
        double value;
        Module1.IsViewPlacementExistent(editor.Handle, ViewPlacement.Bottom, &exists);
        Assert.False(exists);
        Module1.SetSplitPercentage(editor.Handle, 25);
        Module1.IsViewPlacementExistent(editor.Handle, ViewPlacement.Bottom, &exists);
        Assert.True(exists);
        Assert.Equal(7, LastVisibleLine(editor, ViewPlacement.Top));
        Assert.Equal(22, LastVisibleLine(editor, ViewPlacement.Bottom));
        Module1.ZoomInByDefaultIncrement(editor.Handle);
        Assert.Equal(5, LastVisibleLine(editor, ViewPlacement.Top));
        for (int i = 0; i < 6; i++)
        {
            Module1.ZoomOutByDefaultIncrement(editor.Handle);
        }
        Module1.GetZoomLevel(editor.Handle, &value);
        Assert.Equal(0.25, value);
        Module1.SetZoomLevel(editor.Handle, 1);

        Module1.SetActiveView(editor.Handle, ViewPlacement.Bottom);
        Module1.ScrollVerticallyByMouseWheelUnits(editor.Handle, -10);
        Assert.Equal(30, FirstVisibleLine(editor, ViewPlacement.Bottom));
        Module1.ScrollVerticallyByMouseWheelUnits(editor.Handle, 20);
        Assert.Equal(0, FirstVisibleLine(editor, ViewPlacement.Bottom));
        editor.Select(50, 2, 50, 2);
        Module1.ScrollToCaret(editor.Handle);
        Assert.Equal(28, FirstVisibleLine(editor, ViewPlacement.Bottom));
        Assert.Equal(0, FirstVisibleLine(editor, ViewPlacement.Top));
        NativeRect caret;
        Module1.GetCaretRect(editor.Handle, &caret);
        Assert.Equal(new NativeRect { left = 56, top = 352, right = 57, bottom = 368 }, caret);

        Assert.Equal("Margin 28:0 False", Hit(editor, true, 10, 0));
        Assert.Equal("Text 29:1 True", Hit(editor, false, 51, 136));
        Assert.Equal("Text 29:2 False", Hit(editor, true, 70, 16));
        Module1.ScrollVerticallyByMouseWheelUnits(editor.Handle, -100);
        Assert.Equal("None 99:2 False", Hit(editor, true, 51, 32));
    }

    [Fact]
    public void EditActionsReportTheirKindsAndNothingElseEdits()
    {
        using NativeEditor editor = new NativeEditor("ab\ncd");
        editor.Listen();
        editor.Select(0, 0, 0, 1);
        string[] commands = { "Cut", "Paste", "Enter", "Backspace", "Delete", "Indent", "Outdent", "OpenLine" };
        string[] texts = { "b\r\ncd", "ab\r\ncd", "a\r\nb\r\ncd", "ab\r\ncd", "a\r\ncd", "\ta\r\ncd", "a\r\ncd", "a\r\n\r\ncd" };
        for (int i = 0; i < commands.Length; i++)
        {
            editor.Heard = string.Empty;
            editor.Act(commands[i]);
            Assert.Equal(texts[i], editor.Text);
            Assert.Equal(commands[i] + " 0 0;", editor.Heard);
        }

        editor.Heard = string.Empty;
        editor.Act("Frobnicate");
        Module1.SetReadOnly(editor.Handle, true);
        editor.Select(0, 0, 2, 2);
        editor.Act("Cut");
        NativeEditor.Call("x", (p, n) => Module1.ReplaceSelectedText(editor.Handle, p));
        Assert.Equal("a\r\n\r\ncd", editor.Text);
        Assert.Equal(string.Empty, editor.Heard);
    }

    private static int FirstVisibleLine(NativeEditor editor, ViewPlacement placement)
    {
        Position position;
        Module1.GetFirstVisiblePositionInView(editor.Handle, placement, &position);
        return position.line;
    }

    private static int LastVisibleLine(NativeEditor editor, ViewPlacement placement)
    {
        Position position;
        Module1.GetLastVisiblePositionInView(editor.Handle, placement, &position);
        return position.line;
    }

    private static string Hit(NativeEditor editor, bool relativeToView, int x, int y)
    {
        SourceLocationType type;
        Position position;
        bool exact;
        Module1.HitTest(editor.Handle, relativeToView, x, y, &type, &position, &exact);
        return type + " " + position.line + ":" + position.character + " " + exact;
    }
}

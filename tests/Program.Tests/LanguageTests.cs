/*
 * Exercises the native editor's language services through the NativeEditor wrapper: the token
 * reader, brace balancing and outlining, FindNext with its option flags, and ReplaceAll. Each test
 * builds a wrapper over some text and calls the static entry points with it. It checks results
 * either as "line:character-line:character" strings made by Format, or through the managed Editor
 * behind the wrapper. Strings reach native calls through Call, which hands the lambda p and n.
 */
using System.Linq;
using ActiproSoftware.Text.Searching;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;
using static NativeEditor;

public unsafe class LanguageTests
{
    [Fact]
    public void TheTokenReaderSkipsCommentsAndStringsAndMovesPastWhatItFinds()
    {
        using NativeEditor editor = new NativeEditor("f(\"(\" /* ) */, ')');\nint a;");
        Position start = new Position();
        Call("C", (p, n) => SetLanguage(editor, p));
        SetTokenReaderPosition(editor, &start);
        Assert.Equal("0:1-0:2 0:18-0:19 none 0:1-0:2 none", string.Join(" ", Next(editor, true, TokenId.OpenParenthesis), Next(editor, true, TokenId.CloseParenthesis),
            Next(editor, true, TokenId.CloseParenthesis), Next(editor, false, TokenId.OpenParenthesis), Next(editor, false, TokenId.OpenParenthesis)));
        MoveTokenReaderPositionToLineEnd(editor);
        Assert.Equal("1:0-1:3", Next(editor, true, TokenId.Keyword));

        editor.Start(new TextChangeInfo { disableRealTimeChecking = 1 });
        Call("char", (p, n) => ReplaceLines(editor, 1, 1, p, n));
        ApplyTextChange(editor);
        SetTokenReaderPosition(editor, &start);
        Assert.Equal("1:0-1:3", Next(editor, true, TokenId.Keyword));
        ClearTokenReaderCache(editor);
        SetTokenReaderPosition(editor, &start);
        Assert.Equal("1:0-1:4", Next(editor, true, TokenId.Keyword));
        Call("Plain", (p, n) => SetLanguage(editor, p));
        // With the Plain language no keyword tokens are found.
        Assert.Equal("none", Next(editor, false, TokenId.Keyword));
    }

    [Fact]
    public void BracesBalanceCountAndFold()
    {
        using NativeEditor editor = new NativeEditor("f()\n{\n  if (a[1]) { x; }\n  {\n  }\n}");
        bool balanced;
        int line, character;
        Call("C", (p, n) => SetLanguage(editor, p));
        editor.Select(2, 8, 2, 8);
        BalanceBlock(editor, &balanced);
        // The caret at 2:8 sits inside [1], so the first BalanceBlock takes that innermost pair
        // and the second widens to the enclosing (a[1]).
        BalanceBlock(editor, &balanced);
        Assert.Equal("(a[1])", editor.Selected);
        // Looking back from 5:0, the call with 2 gives the } at 2:17, while the call with 3 gets
        // -1 in both outputs.
        GetLastClosedBraceBefore(editor, 5, 0, 2, &line, &character);
        Assert.Equal((2, 17), (line, character));
        GetLastClosedBraceBefore(editor, 5, 0, 3, &line, &character);
        Assert.Equal((-1, -1), (line, character));
        editor.Select(0, 0, 0, 0);
        BalanceBlock(editor, &balanced);
        // At 0:0 no block encloses the caret, so balanced is false.
        Assert.False(balanced);

        SetOutliningNodeStateForLine(editor, 1, false, true);
        Assert.Equal(2, editor.Editor.CollapsedNodes.Count);
        SetOutliningNodeStateForLine(editor, 1, true, false);
        Assert.Equal(27, editor.Editor.CollapsedNodes.Single());
        Call("x", (p, n) => InsertLines(editor, 0, p, n));
        // Inserting "x" as a new first line adds two characters, moving the node to 29.
        Assert.Equal(29, editor.Editor.CollapsedNodes.Single());
    }

    [Theory]
    [InlineData("foo", "", 0, 0, "0:0-0:3")]
    [InlineData("foo", "c", 0, 0, "0:4-0:7")]
    [InlineData("foo", "w", 0, 5, "1:0-1:3")]
    [InlineData("foo", "u", 1, 0, "0:8-0:11")]
    [InlineData("o+d", "r", 0, 0, "0:9-0:12")]
    [InlineData("f?o*", "*", 0, 1, "0:4-0:12")]
    [InlineData("foo", "s", 0, 0, "1:0-1:3")]
    [InlineData("foo", "W", 1, 1, "0:0-0:3")]
    [InlineData("foo", "", 1, 1, "0:0-0:0")]
    public void FindNextHonoursEachOption(string text, string options, int line, int character, string found)
    {
        using NativeEditor editor = new NativeEditor("Foo foo food\nfoo");
        TextRange* range = stackalloc TextRange[] { new TextRange { start = new Position { line = line, character = character } } };
        editor.Select(1, 0, 1, 3);
        Call(text, (p, n) => FindNext(editor, p, options.Contains('c'), options.Contains('w'), options.Contains('u'), options.Contains('r'),
            options.Contains('*'), options.Contains('s'), options.Contains('W'), range));
        Assert.Equal(found, Format(*range));
    }

    [Fact]
    public void ReplaceAllIsOneChangeWithARangePerReplacement()
    {
        using NativeEditor editor = new NativeEditor("a.b ab a.c");
        int count;
        editor.Listen();
        // Listening starts before both ReplaceAll calls, yet Heard ends with a single entry: the
        // native call's two replacements form one change.
        editor.Editor.ReplaceAll("q", "", false, false, false, false, false);
        fixed (char* find = "a.", replace = "xy")
        {
            // Without the regex flag "a." is literal, so only a.b and a.c change, "ab" stays, and
            // count is 2.
            ReplaceAll(editor, find, replace, false, false, false, false, false, &count);
        }
        Assert.Equal((2, "xyb ab xyc", "None 0 0;"), (count, editor.Text, editor.Heard));
        Undo(editor);
        // With regex on, $2$1 swaps the captured dot and letter. Each result keeps its find range
        // in the old text and its replace range in the new one: the second match a.c spans 7-10
        // before and c. spans 6-8 after, because the first replacement made the text one character
        // shorter.
        ISearchResultSet results = editor.Editor.ReplaceAll(@"a(\.)(\w)", "$2$1", false, false, true, false, false);
        Assert.Equal("b. ab c.", editor.Text);
        ISearchResult second = results.Results[1];
        Assert.Equal((2, 7, 10, 6, 8), (results.Results.Count, second.FindSnapshotRange.TextRange.StartOffset, second.FindSnapshotRange.TextRange.EndOffset,
            second.ReplaceSnapshotRange.TextRange.StartOffset, second.ReplaceSnapshotRange.TextRange.EndOffset));
    }

    private static string Next(NativeEditor editor, bool forward, TokenId id)
    {
        TextRange range;
        bool found;
        // Next returns "none" instead of a range when the call leaves found false.
        GetRangeForNextTokenWithId(editor, forward, (int) id, &range, &found);
        return found ? Format(range) : "none";
    }

    private static string Format(TextRange range)
    {
        return range.start.line + ":" + range.start.character + "-" + range.end.line + ":" + range.end.character;
    }
}

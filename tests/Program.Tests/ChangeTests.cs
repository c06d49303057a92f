using System.IO;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

public unsafe class ChangeTests
{
    [Fact]
    public void GroupedChangeIsAnnouncedOnceAndUndoneInOneStep()
    {
        using NativeEditor editor = new NativeEditor("a");
        bool can;
        editor.Listen();
        editor.Start(new TextChangeInfo { diffStage = 2, appliedLocally = 1 });
        editor.Append("b");
        editor.Append("c\0");
        Assert.Equal("a\r\nb\r\nc ", editor.Text);
        Assert.Equal(string.Empty, editor.Heard);
        Assert.Equal(Result.Success, Module1.ApplyTextChange(editor.Handle));
        Module1.InvalidCharsReplacedForLastTextChange(editor.Handle, &can);
        Assert.True(can);
        Assert.Equal("None 2 1;", editor.Heard);

        Assert.Equal(Result.Success, Module1.Undo(editor.Handle));
        Assert.Equal("a", editor.Text);
        Module1.CanRedo(editor.Handle, &can);
        Assert.True(can);
        Assert.Equal(Result.Success, Module1.Redo(editor.Handle));
        Assert.Equal("a\r\nb\r\nc ", editor.Text);
        Assert.Equal(Result.InvalidOperation, Module1.Redo(editor.Handle));
        Module1.ClearUndoHistory(editor.Handle);
        Module1.CanUndo(editor.Handle, &can);
        Assert.False(can);
        Assert.Equal(Result.InvalidOperation, Module1.Undo(editor.Handle));
        Assert.Equal(Result.InvalidOperation, Module1.ApplyTextChange(editor.Handle));
        Assert.Equal(Result.InvalidOperation, Module1.ApplyEmptyTextChange(editor.Handle));
    }

    [Fact]
    public void CancelledChangeIsRevertedUnannouncedAndEmptyChangeAnnounced()
    {
        using NativeEditor editor = new NativeEditor("a");
        bool canUndo;
        Module1.ClearUndoHistory(editor.Handle);
        editor.Listen();
        editor.Start();
        editor.Append("b");
        Module1.CancelTextChange(editor.Handle);
        Assert.Equal("a", editor.Text);
        Assert.Equal(string.Empty, editor.Heard);

        editor.Start(new TextChangeInfo { diffStage = 1 });
        editor.Append("c");
        Assert.Equal(Result.Success, Module1.ApplyEmptyTextChange(editor.Handle));
        Assert.Equal("a", editor.Text);
        Assert.Equal("None 1 0;", editor.Heard);
        Module1.CanUndo(editor.Handle, &canUndo);
        Assert.False(canUndo);
    }

    [Fact]
    public void MergeableChangesAreCountedAndUndoneTogetherButForACustomUnit()
    {
        using NativeEditor editor = new NativeEditor();
        int count;
        Module1.StartMergeableTextChangeMode(editor.Handle, true);
        editor.Append("a");
        editor.Append("b");
        editor.Start(new TextChangeInfo { customUndoUnit = 1 });
        editor.Append("c");
        Module1.ApplyTextChange(editor.Handle);
        editor.Append("d");
        Module1.StopMergeableTextChangeMode(editor.Handle);
        editor.Append("e");
        Module1.GetNumMergeableTextChanges(editor.Handle, &count);
        Assert.Equal(4, count);
        string[] texts = { "a\r\nb\r\nc\r\nd", "a\r\nb\r\nc", "a\r\nb", string.Empty };
        foreach (string text in texts)
        {
            Module1.Undo(editor.Handle);
            Assert.Equal(text, editor.Text);
        }

        Module1.StartMergeableTextChangeMode(editor.Handle, false);
        editor.Append("f");
        editor.Append("g");
        Module1.Undo(editor.Handle);
        Assert.Equal("f", editor.Text);
    }

    [Fact]
    public void SaveFileWritesTheNamedEncodingOrTheCodePage()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "a.c");
        using NativeEditor editor = new NativeEditor("\u00e9\nb");
        int codepage;
        Assert.Equal(Result.Success, Save(editor, file, "utf-16", true));
        Assert.Equal("\u00e9\r\nb", File.ReadAllText(file));
        Assert.True(editor.Editor.IsModified);

        Module1.SetContentsCodepage(editor.Handle, 1252);
        Module1.GetContentsCodepage(editor.Handle, &codepage);
        Assert.Equal(Result.Success, Save(editor, file, string.Empty, false));
        Assert.Equal(new byte[] { 0xe9, 13, 10, (byte) 'b' }, File.ReadAllBytes(file));
        Assert.Equal(1252, codepage);
        Assert.False(editor.Editor.IsModified);
        Module1.SetModified(editor.Handle, true);
        Assert.True(editor.Editor.IsModified);

        Assert.Equal(Result.AccessDenied, Save(editor, folder, string.Empty, false));
        Assert.Equal(Result.DirectoryNotFound, Save(editor, Path.Combine(folder, "missing", "a.c"), string.Empty, false));
        Assert.Equal(Result.Failure, Save(editor, file, "no-such-format", false));
        Directory.Delete(folder, true);
    }

    private static Result Save(NativeEditor editor, string file, string format, bool asCopy)
    {
        fixed (char* name = file, type = format)
        {
            return Module1.SaveFile(editor.Handle, name, type, asCopy);
        }
    }
}

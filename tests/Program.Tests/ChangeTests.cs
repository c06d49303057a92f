/*
 * Exercises the editor's text-change, undo and save calls through a NativeEditor wrapper. Most
 * tests open a change with Start, add text with Append, then apply, cancel or empty it. Each then
 * checks the editor's text, what the listener heard and the undo state. The last test saves into a
 * fresh temporary folder and checks the file bytes and the result codes.
 */
using System.IO;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;

public unsafe class ChangeTests
{
    [Fact]
    public void GroupedChangeIsAnnouncedOnceAndUndoneInOneStep()
    {
        using NativeEditor editor = new NativeEditor("a");
        bool replaced, canUndo, canRedo;
        editor.Listen();
        // Heard stays empty until ApplyTextChange. The two Appends are then announced once, as one
        // change carrying the stage and the local flag given here ("None 2 1;").
        editor.Start(new TextChangeInfo { diffStage = 2, appliedLocally = 1 });
        editor.Append("b");
        // The trailing \0 is reported through InvalidCharsReplacedForLastTextChange, and it ends
        // up as a space: "a" plus "b" plus "c\0" reads "a\r\nb\r\nc ".
        editor.Append("c\0");
        Assert.Equal(string.Empty, editor.Heard);
        ApplyTextChange(editor);
        InvalidCharsReplacedForLastTextChange(editor, &replaced);
        Assert.True(replaced && editor.Heard == "None 2 1;");

        // The grouped change undoes in one step, back to "a".
        Undo(editor);
        Assert.Equal("a", editor.Text);
        CanRedo(editor, &canRedo);
        Redo(editor);
        Assert.Equal("a\r\nb\r\nc ", editor.Text);
        // Once the history is cleared, nothing is left to undo or redo. With no change open, Redo,
        // Undo, ApplyTextChange and ApplyEmptyTextChange all give InvalidOperation.
        ClearUndoHistory(editor);
        CanUndo(editor, &canUndo);
        Assert.True(canRedo && !canUndo);
        Assert.Equal(Result.InvalidOperation, Redo(editor));
        Assert.Equal(Result.InvalidOperation, Undo(editor));
        Assert.Equal(Result.InvalidOperation, ApplyTextChange(editor));
        Assert.Equal(Result.InvalidOperation, ApplyEmptyTextChange(editor));
    }

    [Fact]
    public void CancelledChangeIsRevertedUnannouncedAndEmptyChangeAnnounced()
    {
        using NativeEditor editor = new NativeEditor("a");
        bool canUndo;
        ClearUndoHistory(editor);
        editor.Listen();
        editor.Start();
        editor.Append("b");
        // The cancelled "b" is dropped without being heard. The empty change drops "c" too, but it
        // is still announced with its stage, "None 1 0;", and leaves nothing to undo.
        CancelTextChange(editor);
        editor.Start(new TextChangeInfo { diffStage = 1 });
        editor.Append("c");
        ApplyEmptyTextChange(editor);
        CanUndo(editor, &canUndo);
        Assert.Equal(("a", "None 1 0;", false), (editor.Text, editor.Heard, canUndo));
    }

    [Fact]
    public void MergeableChangesAreCountedAndUndoneTogetherButForACustomUnit()
    {
        using NativeEditor editor = new NativeEditor();
        int count;
        StartMergeableTextChangeMode(editor, true);
        editor.Append("a");
        editor.Append("b");
        // Undo trace: the first Undo removes "e", the next "d", then "c" with its custom unit, and
        // the last removes "a" and "b" together, leaving the empty text.
        editor.Start(new TextChangeInfo { customUndoUnit = 1 });
        editor.Append("c");
        ApplyTextChange(editor);
        editor.Append("d");
        StopMergeableTextChangeMode(editor);
        editor.Append("e");
        GetNumMergeableTextChanges(editor, &count);
        Assert.Equal(4, count);
        foreach (string text in new[] { "a\r\nb\r\nc\r\nd", "a\r\nb\r\nc", "a\r\nb", string.Empty })
        {
            Undo(editor);
            Assert.Equal(text, editor.Text);
        }

        // Here one Undo removes only "g", leaving "f".
        StartMergeableTextChangeMode(editor, false);
        editor.Append("f");
        editor.Append("g");
        Undo(editor);
        Assert.Equal("f", editor.Text);
    }

    [Fact]
    public void SaveFileWritesTheNamedEncodingOrTheCodePage()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        string file = Path.Combine(folder, "a.c");
        using NativeEditor editor = new NativeEditor("\u00e9\nb");
        // The copy in "utf-16" writes \n as \r\n and leaves IsModified set. The plain save with
        // code page 1252 writes é as 0xE9 and clears it.
        Save(editor, file, "utf-16", true);
        Assert.True(File.ReadAllText(file) == "\u00e9\r\nb" && editor.Editor.IsModified);
        SetContentsCodepage(editor, 1252);
        Save(editor, file, string.Empty, false);
        Assert.Equal(new byte[] { 0xe9, 13, 10, (byte) 'b' }, File.ReadAllBytes(file));
        Assert.False(editor.Editor.IsModified);

        // A folder path gives AccessDenied, a missing folder DirectoryNotFound, and an unknown
        // format name Failure.
        Assert.Equal(Result.AccessDenied, Save(editor, folder, string.Empty, false));
        Assert.Equal(Result.DirectoryNotFound, Save(editor, Path.Combine(folder, "missing", "a.c"), string.Empty, false));
        Assert.Equal(Result.Failure, Save(editor, file, "no-such-format", false));
        Directory.Delete(folder, true);
    }

    private static Result Save(NativeEditor editor, string file, string format, bool asCopy)
    {
        // Both strings are pinned so that SaveFile gets char pointers, which are valid only inside
        // this block.
        fixed (char* name = file, type = format)
        {
            return SaveFile(editor, name, type, asCopy);
        }
    }
}

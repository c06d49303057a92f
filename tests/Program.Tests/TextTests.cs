using System;
using System.Threading;
using ActiproSoftware.Text;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

public unsafe class TextTests
{
    [Fact]
    public void ManagerMakesAndForgetsEditors()
    {
        ManagerInterface* first;
        ManagerInterface* second;
        Module1.GetManagerInstance(&first);
        Module1.GetManagerInstance(&second);
        Assert.True(first == second && Module1.GetEditorHandles((ManagerHandle*) first) == null && Module1.GetDocumentHandles((ManagerHandle*) first) == null);
        Editor one = Module1.CreateEditor((ManagerHandle*) first);
        Editor two = Module1.CreateEditor((ManagerHandle*) first);
        Module1.DestroyEditor((ManagerHandle*) first, one);
        Module1.DestroyEditor((EditorDeleter*) null, two);
        Assert.DoesNotContain(one, Manager.Instance.Editors);
        Assert.DoesNotContain(two, Manager.Instance.Editors);

        fixed (char* a = "Undo", b = "Redo")
        {
            char** messages = stackalloc char*[] { a, b };
            Assert.Equal(Result.Success, Module1.InitializeMessages((ManagerHandle*) first, messages, 2));
        }
        Assert.Equal(new[] { "Undo", "Redo" }, Manager.Instance.Messages);
    }

    [Fact]
    public void TextIsReadAndEditedByLines()
    {
        using NativeEditor editor = new NativeEditor();
        editor.Append("a\r\nb\rc\nd");
        Assert.Equal(4, editor.Lines);
        Assert.Equal("a\r\nb\r\nc\r\nd", editor.Text);
        Assert.Equal("c", editor.Take(p => Module1.GetLineText(editor.Handle, (char**) p, 2)));
        Assert.Equal("b\r\nc", editor.Take(p => Module1.GetLinesText(editor.Handle, (char**) p, 1, 2)));

        Position position = new Position { line = 0, character = 1 };
        Position* at = &position;
        Assert.Equal(Result.Success, NativeEditor.Call("X\nY", (p, n) => Module1.InsertText(editor.Handle, at, p, n)));
        NativeEditor.Call("L", (p, n) => Module1.InsertLines(editor.Handle, 2, p, n));
        NativeEditor.Call("E", (p, n) => Module1.InsertLines(editor.Handle, 6, p, n));
        Assert.Equal("aX\r\nY\r\nL\r\nb\r\nc\r\nd\r\nE", editor.Text);

        TextRange range = new TextRange { start = position, end = new Position { line = 2 } };
        Module1.DeleteText(editor.Handle, &range);
        Module1.DeleteLines(editor.Handle, 1, 1);
        Assert.Equal("aL\r\nc\r\nd\r\nE", editor.Text);
        Module1.DeleteLines(editor.Handle, 2, 2);
        NativeEditor.Call("R\nS", (p, n) => Module1.ReplaceLines(editor.Handle, 0, 1, p, n));
        Assert.Equal("R\r\nS\r\nc", editor.Text);
        Module1.DeleteLines(editor.Handle, 0, 3);
        Assert.Equal(1, editor.Lines);
    }

    [Fact]
    public void ReadOnlyEditorRefusesEditsButLoadsText()
    {
        using NativeEditor editor = new NativeEditor("a");
        Module1.SetReadOnly(editor.Handle, true);
        Position position = new Position();
        Position* at = &position;
        Assert.Equal(Result.InvalidOperation, editor.Append("x"));
        Assert.Equal(Result.InvalidOperation, NativeEditor.Call("x", (p, n) => Module1.InsertText(editor.Handle, at, p, n)));
        Assert.Throws<InvalidOperationException>(() => Module1.DeleteLines(editor.Handle, 0, 1));
        Assert.Equal("a", editor.Text);
        Assert.Equal(Result.Success, NativeEditor.Call("loaded", (p, n) => Module1.SetText(editor.Handle, p)));
        Assert.Equal("loaded", editor.Text);
    }

    [Fact]
    public void DeleteTextThrowsForARangeOutsideTheText()
    {
        using NativeEditor editor = new NativeEditor("ab\ncd");
        TextRange* range = stackalloc TextRange[] { new TextRange { end = new Position { line = 2 } } };
        Assert.Throws<ArgumentOutOfRangeException>(() => Module1.DeleteText(editor.Handle, range));
        Assert.Equal("ab\r\ncd", editor.Text);
    }

    [Fact]
    public void SnapshotKeepsItsTextAfterAnEdit()
    {
        using NativeEditor editor = new NativeEditor("one\r\ntwo");
        SnapshotInterface* snapshot;
        char* text;
        Module1.GetCurrentSnapshot(editor.Handle, &snapshot);
        SnapshotHandle* handle = (SnapshotHandle*) snapshot;
        editor.Append("three");
        Module1.GetText(handle, &text);
        Assert.Equal("one\ntwo", new string(text));
        Module1.FreeText(handle, text);
        Module1.GetLineText(handle, &text, 1);
        Assert.Equal("two", new string(text));
        Module1.FreeText(handle, text);
        Module1.FreeSnapshotRoot((SnapshotRoot*) ((byte*) handle + 4));
        Module1.FreeMemorySized(handle, 8);
    }

    [Fact]
    public void ParseDispatcherReadsEachNewSnapshotUntilDisposed()
    {
        using NativeEditor editor = new NativeEditor("a");
        editor.Append("b");
        ITextSnapshot snapshot = editor.Editor.Document.CurrentSnapshot;
        Assert.True(SpinWait.SpinUntil(() => editor.Editor.ParsedSnapshot == snapshot, 5000));
        Assert.Equal(Result.Success, Module1.DisposeParseRequestsDispatcher(null));
        Assert.Equal(Result.Success, editor.Append("c"));
        Thread.Sleep(50);
        Assert.Same(snapshot, editor.Editor.ParsedSnapshot);
    }
}

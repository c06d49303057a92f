/*
 * Covers the manager singleton, reading and editing by lines, read-only rules, snapshots and the
 * background parser through the native entry points. Text goes in with \n and reads back from the
 * editor with \r\n line ends, while snapshot text uses \n.
 */
using System;
using System.Threading;
using ActiproSoftware.Text;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;
using static NativeEditor;

public unsafe class TextTests
{
    [Fact]
    public void ManagerMakesAndForgetsEditors()
    {
        ManagerInterface* first;
        ManagerInterface* second;
        GetManagerInstance(&first);
        GetManagerInstance(&second);
        // Both calls return the same manager, and no editor or document handles exist before any
        // are made.
        Assert.True(first == second && GetEditorHandles((ManagerHandle*) first) == null && GetDocumentHandles((ManagerHandle*) first) == null);
        Editor one = CreateEditor((ManagerHandle*) first);
        Editor two = CreateEditor((ManagerHandle*) first);
        DestroyEditor((ManagerHandle*) first, one);
        // An editor can be destroyed through the manager handle or through a null deleter; either
        // way it leaves Manager.Instance.Editors.
        DestroyEditor((EditorDeleter*) null, two);
        Assert.DoesNotContain(one, Manager.Instance.Editors);
        Assert.DoesNotContain(two, Manager.Instance.Editors);

        fixed (char* a = "Undo", b = "Redo")
        {
            char** messages = stackalloc char*[] { a, b };
            // The messages are copied, because the strings stop being pinned once fixed ends.
            InitializeMessages((ManagerHandle*) first, messages, 2);
        }
        Assert.Equal(new[] { "Undo", "Redo" }, Manager.Instance.Messages);
    }

    [Fact]
    public void TextIsReadAndEditedByLines()
    {
        using NativeEditor editor = new NativeEditor();
        int lines;
        // \r\n, \r and \n all count as line breaks and are stored as \r\n, which gives four lines.
        editor.Append("a\r\nb\rc\nd");
        GetNumLines(editor, &lines);
        Assert.Equal(4, lines);
        Assert.Equal("a\r\nb\r\nc\r\nd", editor.Text);
        Assert.Equal("c", editor.Take(p => GetLineText(editor, (char**) p, 2)));
        Assert.Equal("b\r\nc", editor.Take(p => GetLinesText(editor, (char**) p, 1, 2)));

        Position position = new Position { line = 0, character = 1 };
        Position* at = &position;
        Call("X\nY", (p, n) => InsertText(editor, at, p, n));
        Call("L", (p, n) => InsertLines(editor, 2, p, n));
        Call("E", (p, n) => InsertLines(editor, 6, p, n));
        Assert.Equal("aX\r\nY\r\nL\r\nb\r\nc\r\nd\r\nE", editor.Text);

        TextRange range = new TextRange { start = position, end = new Position { line = 2 } };
        // position is still 0:1, so deleting to 2:0 removes "X", "Y" and their breaks, leaving
        // "aL".
        DeleteText(editor, &range);
        DeleteLines(editor, 1, 1);
        Assert.Equal("aL\r\nc\r\nd\r\nE", editor.Text);
        DeleteLines(editor, 2, 2);
        Call("R\nS", (p, n) => ReplaceLines(editor, 0, 1, p, n));
        Assert.Equal("R\r\nS\r\nc", editor.Text);
    }

    [Fact]
    public void ReadOnlyEditorRefusesEditsButLoadsText()
    {
        using NativeEditor editor = new NativeEditor("a");
        SetReadOnly(editor, true);
        // Append and Undo report InvalidOperation as a result, while DeleteLines throws
        // InvalidOperationException; SetText still loads new text.
        Assert.True(editor.Append("x") == Result.InvalidOperation && Undo(editor) == Result.InvalidOperation);
        Assert.Throws<InvalidOperationException>(() => DeleteLines(editor, 0, 1));
        Assert.Equal("a", editor.Text);
        Assert.Equal(Result.Success, Call("loaded", (p, n) => SetText(editor, p)));
        Assert.Equal("loaded", editor.Text);
    }

    [Fact]
    public void SnapshotKeepsItsTextAfterAnEdit()
    {
        using NativeEditor editor = new NativeEditor("one\r\ntwo");
        SnapshotInterface* snapshot;
        char* text;
        GetCurrentSnapshot(editor, &snapshot);
        SnapshotHandle* handle = (SnapshotHandle*) snapshot;
        editor.Append("three");
        GetText(handle, &text);
        // The snapshot still holds the text from before the append.
        Assert.Equal("one\ntwo", new string(text));
        FreeText(handle, text);
        GetLineText(handle, &text, 1);
        Assert.Equal("two", new string(text));
        FreeText(handle, text);
        // The handle is eight bytes with its root at offset 4, and the root and the block are
        // freed separately.
        FreeSnapshotRoot((SnapshotRoot*) ((byte*) handle + 4));
        FreeMemorySized(handle, 8);
    }

    [Fact]
    public void ParseDispatcherReadsEachNewSnapshotUntilDisposed()
    {
        using NativeEditor editor = new NativeEditor("a");
        editor.Append("b");
        ITextSnapshot snapshot = editor.Editor.Document.CurrentSnapshot;
        // The background parser reaches the current snapshot within five seconds.
        Assert.True(SpinWait.SpinUntil(() => editor.Editor.ParsedSnapshot == snapshot, 5000));
        // After disposal with a null argument, a later append is not parsed within 50 ms.
        Assert.Equal(Result.Success, DisposeParseRequestsDispatcher(null));
        editor.Append("c");
        Thread.Sleep(50);
        Assert.Same(snapshot, editor.Editor.ParsedSnapshot);
    }
}

/*
 * Tests drive the bridge through NativeEditor, which builds the native handle block the host would
 * pass and calls Module1's entry points with it. Strings go in pinned for a single call and come
 * back in native blocks that Take reads and then frees. Listen records in Heard each change the
 * editor reports. Dispose destroys the editor and then frees its roots and the block, so the
 * handle must not be used after it.
 */
using System;
using System.Runtime.InteropServices;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gets a pointer to the pinned text and its length; the pointer is valid only until the call
/// returns.
/// </summary>
internal unsafe delegate Result TextCall(char* text, int length);

/// <summary>An editor in a native handle, laid out as the host lays it: [4] editor root, [12] view root.</summary>
internal sealed unsafe class NativeEditor : IDisposable
{
    public readonly SourceEditorHandle* Handle;
    public string Heard = string.Empty;
    private EditorEventHandlers.TextChangedCallback callback;

    /// <summary>
    /// The first int is zeroed and the view root holds a null target; a non-null text is set
    /// through the bridge, and that call must succeed.
    /// </summary>
    public NativeEditor(string text = null)
    {
        ManagerInterface* manager;
        GetManagerInstance(&manager);
        byte* block = (byte*) AllocateMemory(16);
        *(int*) block = 0;
        *(int*) (block + 4) = (int) (IntPtr) GCHandle.Alloc(CreateEditor((ManagerHandle*) manager));
        *(int*) (block + 12) = (int) (IntPtr) GCHandle.Alloc(null);
        Handle = (SourceEditorHandle*) block;
        if (text != null)
        {
            Assert.Equal(Result.Success, Call(text, (p, n) => SetText(Handle, p)));
        }
    }

    public static implicit operator SourceEditorHandle*(NativeEditor editor) => editor.Handle;

    public Editor Editor => GetEditor((EditorRoot*) ((byte*) Handle + 4));

    public string Text => Take(p => GetText(Handle, (char**) p));

    public string Selected => Take(p => GetSelectedText(Handle, (char**) p));

    /// <summary>Selects in the active view, as the host's three-argument SetSelection does.</summary>
    public void Select(int startLine, int startCharacter, int endLine, int endCharacter, SelectionType type = SelectionType.Stream)
    {
        TextRange range = new TextRange { start = new Position { line = startLine, character = startCharacter }, end = new Position { line = endLine, character = endCharacter } };
        SetSelection(Handle, &range, type, SelectedTextColoring.Normal);
    }

    public Result Act(string command)
    {
        return Call(command, (p, n) => ExecuteEditActionCommand(Handle, p));
    }

    public Result Append(string text)
    {
        return Call(text, (p, n) => AppendLines(Handle, p, n));
    }

    /// <summary>Hears each applied change as the host does, through the handlers that CreateView keeps.</summary>
    public void Listen()
    {
        // The delegate is kept in a field so it is not collected while the editor holds its
        // function pointer; each change appends "kind diffStage appliedLocally;" to Heard.
        callback = (kind, diffStage, appliedLocally) => Heard += kind + " " + diffStage + " " + appliedLocally + ";";
        EditorCallbacks callbacks = new EditorCallbacks { textChanged = Marshal.GetFunctionPointerForDelegate(callback) };
        Editor.Handlers = new EditorEventHandlers(&callbacks);
    }

    public void Start(TextChangeInfo info = default)
    {
        StartTextChange(Handle, &info);
    }

    public static Result Call(string text, TextCall call)
    {
        fixed (char* pointer = text)
        {
            return call(pointer, text.Length);
        }
    }

    /// <summary>A string the bridge returns in a native block, freed after reading.</summary>
    public string Take(Func<IntPtr, Result> call)
    {
        char* text;
        // The bridge writes a native string pointer into the local; the text is read up to its
        // terminating null character before the block is freed.
        Assert.Equal(Result.Success, call((IntPtr) (&text)));
        string result = new string(text);
        FreeNativeString(Handle, text);
        return result;
    }

    /// <summary>A preferences or resource manager handle, laid out as the host lays it: [4] the root.</summary>
    public static void* Rooted(object target)
    {
        int* handle = (int*) AllocateMemory(8);
        handle[0] = 0;
        handle[1] = (int) (IntPtr) GCHandle.Alloc(target);
        return handle;
    }

    public void Dispose()
    {
        // The editor is destroyed first because Editor reads the root at offset 4, which
        // FreeEditorRoot releases; the block holding both roots is freed last.
        DestroyEditor((ManagerHandle*) null, Editor);
        FreeEditorRoot((EditorRoot*) ((byte*) Handle + 4));
        FreeViewRoot((ViewRoot*) ((byte*) Handle + 12));
        FreeMemorySized(Handle, 16);
    }
}

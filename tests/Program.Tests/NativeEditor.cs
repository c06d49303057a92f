using System;
using System.Runtime.InteropServices;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal unsafe delegate Result TextCall(char* text, int length);

/// <summary>An editor in a native handle, laid out as the host lays it: [4] editor root, [12] view root.</summary>
internal sealed unsafe class NativeEditor : IDisposable
{
    public readonly SourceEditorHandle* Handle;
    public string Heard = string.Empty;
    private EditorEventHandlers.TextChangedCallback callback;

    public NativeEditor(string text = null)
    {
        ManagerInterface* manager;
        Module1.GetManagerInstance(&manager);
        byte* block = (byte*) Module1.AllocateMemory(16);
        *(int*) block = 0;
        *(int*) (block + 4) = (int) (IntPtr) GCHandle.Alloc(Module1.CreateEditor((ManagerHandle*) manager));
        *(int*) (block + 12) = (int) (IntPtr) GCHandle.Alloc(null);
        Handle = (SourceEditorHandle*) block;
        if (text != null)
        {
            Assert.Equal(Result.Success, Call(text, (p, n) => Module1.SetText(Handle, p)));
        }
    }

    public Editor Editor => Module1.GetEditor((EditorRoot*) ((byte*) Handle + 4));

    public string Text => Take(p => Module1.GetText(Handle, (char**) p));

    public int Lines
    {
        get
        {
            int lines;
            Module1.GetNumLines(Handle, &lines);
            return lines;
        }
    }

    public string Selected => Take(p => Module1.GetSelectedText(Handle, (char**) p));

    /// <summary>Selects in the active view, as the host's three-argument SetSelection does.</summary>
    public void Select(int startLine, int startCharacter, int endLine, int endCharacter, SelectionType type = SelectionType.Stream)
    {
        TextRange range = new TextRange { start = new Position { line = startLine, character = startCharacter }, end = new Position { line = endLine, character = endCharacter } };
        Assert.Equal(Result.Success, Module1.SetSelection(Handle, &range, type, SelectedTextColoring.Normal));
    }

    public Result Act(string command)
    {
        return Call(command, (p, n) => Module1.ExecuteEditActionCommand(Handle, p));
    }

    public Result Append(string text)
    {
        return Call(text, (p, n) => Module1.AppendLines(Handle, p, n));
    }

    /// <summary>Hears each applied change as the host does, through the handlers that CreateView keeps.</summary>
    public void Listen()
    {
        callback = (kind, diffStage, appliedLocally) => Heard += kind + " " + diffStage + " " + appliedLocally + ";";
        EditorCallbacks callbacks = new EditorCallbacks { textChanged = Marshal.GetFunctionPointerForDelegate(callback) };
        Editor.Handlers = new EditorEventHandlers(&callbacks);
    }

    public void Start(TextChangeInfo info = default)
    {
        Assert.Equal(Result.Success, Module1.StartTextChange(Handle, &info));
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
        Assert.Equal(Result.Success, call((IntPtr) (&text)));
        string result = new string(text);
        Module1.FreeNativeString(Handle, text);
        return result;
    }

    public void Dispose()
    {
        Module1.DestroyEditor((ManagerHandle*) null, Editor);
        Module1.FreeEditorRoot((EditorRoot*) ((byte*) Handle + 4));
        Module1.FreeViewRoot((ViewRoot*) ((byte*) Handle + 12));
        Module1.FreeMemorySized(Handle, 16);
    }
}

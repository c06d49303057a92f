/*
 * Declares the values and shapes that pass between the native host and the managed editor: result
 * codes and option enums, plain int structs for positions, ranges, rectangles and change settings,
 * empty structs used only as pointer targets, and EditorEventHandlers. EditorEventHandlers turns
 * the host's textChanged function pointer into a Cdecl delegate once, at construction. Each
 * OnTextChanged call converts the editor's change type through Module1.ConvertTextChangeType and
 * then calls that delegate, if one was given.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Success is fixed at 0 and the other members follow from 1 in declaration order, so inserting or
/// reordering members changes their values.
/// </summary>
internal enum Result
{
    Success = 0,
    Failure,
    OutOfMemory,
    InvalidOperation,
    AccessDenied,
    DirectoryNotFound
}

internal enum TextChangeKind
{
    None,
    AutoComplete,
    Typing,
    Enter,
    Indent,
    Outdent,
    Backspace,
    OpenLine,
    Delete,
    Cut,
    Paste
}

internal enum SelectionType
{
    Stream,
    Block
}

internal enum SelectedTextColoring
{
    Normal,
    Inactive
}

internal enum ViewPlacement
{
    Top,
    Bottom
}

internal enum ErrorIndicatorKind
{
    Error,
    Warning
}

internal enum SourceLocationType
{
    None,
    Text,
    Margin
}

internal struct Position
{
    public int line;
    public int character;
}

internal struct TextRange
{
    public Position start;
    public Position end;
}

internal struct NativeRect
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}

/// <summary>
/// Every field is an int, booleans included, so the struct is six 4-byte values laid out in
/// declaration order.
/// </summary>
internal struct TextChangeInfo
{
    public int disableRealTimeChecking;
    public int customUndoUnit;
    public int diffStage;
    public int appliedLocally;
    public int editCharacterOffsetDeltaValue;
    public int shouldForceCharacterOffsetDeltaValue;
}

/// <summary>
/// The host's callbacks: textChanged is a native function taking (TextChangeKind kind, int
/// diffStage, int appliedLocally).
/// </summary>
internal struct EditorCallbacks
{
    public IntPtr textChanged;
}

// Native structs that the bridge only ever reaches through pointers; their layouts are the offsets
// Module1 reads.
internal struct SourceEditorHandle { }
internal struct SnapshotHandle { }
internal struct SnapshotInterface { }
internal struct ManagerHandle { }
internal struct ManagerInterface { }
internal struct PreferencesHandle { }
internal struct PreferencesHandlePtr { }
internal struct ResourceManagerHandle { }
internal struct ResourceManagerHandlePtr { }
internal struct EditorRoot { }
internal struct EditorAutoRoot { }
internal struct ViewRoot { }
internal struct ViewAutoRoot { }
internal struct SnapshotRoot { }
internal struct PreferencesRoot { }
internal struct ResourceManagerRoot { }
internal struct ManagedObjectRoot { }
internal struct NativeBufferHolder { }
internal struct SnippetEntry { }
internal struct SnippetEntryVector { }
internal struct EditorHandleList { }
internal struct DocumentHandleList { }
internal struct EditorDeleter { }
internal struct NativeView { }

/// <summary>
/// What the editor's views receive: passes each applied text change on to the host's
/// text-changed callback.
/// </summary>
internal sealed unsafe class EditorEventHandlers
{
    private readonly TextChangedCallback textChanged;

    internal EditorEventHandlers(EditorCallbacks* callbacks)
    {
        // A zero pointer leaves textChanged null; OnTextChanged then only converts the change type
        // and calls nothing.
        if (callbacks->textChanged != IntPtr.Zero)
        {
            textChanged = (TextChangedCallback) Marshal.GetDelegateForFunctionPointer(callbacks->textChanged, typeof(TextChangedCallback));
        }
    }

    /// <summary>
    /// The convention and parameter list must match the native function the host passes, because
    /// GetDelegateForFunctionPointer does not check them.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void TextChangedCallback(TextChangeKind kind, int diffStage, int appliedLocally);

    internal void OnTextChanged(ActiproSoftware.Text.ITextChangeType changeType, int diffStage, int appliedLocally)
    {
        TextChangeKind kind;
        Module1.ConvertTextChangeType(changeType, &kind);
        if (textChanged != null)
        {
            textChanged(kind, diffStage, appliedLocally);
        }
    }
}

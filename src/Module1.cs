/*
 * Bridges native callers to the managed source editor: each exported function receives a native
 * handle block whose fields, at fixed byte offsets, hold GCHandles stored as 32-bit ints. Small
 * Get helpers turn those slots back into the editor, view host, preferences, resource manager or
 * text snapshot, and the exported functions forward to those objects. Managed exceptions are
 * mapped to Result codes, mostly OutOfMemory, InvalidOperation or Failure. Text crosses the
 * boundary as char pointers, and strings going back out are written through char** by
 * CopyToNativeString and later released through FreeArray. The rest of the file covers native
 * memory: an aligned block allocator with a matching checked release, snippet-entry arrays and
 * vectors, and the 8-byte handle blocks for preferences, resources and snapshots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Native memory primitives used by the helpers below. AllocateElements treats a zero result
    /// from AllocateMemory as failure and calls FailAllocation. Buffers from AllocateArray are
    /// released in this file with FreeArray.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void* AllocateMemory(uint size);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void* AllocateArray(uint size);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void FreeMemory(void* memory);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void FreeArray(void* memory);

    /// <summary>
    /// Releases a block with its size. In this file the size is always 8, the size of the snapshot,
    /// preferences and resource-manager handle blocks.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void FreeMemorySized(void* memory, uint size);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void* MoveMemory(void* destination, void* source, uint size);

    /// <summary>
    /// AllocateElements calls this when count times elementSize would not fit in a uint, or when
    /// adding the alignment padding wraps around.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static partial void ThrowAllocationSizeOverflow();

    /// <summary>
    /// Called when an allocation returns zero, and by DeallocateElements when a large block's
    /// stored header fails its consistency checks.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static partial void FailAllocation();

    /// <summary>
    /// Maps the text library's change type onto the native TextChangeKind and writes it through
    /// kind, which must point at writable storage. Each case compares with == against one of the
    /// library's predefined change types, so a type object that is not one of those instances falls
    /// through to None.
    /// </summary>
    internal static unsafe void ConvertTextChangeType(ActiproSoftware.Text.ITextChangeType changeType, TextChangeKind* kind)
    {
        // The checks run in order and the first match wins. Any type not listed, including null,
        // reaches the final else and is reported as TextChangeKind.None.
        if (changeType == ActiproSoftware.Text.TextChangeTypes.AutoComplete)
        {
            *kind = TextChangeKind.AutoComplete;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Typing)
        {
            *kind = TextChangeKind.Typing;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Enter)
        {
            *kind = TextChangeKind.Enter;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Indent)
        {
            *kind = TextChangeKind.Indent;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Outdent)
        {
            *kind = TextChangeKind.Outdent;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Backspace)
        {
            *kind = TextChangeKind.Backspace;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.OpenLine)
        {
            *kind = TextChangeKind.OpenLine;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Delete)
        {
            *kind = TextChangeKind.Delete;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Cut)
        {
            *kind = TextChangeKind.Cut;
        }
        else if (changeType == ActiproSoftware.Text.TextChangeTypes.Paste)
        {
            *kind = TextChangeKind.Paste;
        }
        else
        {
            *kind = TextChangeKind.None;
        }
    }

    /// <summary>
    /// Unpacks an int laid out as 0xAARRGGBB into a WPF Color. When hasAlpha is false the top byte
    /// is ignored and the color is fully opaque.
    /// </summary>
    internal static System.Windows.Media.Color ToColor(int color, [MarshalAs(UnmanagedType.U1)] bool hasAlpha)
    {
        int alpha;
        if (hasAlpha)
        {
            // The shift is arithmetic, so a negative color gives a sign-extended result, but the
            // later byte cast keeps only the low 8 bits. For example, 0x80112233 shifts to
            // 0xFFFFFF80, which becomes alpha 0x80.
            alpha = color >> 24;
        }
        else
        {
            // With no alpha channel, 0xff makes the color opaque. For example, 0x00112233 becomes
            // A=0xFF, R=0x11, G=0x22, B=0x33.
            alpha = 0xff;
        }
        // Each byte cast truncates to the low 8 bits, which selects one channel after its shift:
        // red from bits 16–23, green from bits 8–15 and blue from bits 0–7.
        return System.Windows.Media.Color.FromArgb((byte) alpha, (byte) (color >> 16), (byte) (color >> 8), (byte) color);
    }

    /// <summary>
    /// The holder's first field is read as the buffer pointer and handed to FreeArray. The holder
    /// itself is not cleared, so a second call would release the same pointer again.
    /// </summary>
    internal static unsafe void ReleaseBuffer(NativeBufferHolder* holder)
    {
        FreeArray(*((void**) holder));
    }

    /// <summary>
    /// The root's first 4 bytes hold a GCHandle as an int. The handle is rebuilt from that value
    /// and its target object is returned. The same pattern appears in GetView, GetEditor,
    /// GetPreferences, GetResourceManager and GetSnapshot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe object GetManagedObject(ManagedObjectRoot* root)
    {
        // The slot is read as a 32-bit int, so this layout only works where a GCHandle value fits
        // in 32 bits.
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        return handle.Target;
    }

    /// <summary>
    /// Releases the GCHandle stored in the root and then zeroes the slot. The other Free*Root
    /// helpers in this file follow the same two steps.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeManagedObjectRoot(ManagedObjectRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        // Zeroing after Free keeps the root from holding the value of a handle that has already
        // been released.
        handle.Free();
        *((int*) root) = 0;
    }

    /// <summary>
    /// Allocates count elements of elementSize bytes. When aligned is set and the total is at least
    /// 4096 bytes, the result is rounded up to a 32-byte boundary, and the address of the real
    /// block is stored in the 4 bytes just before the returned pointer. DeallocateElements must
    /// receive the same count and elementSize so that it can find that header again.
    /// </summary>
    internal static unsafe void* AllocateElements(uint count, uint elementSize, [MarshalAs(UnmanagedType.U1)] bool aligned)
    {
        // A zero count returns null without allocating and without calling FailAllocation. Callers
        // must treat null as a valid empty result here.
        if (count == 0)
        {
            return null;
        }
        // Division-based overflow check. With elementSize 24, uint.MaxValue / 24 = 178956970, so a
        // count of 178956971 would overflow the multiplication and is rejected. An elementSize of
        // zero would make this division throw.
        if (uint.MaxValue / elementSize < count)
        {
            ThrowAllocationSizeOverflow();
        }
        void* result;
        uint size = count * elementSize;
        // Only large aligned requests, 0x1000 (4096) bytes or more, take the padded path. Smaller
        // ones, and all unaligned ones, come straight from AllocateMemory.
        if (aligned && (0x1000 <= size))
        {
            // Adds 35 bytes of padding: 31 to round up to a 32-byte boundary, plus 4 for the
            // header that stores the real block address.
            uint blockSize = size + 0x23;
            // If adding 35 wrapped around past uint.MaxValue, blockSize ends up no larger than
            // size, so the request is reported as an overflow.
            if (blockSize <= size)
            {
                ThrowAllocationSizeOverflow();
            }
            // The block address is handled as a uint, which assumes 32-bit pointers, as the rest
            // of this file does.
            uint block = (uint) AllocateMemory(blockSize);
            if (block == 0)
            {
                FailAllocation();
            }
            // Rounds block+35 down to a multiple of 32. For example, with block 0x10000004,
            // 0x10000027 & 0xffffffe0 = 0x10000020. That leaves 28 bytes before the result, so the
            // header write at result[-1] stays inside the block.
            result = (void*) ((block + 0x23) & 0xffffffe0);
            ((int*) result)[-1] = (int) block;
        }
        else
        {
            // Plain path for unaligned or sub-4096-byte requests. The pointer is returned as is,
            // with no header.
            result = AllocateMemory(size);
            if (result == null)
            {
                FailAllocation();
            }
        }
        return result;
    }

    /// <summary>
    /// Releases memory from AllocateElements. There is no aligned flag here: any block whose total
    /// size is 4096 bytes or more is assumed to carry the aligned header. Callers must therefore
    /// have allocated large blocks with aligned set.
    /// </summary>
    internal static unsafe void DeallocateElements(void* memory, uint count, uint elementSize)
    {
        // Repeats the allocation overflow check so that the size comparison below uses a product
        // that fits in a uint.
        if (count > (uint.MaxValue / elementSize))
        {
            FailAllocation();
        }
        // At or above 4096 bytes the pointer must be the aligned one. Its header is checked and
        // the pointer is swapped for the real block start before freeing.
        if (0x1000 <= (count * elementSize))
        {
            // An aligned result always sits on a 32-byte boundary, so any of the low 5 bits being
            // set means the pointer did not come from the aligned path.
            if ((((uint) memory) & 0x1f) != 0)
            {
                FailAllocation();
            }
            // Reads the real block address saved in the 4 bytes before the pointer by
            // AllocateElements.
            uint block = (uint) ((int*) memory)[-1];
            // The saved block must lie below the aligned pointer, because rounding only ever moves
            // forward from the block start.
            if (!(block < (uint) memory))
            {
                FailAllocation();
            }
            // The distance from block start to aligned pointer must be between 4 and 35 bytes. At
            // least 4 leaves room for the header, and at most 35 is the padding added. For
            // example, block 0x10000004 and pointer 0x10000020 give 28, which passes.
            uint offset = (uint) memory - block;
            if (offset < 4)
            {
                FailAllocation();
            }
            if (offset > 0x23)
            {
                FailAllocation();
            }
            // The real block start, not the aligned pointer, is what was allocated, so that is the
            // address freed.
            memory = (void*) block;
        }
        FreeMemory(memory);
    }

    /// <summary>
    /// Creates an 8-byte native snapshot handle wrapping the document's current snapshot and
    /// returns it through snapshot. If construction throws, the finally block frees the 8 bytes and
    /// the exception propagates to the caller.
    /// </summary>
    internal static unsafe Result GetCurrentSnapshot(SourceEditorHandle* editorHandle, SnapshotInterface** snapshot)
    {
        // The 8 bytes match the size later passed to FreeMemorySized for snapshot handles.
        SnapshotHandle* memory = (SnapshotHandle*) AllocateMemory(8);
        bool constructed = false;
        SnapshotHandle* snapshotHandle;
        try
        {
            if (memory != null)
            {
                // The editor handle keeps the editor's GCHandle slot at byte offset 4. Every
                // editor function below reads it the same way.
                NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
                // ConstructSnapshotHandle fills the new block around the snapshot. The flag is set
                // only after it returns, so a throw leaves constructed false.
                snapshotHandle = ConstructSnapshotHandle(memory, editor.Document.CurrentSnapshot);
                constructed = true;
            }
            else
            {
                // A failed allocation is not reported as an error: the caller receives a null
                // snapshot together with Result.Success.
                snapshotHandle = null;
                constructed = true;
            }
        }
        finally
        {
            // Runs only when an exception escaped before constructed was set, so a successfully
            // built handle is never freed here.
            if (!constructed)
            {
                FreeMemorySized(memory, 8);
            }
        }
        *snapshot = (SnapshotInterface*) snapshotHandle;
        // Reached only when no exception escaped, and then Success is returned even when
        // snapshotHandle is null.
        return Result.Success;
    }

    /// <summary>
    /// new string(char*) reads up to the first NUL, so text must be NUL-terminated. Only
    /// OutOfMemoryException is translated; any other exception from the editor propagates.
    /// </summary>
    internal static unsafe Result SetText(SourceEditorHandle* editorHandle, char* text)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetText(new string(text));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        return Result.Success;
    }

    /// <summary>
    /// The editor's text is copied out by CopyToNativeString, and its Result is returned as is. An
    /// out-of-memory failure during the copy or the read becomes Result.OutOfMemory.
    /// </summary>
    internal static unsafe Result GetText(SourceEditorHandle* editorHandle, char** text)
    {
        try
        {
            return CopyToNativeString(GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetText(), text);
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
    }

    /// <summary>
    /// Same pattern as GetText, for a single line. The line numbering convention comes from the
    /// editor's GetLineText.
    /// </summary>
    internal static unsafe Result GetLineText(SourceEditorHandle* editorHandle, char** text, int line)
    {
        try
        {
            return CopyToNativeString(GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetLineText(line), text);
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
    }

    /// <summary>
    /// Copies lineCount lines starting at firstLine as one native string.
    /// </summary>
    internal static unsafe Result GetLinesText(SourceEditorHandle* editorHandle, char** text, int firstLine, int lineCount)
    {
        try
        {
            return CopyToNativeString(GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetLinesText(firstLine, lineCount), text);
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
    }

    /// <summary>
    /// No exception handling here: any exception from the editor propagates, and numLines is
    /// written only on success.
    /// </summary>
    internal static unsafe Result GetNumLines(SourceEditorHandle* editorHandle, int* numLines)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *numLines = editor.GetNumLines();
        return Result.Success;
    }

    /// <summary>
    /// Builds the string from exactly length chars starting at text, so no NUL terminator is needed
    /// and embedded NULs are kept. InvalidOperationException from the editor becomes
    /// Result.InvalidOperation.
    /// </summary>
    internal static unsafe Result AppendLines(SourceEditorHandle* editorHandle, char* text, int length)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).AppendLines(new string(text, 0, length));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (InvalidOperationException)
        {
            return Result.InvalidOperation;
        }
        return Result.Success;
    }

    /// <summary>
    /// Converts the native line/character pair into a text-library position before inserting length
    /// chars there. The same position conversion is used by the snapshot, tooltip and token-reader
    /// functions below.
    /// </summary>
    internal static unsafe Result InsertText(SourceEditorHandle* editorHandle, Position* position, char* text, int length)
    {
        try
        {
            ActiproSoftware.Text.TextPosition insertPosition = new ActiproSoftware.Text.TextPosition(position->line, position->character, false);
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).InsertText(insertPosition, new string(text, 0, length));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (InvalidOperationException)
        {
            return Result.InvalidOperation;
        }
        return Result.Success;
    }

    /// <summary>
    /// Inserts length chars of text as lines at the given line. Both out-of-memory and
    /// invalid-operation failures are translated.
    /// </summary>
    internal static unsafe Result InsertLines(SourceEditorHandle* editorHandle, int line, char* text, int length)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).InsertLines(line, new string(text, 0, length));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (InvalidOperationException)
        {
            return Result.InvalidOperation;
        }
        return Result.Success;
    }

    /// <summary>
    /// Builds a position range from the native start and end pair. Unlike the insert functions,
    /// nothing is caught here, so editor exceptions propagate.
    /// </summary>
    internal static unsafe Result DeleteText(SourceEditorHandle* editorHandle, TextRange* range)
    {
        ActiproSoftware.Text.TextPositionRange positionRange = new ActiproSoftware.Text.TextPositionRange(range->start.line, range->start.character, range->end.line, range->end.character);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).DeleteText(positionRange);
        return Result.Success;
    }

    /// <summary>
    /// Deletes lineCount lines starting at firstLine. Exceptions are not translated.
    /// </summary>
    internal static unsafe Result DeleteLines(SourceEditorHandle* editorHandle, int firstLine, int lineCount)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).DeleteLines(firstLine, lineCount);
        return Result.Success;
    }

    /// <summary>
    /// Replaces lineCount lines from firstLine with the given text. The text is taken by length,
    /// not by NUL terminator.
    /// </summary>
    internal static unsafe Result ReplaceLines(SourceEditorHandle* editorHandle, int firstLine, int lineCount, char* text, int length)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ReplaceLines(firstLine, lineCount, new string(text, 0, length));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (InvalidOperationException)
        {
            return Result.InvalidOperation;
        }
        return Result.Success;
    }

    /// <summary>
    /// Opens a grouped text change. The native int flags count as true when nonzero, so any nonzero
    /// value, not only 1, enables them. The offset delta value is cast straight to the library enum
    /// without range checking.
    /// </summary>
    internal static unsafe Result StartTextChange(SourceEditorHandle* editorHandle, TextChangeInfo* info)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4))
            .StartTextChange(info->disableRealTimeChecking != 0, info->customUndoUnit != 0, info->diffStage, info->appliedLocally,
                (ActiproSoftware.Text.TextChangeOffsetDelta) info->editCharacterOffsetDeltaValue, info->shouldForceCharacterOffsetDeltaValue != 0);
        return Result.Success;
    }

    /// <summary>
    /// Abandons the change opened by StartTextChange. ApplyTextChange and ApplyEmptyTextChange are
    /// the alternatives that commit it.
    /// </summary>
    internal static unsafe Result CancelTextChange(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CancelTextChange();
        return Result.Success;
    }

    /// <summary>
    /// Commits the pending change. InvalidOperationException is checked before OutOfMemoryException
    /// here; the two are unrelated types, so the order does not change which code is returned.
    /// </summary>
    internal static unsafe Result ApplyTextChange(SourceEditorHandle* editorHandle)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ApplyTextChange();
        }
        catch (InvalidOperationException)
        {
            return Result.InvalidOperation;
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        return Result.Success;
    }

    /// <summary>
    /// Same error mapping as ApplyTextChange, for a commit that carries no text change.
    /// </summary>
    internal static unsafe Result ApplyEmptyTextChange(SourceEditorHandle* editorHandle)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ApplyEmptyTextChange();
        }
        catch (InvalidOperationException)
        {
            return Result.InvalidOperation;
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        return Result.Success;
    }

    /// <summary>
    /// StartMergeableTextChangeMode and StopMergeableTextChangeMode bracket a mode in the editor.
    /// GetNumMergeableTextChanges reads the editor's count.
    /// </summary>
    internal static unsafe Result StartMergeableTextChangeMode(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool mergeable)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).StartMergeableTextChangeMode(mergeable);
        return Result.Success;
    }

    internal static unsafe Result StopMergeableTextChangeMode(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).StopMergeableTextChangeMode();
        return Result.Success;
    }

    internal static unsafe Result GetNumMergeableTextChanges(SourceEditorHandle* editorHandle, int* count)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *count = editor.NumMergeableTextChanges;
        return Result.Success;
    }

    /// <summary>
    /// File name and format are NUL-terminated strings. The catch order matters: the specific
    /// access, directory and memory cases must come before the general Exception clause, which maps
    /// every other failure to Result.Failure.
    /// </summary>
    internal static unsafe Result SaveFile(SourceEditorHandle* editorHandle, char* fileName, char* fileFormat, [MarshalAs(UnmanagedType.U1)] bool asCopy)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SaveFile(new string(fileName), new string(fileFormat), asCopy);
        }
        catch (UnauthorizedAccessException)
        {
            return Result.AccessDenied;
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return Result.DirectoryNotFound;
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (Exception)
        {
            // Any failure not matched above, such as other I/O errors, ends up here, so the caller
            // sees a Result instead of an exception.
            return Result.Failure;
        }
        return Result.Success;
    }

    /// <summary>
    /// The codepage is stored on the editor as given, with no validation here.
    /// </summary>
    internal static unsafe Result SetContentsCodepage(SourceEditorHandle* editorHandle, int codepage)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ContentsCodepage = codepage;
        return Result.Success;
    }

    internal static unsafe Result GetContentsCodepage(SourceEditorHandle* editorHandle, int* codepage)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *codepage = editor.ContentsCodepage;
        return Result.Success;
    }

    /// <summary>
    /// SetReadOnly and SetModified write editor properties directly. GetReadOnly reads ReadOnly
    /// back into a one-byte bool.
    /// </summary>
    internal static unsafe Result SetReadOnly(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool readOnly)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ReadOnly = readOnly;
        return Result.Success;
    }

    internal static unsafe Result GetReadOnly(SourceEditorHandle* editorHandle, bool* readOnly)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *readOnly = editor.ReadOnly;
        return Result.Success;
    }

    internal static unsafe Result SetModified(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool modified)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).IsModified = modified;
        return Result.Success;
    }

    /// <summary>
    /// Selects a range in the view chosen by placement. The overload below passes null for the
    /// placement, leaving the choice to the editor.
    /// </summary>
    internal static unsafe Result SetSelection(SourceEditorHandle* editorHandle, TextRange* range, SelectionType selectionType, SelectedTextColoring coloring, ViewPlacement placement)
    {
        ActiproSoftware.Text.TextPositionRange positionRange = new ActiproSoftware.Text.TextPositionRange(range->start.line, range->start.character, range->end.line, range->end.character);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetSelection(positionRange, selectionType, coloring, placement);
        return Result.Success;
    }

    /// <summary>
    /// The four-argument form differs only in passing null as the view placement.
    /// </summary>
    internal static unsafe Result SetSelection(SourceEditorHandle* editorHandle, TextRange* range, SelectionType selectionType, SelectedTextColoring coloring)
    {
        ActiproSoftware.Text.TextPositionRange positionRange = new ActiproSoftware.Text.TextPositionRange(range->start.line, range->start.character, range->end.line, range->end.character);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetSelection(positionRange, selectionType, coloring, null);
        return Result.Success;
    }

    /// <summary>
    /// CaptureSelectionState, RestoreSelectionState and DiscardSelectionState each take a view
    /// placement, so a captured state is saved, restored or dropped per view.
    /// </summary>
    internal static unsafe Result CaptureSelectionState(SourceEditorHandle* editorHandle, ViewPlacement placement)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CaptureSelectionState(placement);
        return Result.Success;
    }

    internal static unsafe Result RestoreSelectionState(SourceEditorHandle* editorHandle, ViewPlacement placement)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).RestoreSelectionState(placement);
        return Result.Success;
    }

    internal static unsafe Result DiscardSelectionState(SourceEditorHandle* editorHandle, ViewPlacement placement)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).DiscardSelectionState(placement);
        return Result.Success;
    }

    /// <summary>
    /// CopyRange writes the editor's range for this line into the native TextRange.
    /// </summary>
    internal static unsafe Result GetSelectionRangeForLine(SourceEditorHandle* editorHandle, ViewPlacement placement, int line, TextRange* range)
    {
        CopyRange(GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetSelectionPositionRangeForLine(placement, line), range);
        return Result.Success;
    }

    /// <summary>
    /// Unlike GetText, this copy has no try/catch, so an out-of-memory failure propagates instead
    /// of becoming a Result.
    /// </summary>
    internal static unsafe Result GetSelectedText(SourceEditorHandle* editorHandle, char** text)
    {
        return CopyToNativeString(GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetSelectedText(), text);
    }

    /// <summary>
    /// The replacement is NUL-terminated. Only OutOfMemoryException is mapped.
    /// </summary>
    internal static unsafe Result ReplaceSelectedText(SourceEditorHandle* editorHandle, char* text)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ReplaceSelectedText(new string(text));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        return Result.Success;
    }

    /// <summary>
    /// Makes the view at the given placement the active one.
    /// </summary>
    internal static unsafe Result SetActiveView(SourceEditorHandle* editorHandle, ViewPlacement placement)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetActiveView(placement);
        return Result.Success;
    }

    /// <summary>
    /// Reports whether the editor currently has a view at that placement. The answer is written as
    /// a one-byte bool.
    /// </summary>
    internal static unsafe Result IsViewPlacementExistent(SourceEditorHandle* editorHandle, ViewPlacement placement, bool* exists)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *exists = editor.IsViewPlacementExistent(placement);
        return Result.Success;
    }

    /// <summary>
    /// Copies the line and character of the first visible position into the native Position. The
    /// last-visible function below does the same.
    /// </summary>
    internal static unsafe Result GetFirstVisiblePositionInView(SourceEditorHandle* editorHandle, ViewPlacement placement, Position* result)
    {
        ActiproSoftware.Text.TextPosition position = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetFirstVisiblePositionInView(placement);
        result->line = position.Line;
        result->character = position.Character;
        return Result.Success;
    }

    internal static unsafe Result GetLastVisiblePositionInView(SourceEditorHandle* editorHandle, ViewPlacement placement, Position* result)
    {
        ActiproSoftware.Text.TextPosition position = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetLastVisiblePositionInView(placement);
        result->line = position.Line;
        result->character = position.Character;
        return Result.Success;
    }

    /// <summary>
    /// The split percentage is passed through unchanged in both directions.
    /// </summary>
    internal static unsafe Result GetSplitPercentage(SourceEditorHandle* editorHandle, double* percentage)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *percentage = editor.SplitPercentage;
        return Result.Success;
    }

    internal static unsafe Result SetSplitPercentage(SourceEditorHandle* editorHandle, double percentage)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SplitPercentage = percentage;
        return Result.Success;
    }

    /// <summary>
    /// The command name is NUL-terminated and passed to the editor as a string. Only out-of-memory
    /// failures are translated.
    /// </summary>
    internal static unsafe Result ExecuteEditActionCommand(SourceEditorHandle* editorHandle, char* command)
    {
        try
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ExecuteEditActionCommand(new string(command));
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        return Result.Success;
    }

    /// <summary>
    /// Reports the editor's flag for whether the most recent text change had invalid characters
    /// replaced.
    /// </summary>
    internal static unsafe Result InvalidCharsReplacedForLastTextChange(SourceEditorHandle* editorHandle, bool* replaced)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *replaced = editor.InvalidCharsReplacedForLastTextChange();
        return Result.Success;
    }

    /// <summary>
    /// The editor returns false when there was nothing to undo. That case becomes
    /// Result.InvalidOperation rather than an exception.
    /// </summary>
    internal static unsafe Result Undo(SourceEditorHandle* editorHandle)
    {
        if (GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).Undo())
        {
            return Result.Success;
        }
        return Result.InvalidOperation;
    }

    /// <summary>
    /// Mirrors Undo: a false return from the editor becomes Result.InvalidOperation.
    /// </summary>
    internal static unsafe Result Redo(SourceEditorHandle* editorHandle)
    {
        if (GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).Redo())
        {
            return Result.Success;
        }
        return Result.InvalidOperation;
    }

    /// <summary>
    /// CanUndo and CanRedo let a caller check in advance rather than relying on the
    /// InvalidOperation result.
    /// </summary>
    internal static unsafe Result CanUndo(SourceEditorHandle* editorHandle, bool* canUndo)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *canUndo = editor.CanUndo();
        return Result.Success;
    }

    internal static unsafe Result CanRedo(SourceEditorHandle* editorHandle, bool* canRedo)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *canRedo = editor.CanRedo();
        return Result.Success;
    }

    /// <summary>
    /// Clears the undo history, after which CanUndo and CanRedo reflect the editor's emptied
    /// history.
    /// </summary>
    internal static unsafe Result ClearUndoHistory(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ClearUndoHistory();
        return Result.Success;
    }

    /// <summary>
    /// The language name is NUL-terminated and passed to the editor as a string.
    /// </summary>
    internal static unsafe Result SetLanguage(SourceEditorHandle* editorHandle, char* language)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetLanguage(new string(language));
        return Result.Success;
    }

    /// <summary>
    /// Maps a point to a location type, which is always written, and to an optional position and
    /// exact-hit flag. relativeToView is passed through to choose the coordinate frame.
    /// </summary>
    internal static unsafe Result HitTest(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool relativeToView, int x, int y, SourceLocationType* locationType, Position* position, bool* exactHit)
    {
        bool isExact;
        ActiproSoftware.Text.TextPosition hitPosition;
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *locationType = editor.GetHitTestResult(relativeToView, x, y, out hitPosition, out isExact);
        // position may be null when the caller only needs the location type. In that case the hit
        // position is discarded.
        if (position != null)
        {
            position->line = hitPosition.Line;
            position->character = hitPosition.Character;
        }
        // exactHit is likewise optional and is written only when a pointer was supplied.
        if (exactHit != null)
        {
            *exactHit = isExact;
        }
        return Result.Success;
    }

    /// <summary>
    /// Visibility and zoom are passed through. ZoomInByDefaultIncrement and
    /// ZoomOutByDefaultIncrement let the editor choose the step size.
    /// </summary>
    internal static unsafe Result SetVisibility(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool visible)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetVisibility(visible);
        return Result.Success;
    }

    internal static unsafe Result SetZoomLevel(SourceEditorHandle* editorHandle, double zoomLevel)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ZoomLevel = zoomLevel;
        return Result.Success;
    }

    internal static unsafe Result GetZoomLevel(SourceEditorHandle* editorHandle, double* zoomLevel)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *zoomLevel = editor.ZoomLevel;
        return Result.Success;
    }

    internal static unsafe Result ZoomInByDefaultIncrement(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ZoomInByDefaultIncrement();
        return Result.Success;
    }

    internal static unsafe Result ZoomOutByDefaultIncrement(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ZoomOutByDefaultIncrement();
        return Result.Success;
    }

    /// <summary>
    /// ExcludeLines and UnExcludeLines take the same firstLine/lineCount pair. ClearExclusions
    /// removes all exclusions at once.
    /// </summary>
    internal static unsafe Result ExcludeLines(SourceEditorHandle* editorHandle, int firstLine, int lineCount)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ExcludeLines(firstLine, lineCount);
        return Result.Success;
    }

    internal static unsafe Result UnExcludeLines(SourceEditorHandle* editorHandle, int firstLine, int lineCount)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).UnExcludeLines(firstLine, lineCount);
        return Result.Success;
    }

    internal static unsafe Result ClearExclusions(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ClearExclusions();
        return Result.Success;
    }

    /// <summary>
    /// IsLineExcluded and HasExcludedLines report the exclusion state back as one-byte bools.
    /// </summary>
    internal static unsafe Result IsLineExcluded(SourceEditorHandle* editorHandle, int line, bool* excluded)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *excluded = editor.IsLineExcluded(line);
        return Result.Success;
    }

    internal static unsafe Result HasExcludedLines(SourceEditorHandle* editorHandle, bool* hasExcludedLines)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *hasExcludedLines = editor.HasExcludedLines();
        return Result.Success;
    }

    internal static unsafe Result ScrollToCaret(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ScrollToCaret();
        return Result.Success;
    }

    /// <summary>
    /// The caret's WPF rectangle has double coordinates. Each one is truncated toward zero by the
    /// int cast, so 12.7 becomes 12 and -0.5 becomes 0.
    /// </summary>
    internal static unsafe Result GetCaretRect(SourceEditorHandle* editorHandle, NativeRect* rect)
    {
        System.Windows.Rect caretRect = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).GetCaretRect();
        rect->bottom = (int) caretRect.Bottom;
        rect->left = (int) caretRect.Left;
        rect->right = (int) caretRect.Right;
        rect->top = (int) caretRect.Top;
        return Result.Success;
    }

    /// <summary>
    /// The units count is passed through to the editor's mouse-wheel scrolling.
    /// </summary>
    internal static unsafe Result ScrollVerticallyByMouseWheelUnits(SourceEditorHandle* editorHandle, int units)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ScrollVerticallyByMouseWheelUnits(units);
        return Result.Success;
    }

    /// <summary>
    /// The tooltip must be NUL-terminated. The editor adds the breakpoint marker; the Start/End
    /// batch pair below brackets many additions.
    /// </summary>
    internal static unsafe Result AddBreakpoint(SourceEditorHandle* editorHandle, int line, [MarshalAs(UnmanagedType.U1)] bool enabled, [MarshalAs(UnmanagedType.U1)] bool conditional, char* tooltip)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).AddBreakpoint(line, enabled, conditional, new string(tooltip));
        return Result.Success;
    }

    internal static unsafe Result RemoveAllBreakpoints(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).RemoveAllBreakpoints();
        return Result.Success;
    }

    /// <summary>
    /// StartBreakpointsBatchOperation and EndBreakpointsBatchOperation are meant to be called in
    /// pairs around a run of breakpoint changes.
    /// </summary>
    internal static unsafe Result StartBreakpointsBatchOperation(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).StartBreakpointsBatchOperation();
        return Result.Success;
    }

    internal static unsafe Result EndBreakpointsBatchOperation(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).EndBreakpointsBatchOperation();
        return Result.Success;
    }

    /// <summary>
    /// Adds an error indicator at the given line and character with the message and kind. Error
    /// indicators have the same Start/End batch pair.
    /// </summary>
    internal static unsafe Result AddErrorIndicator(SourceEditorHandle* editorHandle, int line, int character, char* message, ErrorIndicatorKind kind)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).AddErrorIndicator(line, character, new string(message), kind);
        return Result.Success;
    }

    internal static unsafe Result RemoveAllErrorIndicators(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).RemoveAllErrorIndicators();
        return Result.Success;
    }

    internal static unsafe Result StartErrorIndicatorBatchOperation(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).StartErrorIndicatorBatchOperation();
        return Result.Success;
    }

    internal static unsafe Result EndErrorIndicatorBatchOperation(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).EndErrorIndicatorBatchOperation();
        return Result.Success;
    }

    /// <summary>
    /// set chooses between adding and removing the bookmark on that line. HasBookmark reads it
    /// back.
    /// </summary>
    internal static unsafe Result SetBookmark(SourceEditorHandle* editorHandle, int line, [MarshalAs(UnmanagedType.U1)] bool set)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetBookmark(line, set);
        return Result.Success;
    }

    internal static unsafe Result HasBookmark(SourceEditorHandle* editorHandle, int line, bool* hasBookmark)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *hasBookmark = editor.HasBookmark(line);
        return Result.Success;
    }

    internal static unsafe Result RemoveAllBookmarks(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).RemoveAllBookmarks();
        return Result.Success;
    }

    internal static unsafe Result StartBookmarksBatchOperation(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).StartBookmarksBatchOperation();
        return Result.Success;
    }

    internal static unsafe Result EndBookmarksBatchOperation(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).EndBookmarksBatchOperation();
        return Result.Success;
    }

    /// <summary>
    /// Marks the current execution range, optionally scrolling it into view.
    /// ClearCurrentExecutionStatement removes it.
    /// </summary>
    internal static unsafe Result SetCurrentExecutionStatement(SourceEditorHandle* editorHandle, TextRange* range, [MarshalAs(UnmanagedType.U1)] bool scrollIntoView)
    {
        ActiproSoftware.Text.TextPositionRange positionRange = new ActiproSoftware.Text.TextPositionRange(range->start.line, range->start.character, range->end.line, range->end.character);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetCurrentExecutionStatement(positionRange, scrollIntoView);
        return Result.Success;
    }

    internal static unsafe Result ClearCurrentExecutionStatement(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ClearCurrentExecutionStatement();
        return Result.Success;
    }

    /// <summary>
    /// isError is passed through with the range to the editor, which applies the highlight.
    /// ClearErrorAndWarningHighlight removes it.
    /// </summary>
    internal static unsafe Result SetErrorAndWarningHighlight(SourceEditorHandle* editorHandle, TextRange* range, [MarshalAs(UnmanagedType.U1)] bool isError)
    {
        ActiproSoftware.Text.TextPositionRange positionRange = new ActiproSoftware.Text.TextPositionRange(range->start.line, range->start.character, range->end.line, range->end.character);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetErrorAndWarningHighlight(positionRange, isError);
        return Result.Success;
    }

    internal static unsafe Result ClearErrorAndWarningHighlight(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ClearErrorAndWarningHighlight();
        return Result.Success;
    }

    /// <summary>
    /// The word is NUL-terminated and passed to the editor as a string.
    /// </summary>
    internal static unsafe Result SetWordHighlight(SourceEditorHandle* editorHandle, char* word)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetWordHighlight(new string(word));
        return Result.Success;
    }

    internal static unsafe Result SetSemanticHighlight(SourceEditorHandle* editorHandle, Position* positions, int count, int length, char* styleName)
    {
        NationalInstruments.CVI.SourceEditor.SemanticHighlightRangesCollection rangesByLine = new NationalInstruments.CVI.SourceEditor.SemanticHighlightRangesCollection();
        for (int index = 0; index < count; index++)
        {
            List<ActiproSoftware.Text.TextRange> ranges;
            ActiproSoftware.Text.TextPosition position = new ActiproSoftware.Text.TextPosition(positions[index].line, positions[index].character, false);
            // The first position seen on a line creates that line's list. Later positions on the
            // same line append to it, keeping their input order.
            if (!rangesByLine.TryGetValue(positions[index].line, out ranges))
            {
                ranges = new List<ActiproSoftware.Text.TextRange>();
                rangesByLine.Add(positions[index].line, ranges);
            }
            NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
            // Offsets come from the document's current snapshot at call time, so the positions
            // must match the text as it is now.
            ranges.Add(ActiproSoftware.Text.TextRange.FromSpan(editor.Document.CurrentSnapshot.PositionToOffset(position), length));
        }
        // All ranges share the one style name. A count of zero still sends an empty collection.
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetSemanticHighlight(rangesByLine, new string(styleName));
        return Result.Success;
    }

    /// <summary>
    /// These three functions report whether the editor's completion, prototype and function-help
    /// popups are open.
    /// </summary>
    internal static unsafe Result IsAutoCompletionSessionOpen(SourceEditorHandle* editorHandle, bool* isOpen)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *isOpen = editor.IsAutoCompletionSessionOpen;
        return Result.Success;
    }

    internal static unsafe Result IsPrototypeSessionOpen(SourceEditorHandle* editorHandle, bool* isOpen)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *isOpen = editor.IsPrototypeSessionOpen;
        return Result.Success;
    }

    internal static unsafe Result IsFunctionHelpOpen(SourceEditorHandle* editorHandle, bool* isOpen)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *isOpen = editor.IsFunctionHelpOpen;
        return Result.Success;
    }

    /// <summary>
    /// Sets the editor's PrototypeCloseOnLostFocus flag.
    /// </summary>
    internal static unsafe Result SetPrototypeCloseOnLostFocus(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool closeOnLostFocus)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).PrototypeCloseOnLostFocus = closeOnLostFocus;
        return Result.Success;
    }

    internal static unsafe Result ShowFunctionPrototype(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ShowFunctionPrototype();
        return Result.Success;
    }

    /// <summary>
    /// Function name and help text must both be NUL-terminated. parameterIndex and showDetails are
    /// passed through to the editor.
    /// </summary>
    internal static unsafe Result ShowFunctionHelp(SourceEditorHandle* editorHandle, char* functionName, [MarshalAs(UnmanagedType.U1)] bool showDetails, char* helpText, int parameterIndex)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4))
            .ShowFunctionHelp(new string(functionName), showDetails, new string(helpText), parameterIndex);
        return Result.Success;
    }

    internal static unsafe Result CloseFunctionPrototype(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CloseFunctionPrototype();
        return Result.Success;
    }

    internal static unsafe Result CloseCompletionSession(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CloseCompletionSession();
        return Result.Success;
    }

    internal static unsafe Result CloseFunctionHelp(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CloseFunctionHelp();
        return Result.Success;
    }

    /// <summary>
    /// Expression and value strings are NUL-terminated. The tooltip position is converted to a
    /// text-library position before the call.
    /// </summary>
    internal static unsafe Result ShowDataTooltip(SourceEditorHandle* editorHandle, char* expression, char* value, [MarshalAs(UnmanagedType.U1)] bool editMode, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, Position* position)
    {
        ActiproSoftware.Text.TextPosition reference = new ActiproSoftware.Text.TextPosition(position->line, position->character, false);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4))
            .ShowDataTooltip(new string(expression), new string(value), editMode, option2, option3, reference);
        return Result.Success;
    }

    /// <summary>
    /// Reads the editor's data-tooltip edit-mode state into a one-byte bool.
    /// </summary>
    internal static unsafe Result DataTooltipEditModeOn(SourceEditorHandle* editorHandle, bool* editModeOn)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *editModeOn = editor.DataTooltipEditModeOn();
        return Result.Success;
    }

    internal static unsafe Result CloseDataTooltip(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CloseDataTooltip();
        return Result.Success;
    }

    internal static unsafe Result InsertCodeSnippet(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).InsertCodeSnippet();
        return Result.Success;
    }

    internal static unsafe Result UpdateAutocompletionSessionPosition(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).UpdateAutocompletionSessionPosition();
        return Result.Success;
    }

    internal static unsafe Result UpdatePrototypeSessionPosition(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).UpdatePrototypeSessionPosition();
        return Result.Success;
    }

    /// <summary>
    /// AddElementToPrototype appends one NUL-terminated element, and ClearPrototypeElements empties
    /// them. NotifyFunctionPrototypeData passes its index and flags through.
    /// </summary>
    internal static unsafe Result AddElementToPrototype(SourceEditorHandle* editorHandle, char* element)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).AddElementToPrototype(new string(element));
        return Result.Success;
    }

    internal static unsafe Result ClearPrototypeElements(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ClearPrototypeElements();
        return Result.Success;
    }

    internal static unsafe Result NotifyFunctionPrototypeData(SourceEditorHandle* editorHandle, int currentElement, int second, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).NotifyFunctionPrototypeData(currentElement, second, option1, option2);
        return Result.Success;
    }

    /// <summary>
    /// expanded and includeNested are passed to the editor for the outlining node on that line.
    /// </summary>
    internal static unsafe Result SetOutliningNodeStateForLine(SourceEditorHandle* editorHandle, int line, [MarshalAs(UnmanagedType.U1)] bool expanded, [MarshalAs(UnmanagedType.U1)] bool includeNested)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetOutliningNodeStateForLine(line, expanded, includeNested);
        return Result.Success;
    }

    /// <summary>
    /// Returns the brace position through two separate int pointers rather than a Position struct.
    /// </summary>
    internal static unsafe Result GetLastClosedBraceBefore(SourceEditorHandle* editorHandle, int line, int character, int count, int* braceLine, int* braceCharacter)
    {
        ActiproSoftware.Text.TextPosition brace = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4))
            .GetLastClosedBraceBefore(line, character, count);
        *braceLine = brace.Line;
        *braceCharacter = brace.Character;
        return Result.Success;
    }

    internal static unsafe Result SetTokenReaderPosition(SourceEditorHandle* editorHandle, Position* position)
    {
        ActiproSoftware.Text.TextPosition readerPosition = new ActiproSoftware.Text.TextPosition(position->line, position->character, false);
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).SetTokenReaderPosition(readerPosition);
        return Result.Success;
    }

    internal static unsafe Result MoveTokenReaderPositionToLineEnd(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).MoveTokenReaderPositionToLineEnd();
        return Result.Success;
    }

    /// <summary>
    /// The found flag is written first. The range is copied out either way, so callers should check
    /// found before using the range.
    /// </summary>
    internal static unsafe Result GetRangeForNextTokenWithId(SourceEditorHandle* editorHandle, [MarshalAs(UnmanagedType.U1)] bool forward, int tokenId, TextRange* range, bool* found)
    {
        ActiproSoftware.Text.TextPositionRange tokenRange;
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *found = editor.GetRangeForNextTokenWithId(forward, tokenId, out tokenRange);
        CopyRange(tokenRange, range);
        return Result.Success;
    }

    internal static unsafe Result ClearTokenReaderCache(SourceEditorHandle* editorHandle)
    {
        GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ClearTokenReaderCache();
        return Result.Success;
    }

    /// <summary>
    /// Reports the editor's BalanceBlock result as a one-byte bool.
    /// </summary>
    internal static unsafe Result BalanceBlock(SourceEditorHandle* editorHandle, bool* balanced)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
        *balanced = editor.BalanceBlock();
        return Result.Success;
    }

    /// <summary>
    /// range is both input and output. Its start is the search origin, and on return it holds the
    /// first match or, when nothing matched, a default range. Its end fields are not read.
    /// </summary>
    internal static unsafe Result FindNext(SourceEditorHandle* editorHandle, char* text, [MarshalAs(UnmanagedType.U1)] bool matchCase, [MarshalAs(UnmanagedType.U1)] bool matchWholeWord, [MarshalAs(UnmanagedType.U1)] bool searchUp, [MarshalAs(UnmanagedType.U1)] bool regularExpression, [MarshalAs(UnmanagedType.U1)] bool wildcards, [MarshalAs(UnmanagedType.U1)] bool inSelection, [MarshalAs(UnmanagedType.U1)] bool wrap, TextRange* range)
    {
        ActiproSoftware.Text.TextPositionRange foundRange = default(ActiproSoftware.Text.TextPositionRange);
        ActiproSoftware.Text.TextPosition startPosition = new ActiproSoftware.Text.TextPosition(range->start.line, range->start.character, false);
        ActiproSoftware.Text.Searching.ISearchResultSet set = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).FindNext(new string(text), matchCase, matchWholeWord, searchUp, regularExpression, wildcards, inSelection, wrap, startPosition);
        // A null set or an empty set counts as no match. Only the first result is used, even when
        // the editor returned several.
        if ((set != null) && (set.Results.Count > 0))
        {
            foundRange = set.Results[0].FindSnapshotRange.PositionRange;
        }
        // Runs whether or not a match was found, so range is always overwritten.
        CopyRange(foundRange, range);
        return Result.Success;
    }

    /// <summary>
    /// Reports how many replacements were made. The count stays zero when there are no results, or
    /// when the first result's replacement range has been deleted.
    /// </summary>
    internal static unsafe Result ReplaceAll(SourceEditorHandle* editorHandle, char* findText, char* replaceText, [MarshalAs(UnmanagedType.U1)] bool matchCase, [MarshalAs(UnmanagedType.U1)] bool matchWholeWord, [MarshalAs(UnmanagedType.U1)] bool regularExpression, [MarshalAs(UnmanagedType.U1)] bool wildcards, [MarshalAs(UnmanagedType.U1)] bool inSelection, int* replacedCount)
    {
        int count = 0;
        ActiproSoftware.Text.Searching.ISearchResultSet set = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).ReplaceAll(new string(findText), new string(replaceText), matchCase, matchWholeWord, regularExpression, wildcards, inSelection);
        if ((set != null) && (set.Results.Count > 0))
        {
            // When the first result's replace range is deleted, the whole count is reported as
            // zero, not only that one result.
            if (!set.Results[0].ReplaceSnapshotRange.TextRange.IsDeleted)
            {
                count = set.Results.Count;
            }
        }
        *replacedCount = count;
        return Result.Success;
    }

    /// <summary>
    /// Copies settingsLength bytes of printer settings into a managed array and prints through the
    /// editor. Every exception is swallowed and Success is still returned; printed is then left as
    /// the caller set it, so callers should initialize it.
    /// </summary>
    internal static unsafe Result PrintSilently(SourceEditorHandle* editorHandle, char* printerName, char* documentName, byte* settings, int settingsLength, char* header, bool* printed)
    {
        try
        {
            byte[] settingsData = ToByteArray(settings, settingsLength);
            NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4));
            *printed = editor.PrintSilently(new string(printerName), new string(documentName), settingsData, new string(header));
        }
        catch (Exception)
        {
        }
        return Result.Success;
    }

    /// <summary>
    /// Builds a WPF visual for a new view, with callbacks wrapped in EditorEventHandlers, and wraps
    /// it in a ViewHost. The host is stored in the view slot at offset 12, replacing and disposing
    /// any earlier host, and its native view is written out as a 32-bit value.
    /// </summary>
    internal static unsafe Result CreateView(SourceEditorHandle* editorHandle, EditorCallbacks* callbacks, NativeView* nativeView, NativeView** viewHandle, int viewIndex)
    {
        System.Windows.Media.Visual visual = GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).CreateView(new EditorEventHandlers(callbacks));
        ViewHost view = new ViewHost(nativeView, visual, viewIndex);
        // Byte offset 12 of the editor handle holds the view's GCHandle slot, separate from the
        // editor slot at offset 4.
        ViewRoot* viewRoot = (ViewRoot*) (((byte*) editorHandle) + 12);
        // ResetView disposes the host previously in the slot before storing the new one.
        ResetView((ViewAutoRoot*) viewRoot, view);
        ViewHost currentView = GetView(viewRoot);
        *((int*) viewHandle) = currentView.GetNativeView();
        return Result.Success;
    }

    /// <summary>
    /// Closing a view and destroying it run the same code.
    /// </summary>
    internal static unsafe Result CloseView(SourceEditorHandle* editorHandle)
    {
        return DestroyView(editorHandle);
    }

    /// <summary>
    /// Does nothing when the slot holds no view host. Otherwise the editor tears down its view, and
    /// ResetView with null disposes the host and leaves the slot empty.
    /// </summary>
    internal static unsafe Result DestroyView(SourceEditorHandle* editorHandle)
    {
        ViewRoot* viewRoot = (ViewRoot*) (((byte*) editorHandle) + 12);
        if (GetView(viewRoot) != null)
        {
            GetEditor((EditorRoot*) (((byte*) editorHandle) + 4)).DestroyView();
            ResetView((ViewAutoRoot*) viewRoot, null);
        }
        return Result.Success;
    }

    /// <summary>
    /// The editor handle is not used. The buffer comes from AllocateArray and is released with
    /// FreeNativeAnsiString, which calls FreeArray.
    /// </summary>
    internal static unsafe void AllocateAnsiBuffer(SourceEditorHandle* editorHandle, sbyte** buffer, uint size)
    {
        *buffer = (sbyte*) AllocateArray(size);
    }

    /// <summary>
    /// Releases a native string with FreeArray. The editor handle is not used.
    /// </summary>
    internal static unsafe void FreeNativeString(SourceEditorHandle* editorHandle, char* text)
    {
        FreeArray(text);
    }

    /// <summary>
    /// Each entry is 24 bytes and holds an owned buffer pointer at byte offset 12. Those buffers
    /// are freed first, then the array itself. The array is freed even when it is null or count is
    /// zero.
    /// </summary>
    internal static unsafe void FreeSnippetEntries(SourceEditorHandle* editorHandle, SnippetEntry* entries, uint count)
    {
        if ((entries != null) && (count > 0))
        {
            // Starts at the pointer field of the first entry and advances 24 bytes per entry. For
            // example, count 3 frees the pointers at offsets 12, 36 and 60.
            byte* entry = ((byte*) entries) + 12;
            uint remaining = count;
            do
            {
                FreeArray(*((void**) entry));
                entry += 24;
                remaining--;
            }
            while (remaining > 0);
        }
        FreeArray(entries);
    }

    internal static unsafe void FreeNativeAnsiString(SourceEditorHandle* editorHandle, sbyte* text)
    {
        FreeArray(text);
    }

    /// <summary>
    /// Destroying the vector only releases its storage through TidySnippetVector.
    /// </summary>
    internal static unsafe void DestroySnippetVector(SnippetEntryVector* vector)
    {
        TidySnippetVector(vector);
    }

    /// <summary>
    /// Does nothing when the slot already holds this view. Otherwise the old host is disposed
    /// before the new one is stored, so a replaced host never stays live. Passing null empties the
    /// slot.
    /// </summary>
    internal static unsafe void ResetView(ViewAutoRoot* root, ViewHost view)
    {
        if (GetView((ViewRoot*) root) != view)
        {
            if (GetView((ViewRoot*) root) != null)
            {
                GetView((ViewRoot*) root).Dispose();
            }
            SetView((ViewRoot*) root, view);
        }
    }

    /// <summary>
    /// Moves the editor out of source into a new GCHandle written to target. The source slot keeps
    /// its handle but is set to reference null. Whatever target held before is overwritten without
    /// being freed.
    /// </summary>
    [SpecialName]
    internal static unsafe EditorAutoRoot* AssignEditorRoot(EditorAutoRoot* target, EditorAutoRoot* source)
    {
        NationalInstruments.CVI.SourceEditor.Editor editor = GetEditor((EditorRoot*) source);
        SetEditor((EditorRoot*) source, null);
        IntPtr pointer = (IntPtr) GCHandle.Alloc(editor);
        *((int*) target) = (int) pointer.ToPointer();
        return target;
    }

    /// <summary>
    /// The vector's three int fields at offsets 0, 4 and 8 are pointers. The element count is taken
    /// from the distance between the first and third. For example, 0x1000 and 0x1060 give 0x60 / 24
    /// = 4 entries, 96 bytes, so the plain free path is used. All three fields are then zeroed.
    /// </summary>
    internal static unsafe void TidySnippetVector(SnippetEntryVector* vector)
    {
        int first = *((int*) vector);
        if (first != 0)
        {
            // Passing the same 24-byte element size and count lets DeallocateElements rebuild the
            // total and pick the aligned or plain release to match the allocation.
            DeallocateElements((void*) first, (uint) ((*((int*) (((byte*) vector) + 8)) - first) / 24), 24);
            *((int*) vector) = 0;
            *((int*) (((byte*) vector) + 4)) = 0;
            *((int*) (((byte*) vector) + 8)) = 0;
        }
    }

    /// <summary>
    /// Casts the slot's target to ViewHost. An empty target, as left by ResetView with null,
    /// returns null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ViewHost GetView(ViewRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        return (ViewHost) handle.Target;
    }

    /// <summary>
    /// Changes the target of the existing handle instead of allocating a new one, so the slot must
    /// already hold an allocated GCHandle.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe ViewRoot* SetView(ViewRoot* root, ViewHost view)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Target = view;
        return root;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeViewRoot(ViewRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Free();
        *((int*) root) = 0;
    }

    /// <summary>
    /// Used by nearly every editor function above with the slot at offset 4 of the editor handle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe NationalInstruments.CVI.SourceEditor.Editor GetEditor(EditorRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        return (NationalInstruments.CVI.SourceEditor.Editor) handle.Target;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeEditorRoot(EditorRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Free();
        *((int*) root) = 0;
    }

    /// <summary>
    /// Like SetView, this retargets the handle already stored in the slot. AssignEditorRoot uses it
    /// to empty the source slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe EditorRoot* SetEditor(EditorRoot* root, NationalInstruments.CVI.SourceEditor.Editor editor)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Target = editor;
        return root;
    }

    /// <summary>
    /// Copies count ints from native memory into a new managed array. A count of zero gives an
    /// empty array. A negative count makes the array creation throw before anything is read.
    /// </summary>
    internal static unsafe int[] ToIntArray(int* values, int count)
    {
        int[] array = new int[count];
        int index = 0;
        if (0 < count)
        {
            do
            {
                array[index] = values[index];
                index++;
            }
            while (index < count);
        }
        return array;
    }

    /// <summary>
    /// Same copying as ToIntArray, for bytes. PrintSilently relies on it, and there a negative
    /// length ends in the swallowed exception.
    /// </summary>
    internal static unsafe byte[] ToByteArray(byte* values, int count)
    {
        byte[] buffer = new byte[count];
        int index = 0;
        if (0 < count)
        {
            do
            {
                buffer[index] = values[index];
                index++;
            }
            while (index < count);
        }
        return buffer;
    }

    /// <summary>
    /// last is exclusive, so the byte distance covers the whole entry range. MoveMemory copies it,
    /// and the end of the copied range in destination is returned. For example, two 24-byte entries
    /// move 48 bytes, and destination+48 is returned.
    /// </summary>
    internal static unsafe SnippetEntry* CopySnippetEntries(SnippetEntry* first, SnippetEntry* last, SnippetEntry* destination)
    {
        uint count = (uint) (((byte*) last) - ((byte*) first));
        MoveMemory(destination, first, count);
        return (SnippetEntry*) (((byte*) destination) + count);
    }

    /// <summary>
    /// The manager handle is not used. The call goes to the process-wide Manager.Instance.
    /// </summary>
    internal static unsafe Result DisposeParseRequestsDispatcher(ManagerHandle* manager)
    {
        NationalInstruments.CVI.SourceEditor.Manager.Instance.DisposeParseRequestsDispatcher();
        return Result.Success;
    }

    /// <summary>
    /// Builds a list from count NUL-terminated strings and hands it to the manager. An
    /// out-of-memory failure becomes OutOfMemory, and any other exception becomes Failure.
    /// </summary>
    internal static unsafe Result InitializeMessages(ManagerHandle* manager, char** messages, int count)
    {
        try
        {
            List<string> messageList = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                messageList.Add(new string(messages[i]));
            }
            NationalInstruments.CVI.SourceEditor.Manager.Instance.InitializeMessages(messageList);
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (Exception)
        {
            return Result.Failure;
        }
        return Result.Success;
    }

    /// <summary>
    /// The manager handle keeps its editor list pointer at byte offset 4 and its document list
    /// pointer at offset 8.
    /// </summary>
    internal static unsafe EditorHandleList* GetEditorHandles(ManagerHandle* manager)
    {
        return *((EditorHandleList**) (((byte*) manager) + 4));
    }

    internal static unsafe DocumentHandleList* GetDocumentHandles(ManagerHandle* manager)
    {
        return *((DocumentHandleList**) (((byte*) manager) + 8));
    }

    /// <summary>
    /// CreateEditor and DestroyEditor go to Manager.Instance and do not use the manager handle they
    /// receive.
    /// </summary>
    internal static unsafe NationalInstruments.CVI.SourceEditor.Editor CreateEditor(ManagerHandle* manager)
    {
        return NationalInstruments.CVI.SourceEditor.Manager.Instance.CreateEditor();
    }

    internal static unsafe void DestroyEditor(ManagerHandle* manager, NationalInstruments.CVI.SourceEditor.Editor editor)
    {
        NationalInstruments.CVI.SourceEditor.Manager.Instance.DestroyEditor(editor);
    }

    /// <summary>
    /// The handle block is 8 bytes with a GCHandle slot at offset 4. The handle is freed before the
    /// block itself. A null holder entry does nothing, and the holder is not cleared afterward.
    /// </summary>
    internal static unsafe void ReleaseResourceManagerHandle(ResourceManagerHandlePtr* holder)
    {
        ResourceManagerHandle* handle = *((ResourceManagerHandle**) holder);
        if (handle != null)
        {
            FreeResourceManagerRoot((ResourceManagerRoot*) (((byte*) handle) + 4));
            FreeMemorySized(handle, 8);
        }
    }

    internal static unsafe void ReleasePreferencesHandle(PreferencesHandlePtr* holder)
    {
        PreferencesHandle* handle = *((PreferencesHandle**) holder);
        if (handle != null)
        {
            FreePreferencesRoot((PreferencesRoot*) (((byte*) handle) + 4));
            FreeMemorySized(handle, 8);
        }
    }

    /// <summary>
    /// Stores the new handle in the holder before releasing the previous one, in the same two steps
    /// as ReleaseResourceManagerHandle.
    /// </summary>
    internal static unsafe void ResetResourceManagerHandle(ResourceManagerHandlePtr* holder, ResourceManagerHandle* handle)
    {
        ResourceManagerHandle* previous = *((ResourceManagerHandle**) holder);
        *((ResourceManagerHandle**) holder) = handle;
        if (previous != null)
        {
            FreeResourceManagerRoot((ResourceManagerRoot*) (((byte*) previous) + 4));
            FreeMemorySized(previous, 8);
        }
    }

    /// <summary>
    /// Same replacement order as ResetResourceManagerHandle, for preferences handles.
    /// </summary>
    internal static unsafe void ResetPreferencesHandle(PreferencesHandlePtr* holder, PreferencesHandle* handle)
    {
        PreferencesHandle* previous = *((PreferencesHandle**) holder);
        *((PreferencesHandle**) holder) = handle;
        if (previous != null)
        {
            FreePreferencesRoot((PreferencesRoot*) (((byte*) previous) + 4));
            FreeMemorySized(previous, 8);
        }
    }

    /// <summary>
    /// FreeResourceManagerRoot and FreePreferencesRoot free the slot's GCHandle and zero it, like
    /// the other Free*Root helpers.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeResourceManagerRoot(ResourceManagerRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Free();
        *((int*) root) = 0;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreePreferencesRoot(PreferencesRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Free();
        *((int*) root) = 0;
    }

    /// <summary>
    /// Writes the result of GetManager, cast to the native manager interface pointer, and always
    /// reports Success.
    /// </summary>
    internal static unsafe Result GetManagerInstance(ManagerInterface** manager)
    {
        *manager = (ManagerInterface*) GetManager();
        return Result.Success;
    }

    /// <summary>
    /// The deleter argument is not used. Destruction goes through the manager overload, which calls
    /// Manager.Instance.
    /// </summary>
    internal static unsafe void DestroyEditor(EditorDeleter* deleter, NationalInstruments.CVI.SourceEditor.Editor editor)
    {
        DestroyEditor(GetManager(), editor);
    }

    /// <summary>
    /// The preferences handle keeps its GCHandle slot at byte offset 4. The overloads choose the
    /// bool, int, double or string SetEditorPreference by value type.
    /// </summary>
    internal static unsafe Result SetEditorPreference(PreferencesHandle* preferencesHandle, char* name, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetEditorPreference(new string(name), value);
        return Result.Success;
    }

    internal static unsafe Result SetEditorPreference(PreferencesHandle* preferencesHandle, char* name, int value)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetEditorPreference(new string(name), value);
        return Result.Success;
    }

    internal static unsafe Result SetEditorPreference(PreferencesHandle* preferencesHandle, char* name, double value)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetEditorPreference(new string(name), value);
        return Result.Success;
    }

    internal static unsafe Result SetEditorPreference(PreferencesHandle* preferencesHandle, char* name, char* value)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetEditorPreference(new string(name), new string(value));
        return Result.Success;
    }

    /// <summary>
    /// The getter's generic type matches the pointer type. How a stored value of a different type
    /// is handled depends on the preferences object.
    /// </summary>
    internal static unsafe Result GetEditorPreference(PreferencesHandle* preferencesHandle, char* name, bool* value)
    {
        *value = GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).GetEditorPreference<bool>(new string(name));
        return Result.Success;
    }

    internal static unsafe Result GetEditorPreference(PreferencesHandle* preferencesHandle, char* name, int* value)
    {
        *value = GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).GetEditorPreference<int>(new string(name));
        return Result.Success;
    }

    internal static unsafe Result GetEditorPreference(PreferencesHandle* preferencesHandle, char* name, double* value)
    {
        *value = GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).GetEditorPreference<double>(new string(name));
        return Result.Success;
    }

    internal static unsafe Result SetPrintingPreference(PreferencesHandle* preferencesHandle, char* name, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetPrintingPreference(new string(name), value);
        return Result.Success;
    }

    /// <summary>
    /// The color int and isDefault flag are passed through unchanged. The foreground, background
    /// and border setters differ only in the target property.
    /// </summary>
    internal static unsafe Result SetHighlightingStyleForeground(PreferencesHandle* preferencesHandle, char* styleName, int color, [MarshalAs(UnmanagedType.U1)] bool isDefault)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetHighlightingStyleForeground(new string(styleName), color, isDefault);
        return Result.Success;
    }

    internal static unsafe Result SetHighlightingStyleBackground(PreferencesHandle* preferencesHandle, char* styleName, int color, [MarshalAs(UnmanagedType.U1)] bool isDefault)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetHighlightingStyleBackground(new string(styleName), color, isDefault);
        return Result.Success;
    }

    internal static unsafe Result SetHighlightingStyleBorderColor(PreferencesHandle* preferencesHandle, char* styleName, int color, [MarshalAs(UnmanagedType.U1)] bool isDefault)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetHighlightingStyleBorderColor(new string(styleName), color, isDefault);
        return Result.Success;
    }

    internal static unsafe Result SetHighlightingStyleFontFamilyName(PreferencesHandle* preferencesHandle, char* styleName, char* fontFamilyName)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetHighlightingStyleFontFamilyName(new string(styleName), new string(fontFamilyName));
        return Result.Success;
    }

    internal static unsafe Result SetHighlightingStyleFontSize(PreferencesHandle* preferencesHandle, char* styleName, int fontSize)
    {
        GetPreferences((PreferencesRoot*) (((byte*) preferencesHandle) + 4)).SetHighlightingStyleFontSize(new string(styleName), fontSize);
        return Result.Success;
    }

    [SecuritySafeCritical]
    internal static unsafe NationalInstruments.CVI.SourceEditor.Preferences GetPreferences(PreferencesRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        return (NationalInstruments.CVI.SourceEditor.Preferences) handle.Target;
    }

    /// <summary>
    /// The icon pointer is wrapped as an IntPtr and passed on with its name and dimensions.
    /// </summary>
    internal static unsafe Result SetImageResource(ResourceManagerHandle* resourceHandle, char* name, int width, int height, int depth, void* icon)
    {
        IntPtr iconHandle = new IntPtr(icon);
        GetResourceManager((ResourceManagerRoot*) (((byte*) resourceHandle) + 4))
            .SetImageResource(new string(name), width, height, depth, iconHandle);
        return Result.Success;
    }

    internal static unsafe Result AddCodeSnippetFolder(ResourceManagerHandle* resourceHandle, char* folder)
    {
        GetResourceManager((ResourceManagerRoot*) (((byte*) resourceHandle) + 4)).AddCodeSnippetFolder(new string(folder));
        return Result.Success;
    }

    /// <summary>
    /// Same string-list conversion and error mapping as InitializeMessages. The list is then handed
    /// to the resource manager, whose slot sits at offset 4 of the resource handle.
    /// </summary>
    internal static unsafe Result SetCodeSnippets(ResourceManagerHandle* resourceHandle, char** snippets, int count)
    {
        try
        {
            List<string> strings = new List<string>();
            for (int i = 0; i < count; i++)
            {
                strings.Add(new string(snippets[i]));
            }
            GetResourceManager((ResourceManagerRoot*) (((byte*) resourceHandle) + 4)).SetCodeSnippets(strings);
        }
        catch (OutOfMemoryException)
        {
            return Result.OutOfMemory;
        }
        catch (Exception)
        {
            return Result.Failure;
        }
        return Result.Success;
    }

    internal static unsafe Result ResetCodeSnippets(ResourceManagerHandle* resourceHandle)
    {
        GetResourceManager((ResourceManagerRoot*) (((byte*) resourceHandle) + 4)).ResetCodeSnippets();
        return Result.Success;
    }

    internal static unsafe Result LoadCodeSnippetFolderFromResources(ResourceManagerHandle* resourceHandle)
    {
        GetResourceManager((ResourceManagerRoot*) (((byte*) resourceHandle) + 4)).LoadCodeSnippetFolderFromResources();
        return Result.Success;
    }

    [SecuritySafeCritical]
    internal static unsafe NationalInstruments.CVI.SourceEditor.ResourceManager GetResourceManager(ResourceManagerRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        return (NationalInstruments.CVI.SourceEditor.ResourceManager) handle.Target;
    }

    /// <summary>
    /// The snapshot's GCHandle sits at offset 4 of the snapshot handle. Lines are joined with a
    /// newline terminator before copying out.
    /// </summary>
    internal static unsafe Result GetText(SnapshotHandle* snapshotHandle, char** text)
    {
        return CopyToNativeString(GetSnapshot((SnapshotRoot*) (((byte*) snapshotHandle) + 4)).GetText(ActiproSoftware.Text.LineTerminator.Newline), text);
    }

    /// <summary>
    /// Reads the line's text through the snapshot's Lines collection at the given index.
    /// </summary>
    internal static unsafe Result GetLineText(SnapshotHandle* snapshotHandle, char** text, int line)
    {
        return CopyToNativeString(GetSnapshot((SnapshotRoot*) (((byte*) snapshotHandle) + 4)).Lines[line].Text, text);
    }

    internal static unsafe ActiproSoftware.Text.ITextSnapshot GetSnapshot(SnapshotHandle* snapshotHandle)
    {
        return GetSnapshot((SnapshotRoot*) (((byte*) snapshotHandle) + 4));
    }

    /// <summary>
    /// Snapshot text is released with FreeArray, the same release FreeNativeString uses for editor
    /// text.
    /// </summary>
    internal static unsafe void FreeText(SnapshotHandle* snapshotHandle, char* text)
    {
        FreeArray(text);
    }

    [SecuritySafeCritical]
    internal static unsafe ActiproSoftware.Text.ITextSnapshot GetSnapshot(SnapshotRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        return (ActiproSoftware.Text.ITextSnapshot) handle.Target;
    }

    /// <summary>
    /// Frees the snapshot's GCHandle and zeroes the slot. The 8-byte handle block around it is not
    /// released here.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeSnapshotRoot(SnapshotRoot* root)
    {
        IntPtr pointer = new IntPtr(*((int*) root));
        GCHandle handle = (GCHandle) pointer;
        handle.Free();
        *((int*) root) = 0;
    }
}

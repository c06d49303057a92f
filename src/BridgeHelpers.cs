using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private static unsafe ManagerHandle* manager;

    /// <summary>
    /// Fills the 8-byte native snapshot handle: a zero vtable slot, then a new GCHandle root for the
    /// snapshot at offset 4.
    /// </summary>
    internal static unsafe SnapshotHandle* ConstructSnapshotHandle(SnapshotHandle* memory, ActiproSoftware.Text.ITextSnapshot snapshot)
    {
        *((int*) memory) = 0;
        *((int*) (((byte*) memory) + 4)) = (int) ((IntPtr) GCHandle.Alloc(snapshot)).ToPointer();
        return memory;
    }

    /// <summary>
    /// The text and a terminating zero, in a block from AllocateArray that the caller frees with
    /// FreeNativeString or FreeText.
    /// </summary>
    internal static unsafe Result CopyToNativeString(string text, char** result)
    {
        char* buffer = (char*) AllocateArray((uint) (text.Length + 1) * 2);
        if (buffer == null)
        {
            FailAllocation();
        }
        for (int i = 0; i < text.Length; i++)
        {
            buffer[i] = text[i];
        }
        buffer[text.Length] = '\0';
        *result = buffer;
        return Result.Success;
    }

    internal static unsafe void CopyRange(ActiproSoftware.Text.TextPositionRange range, TextRange* result)
    {
        result->start.line = range.StartPosition.Line;
        result->start.character = range.StartPosition.Character;
        result->end.line = range.EndPosition.Line;
        result->end.character = range.EndPosition.Character;
    }

    /// <summary>
    /// The one native manager block, allocated and zeroed on first use. Its editor and document
    /// handle lists belong to native code and stay null here.
    /// </summary>
    internal static unsafe ManagerHandle* GetManager()
    {
        if (manager == null)
        {
            byte* block = (byte*) AllocateMemory(12);
            if (block == null)
            {
                FailAllocation();
            }
            for (int i = 0; i < 12; i++)
            {
                block[i] = 0;
            }
            manager = (ManagerHandle*) block;
        }
        return manager;
    }
}

/*
 * Tests the native memory helpers in Module1 directly: element allocation with and without
 * alignment, snippet entry vectors, buffers and array copies, and GCHandle roots for managed
 * objects. Pointers are cast to int and uint throughout, so these tests assume 4-byte pointers.
 */
using System;
using System.Runtime.InteropServices;
using NationalInstruments.CVI.SourceEditor;
using Xunit;
using static Module1;

public unsafe class NativeTests
{
    [Fact]
    public void ElementsAreAllocatedPlainOrAlignedAndFreed()
    {
        // 10 × 24 = 240 bytes come back as a block, and zero elements give null.
        byte* small = (byte*) AllocateElements(10, 24, true);
        // 200 × 24 = 4800 bytes come back 32-byte aligned. The int just below holds an address 4
        // to 35 bytes lower.
        byte* aligned = (byte*) AllocateElements(200, 24, true);
        Assert.True(small != null && AllocateElements(0, 24, true) == null);
        Assert.Equal(0u, (uint) aligned & 0x1f);
        uint offset = (uint) aligned - (uint) ((int*) aligned)[-1];
        Assert.InRange(offset, 4u, 0x23u);
        // The last of the 4800 bytes is writable.
        aligned[4799] = 1;
        // Each block is freed with the same count and size it was allocated with.
        DeallocateElements(small, 10, 24);
        DeallocateElements(aligned, 200, 24);
    }

    [Fact]
    public void OverflowingOrForeignElementsThrowOutOfMemory()
    {
        // 0x10000000 × 0x100 overflows 32 bits, and one 0xfffffff0-byte element with alignment
        // requested also throws.
        Assert.Throws<OutOfMemoryException>(() => { AllocateElements(0x10000000, 0x100, false); });
        Assert.Throws<OutOfMemoryException>(() => { AllocateElements(1, 0xfffffff0, true); });
        byte* block = (byte*) AllocateMemory(0x2000);
        // Freeing block + 1, which AllocateElements never returned, as 0x1000 one-byte elements
        // throws too.
        Assert.Throws<OutOfMemoryException>(() => DeallocateElements(block + 1, 0x1000, 1));
        FreeMemory(block);
    }

    [Fact]
    public void SnippetVectorsAndEntriesAreCopiedAndFreed()
    {
        // Entries are 24 bytes with a native string at offset 12; the vector is first, last, end.
        byte* entries = (byte*) AllocateElements(200, 24, true);
        for (int i = 0; i < 200 * 24; i++)
        {
            // Each byte holds its entry's index, so the first byte of an entry shows where it came
            // from.
            entries[i] = (byte) (i / 24);
        }
        // Copies entries 0-2 onto the overlapping slots 1-3 and returns the end of the
        // destination, 24 + 72 = 96. The slots then read 0, 0, 1, 2 and slot 4 keeps 4, so the
        // overlap is copied from the back.
        byte* end = (byte*) CopySnippetEntries((SnippetEntry*) entries, (SnippetEntry*) (entries + 72), (SnippetEntry*) (entries + 24));
        Assert.True(end == entries + 96);
        Assert.Equal(new byte[] { 0, 0, 1, 2, 4 }, new[] { entries[0], entries[24], entries[48], entries[72], entries[96] });

        // The three words are first, last and end: entry 0, offset 96, and the end of all 200
        // entries.
        int* vector = stackalloc int[] { (int) entries, (int) (entries + 96), (int) (entries + 200 * 24) };
        // Destroying the vector zeroes all three words, and Tidy is then called on the emptied
        // vector.
        DestroySnippetVector((SnippetEntryVector*) vector);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { vector[0], vector[1], vector[2] });
        TidySnippetVector((SnippetEntryVector*) vector);

        byte* owned = (byte*) AllocateArray(2 * 24);
        // Only the word at offset 12 of each entry (12 and 36) gets an 8-byte array, which
        // FreeSnippetEntries frees along with the entries.
        for (int i = 0; i < 2 * 24; i += 4)
        {
            *(int*) (owned + i) = i % 24 == 12 ? (int) AllocateArray(8) : 0;
        }
        FreeSnippetEntries(null, (SnippetEntry*) owned, 2);
        // A null array with a count of zero is accepted.
        FreeSnippetEntries(null, null, 0);
    }

    [Fact]
    public void BuffersAreFreedAndNativeArraysCopied()
    {
        void** holder = stackalloc void*[] { AllocateArray(64) };
        ReleaseBuffer((NativeBufferHolder*) holder);
        sbyte* ansi;
        AllocateAnsiBuffer(null, &ansi, 32);
        // The last byte of the 32-byte ANSI buffer is writable before it is freed.
        ansi[31] = 1;
        FreeNativeAnsiString(null, ansi);

        int* values = stackalloc int[] { 7, -8 };
        byte* bytes = stackalloc byte[] { 1, 255 };
        Assert.Equal(new[] { 7, -8 }, ToIntArray(values, 2));
        Assert.Equal(new byte[] { 1, 255 }, ToByteArray(bytes, 2));
        // Null with a count of zero gives an empty array.
        Assert.Empty(ToIntArray(null, 0));
        Assert.Empty(ToByteArray(null, 0));
    }

    [Fact]
    public void RootsHoldMoveAndFreeManagedObjects()
    {
        Editor editor = Manager.Instance.CreateEditor();
        // The four roots are a handle to the editor, an empty slot, a handle to "held", and a
        // handle whose target is null.
        int* roots = stackalloc int[] { (int) (IntPtr) GCHandle.Alloc(editor), 0, (int) (IntPtr) GCHandle.Alloc("held"), (int) (IntPtr) GCHandle.Alloc(null) };
        ResetView((ViewAutoRoot*) (roots + 3), null);
        Assert.Null(GetView((ViewRoot*) (roots + 3)));
        FreeViewRoot((ViewRoot*) (roots + 3));
        // Assigning roots[0] into roots[1] moves the editor: the destination now yields it and the
        // source yields null.
        AssignEditorRoot((EditorAutoRoot*) (roots + 1), (EditorAutoRoot*) roots);
        Assert.Null(GetEditor((EditorRoot*) roots));
        Assert.Same(editor, GetEditor((EditorRoot*) (roots + 1)));
        Assert.Equal("held", GetManagedObject((ManagedObjectRoot*) (roots + 2)));
        FreeEditorRoot((EditorRoot*) roots);
        FreeEditorRoot((EditorRoot*) (roots + 1));
        FreeManagedObjectRoot((ManagedObjectRoot*) (roots + 2));
        // Each free zeroes its root, and reading a freed root throws InvalidOperationException.
        Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { roots[0], roots[1], roots[2], roots[3] });
        Assert.Throws<InvalidOperationException>(() => GetManagedObject((ManagedObjectRoot*) (roots + 2)));
        Manager.Instance.DestroyEditor(editor);
    }
}

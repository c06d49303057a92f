using System;
using System.Runtime.InteropServices;
using NationalInstruments.CVI.SourceEditor;
using Xunit;

public unsafe class NativeTests
{
    [Fact]
    public void ElementsAreAllocatedPlainOrAlignedAndFreed()
    {
        byte* small = (byte*) Module1.AllocateElements(10, 24, true);
        byte* aligned = (byte*) Module1.AllocateElements(200, 24, true);
        Assert.True(small != null && Module1.AllocateElements(0, 24, true) == null);
        Assert.Equal(0u, (uint) aligned & 0x1f);
        uint offset = (uint) aligned - (uint) ((int*) aligned)[-1];
        Assert.InRange(offset, 4u, 0x23u);
        aligned[4799] = 1;
        Module1.DeallocateElements(small, 10, 24);
        Module1.DeallocateElements(aligned, 200, 24);
    }

    [Fact]
    public void OverflowingOrForeignElementsThrowOutOfMemory()
    {
        Assert.Throws<OutOfMemoryException>(() => { Module1.AllocateElements(0x10000000, 0x100, false); });
        Assert.Throws<OutOfMemoryException>(() => { Module1.AllocateElements(1, 0xfffffff0, true); });
        byte* block = (byte*) Module1.AllocateMemory(0x2000);
        Assert.Throws<OutOfMemoryException>(() => Module1.DeallocateElements(block + 1, 0x1000, 1));
        Module1.FreeMemory(block);
    }

    [Fact]
    public void SnippetVectorsAndEntriesAreCopiedAndFreed()
    {
        // Entries are 24 bytes with a native string at offset 12; the vector is first, last, end.
        byte* entries = (byte*) Module1.AllocateElements(200, 24, true);
        for (int i = 0; i < 200 * 24; i++)
        {
            entries[i] = (byte) (i / 24);
        }
        byte* end = (byte*) Module1.CopySnippetEntries((SnippetEntry*) entries, (SnippetEntry*) (entries + 72), (SnippetEntry*) (entries + 24));
        Assert.True(end == entries + 96);
        Assert.Equal(new byte[] { 0, 0, 1, 2, 4 }, new[] { entries[0], entries[24], entries[48], entries[72], entries[96] });

        int* vector = stackalloc int[] { (int) entries, (int) (entries + 96), (int) (entries + 200 * 24) };
        Module1.DestroySnippetVector((SnippetEntryVector*) vector);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { vector[0], vector[1], vector[2] });
        Module1.TidySnippetVector((SnippetEntryVector*) vector);

        byte* owned = (byte*) Module1.AllocateArray(2 * 24);
        for (int i = 0; i < 2 * 24; i += 4)
        {
            *(int*) (owned + i) = i % 24 == 12 ? (int) Module1.AllocateArray(8) : 0;
        }
        Module1.FreeSnippetEntries(null, (SnippetEntry*) owned, 2);
        Module1.FreeSnippetEntries(null, null, 0);
    }

    [Fact]
    public void BuffersAreFreedAndNativeArraysCopied()
    {
        void** holder = stackalloc void*[] { Module1.AllocateArray(64) };
        Module1.ReleaseBuffer((NativeBufferHolder*) holder);
        sbyte* ansi;
        Module1.AllocateAnsiBuffer(null, &ansi, 32);
        ansi[31] = 1;
        Module1.FreeNativeAnsiString(null, ansi);

        int* values = stackalloc int[] { 7, -8 };
        byte* bytes = stackalloc byte[] { 1, 255 };
        Assert.Equal(new[] { 7, -8 }, Module1.ToIntArray(values, 2));
        Assert.Equal(new byte[] { 1, 255 }, Module1.ToByteArray(bytes, 2));
        Assert.Empty(Module1.ToIntArray(null, 0));
        Assert.Empty(Module1.ToByteArray(null, 0));
    }

    [Fact]
    public void RootsHoldMoveAndFreeManagedObjects()
    {
        Editor editor = Manager.Instance.CreateEditor();
        int* roots = stackalloc int[] { (int) (IntPtr) GCHandle.Alloc(editor), 0, (int) (IntPtr) GCHandle.Alloc("held"), (int) (IntPtr) GCHandle.Alloc(null) };
        Module1.ResetView((ViewAutoRoot*) (roots + 3), null);
        Assert.Null(Module1.GetView((ViewRoot*) (roots + 3)));
        Module1.FreeViewRoot((ViewRoot*) (roots + 3));
        Module1.AssignEditorRoot((EditorAutoRoot*) (roots + 1), (EditorAutoRoot*) roots);
        Assert.Null(Module1.GetEditor((EditorRoot*) roots));
        Assert.Same(editor, Module1.GetEditor((EditorRoot*) (roots + 1)));
        Assert.Equal("held", Module1.GetManagedObject((ManagedObjectRoot*) (roots + 2)));
        Module1.FreeEditorRoot((EditorRoot*) roots);
        Module1.FreeEditorRoot((EditorRoot*) (roots + 1));
        Module1.FreeManagedObjectRoot((ManagedObjectRoot*) (roots + 2));
        Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { roots[0], roots[1], roots[2], roots[3] });
        Assert.Throws<InvalidOperationException>(() => Module1.GetManagedObject((ManagedObjectRoot*) (roots + 2)));
        Manager.Instance.DestroyEditor(editor);
    }

    [Fact]
    public void PreferencesAndResourceManagerHandlesAreResetAndReleased()
    {
        void** holder = stackalloc void*[1];
        foreach (object target in new object[] { Manager.Instance.Preferences, Manager.Instance.ResourceManager })
        {
            byte*[] handles = new byte*[2];
            for (int i = 0; i < 2; i++)
            {
                handles[i] = (byte*) Module1.AllocateMemory(8);
                *(int*) (handles[i] + 4) = (int) (IntPtr) GCHandle.Alloc(target);
            }
            holder[0] = handles[0];
            if (target is Preferences)
            {
                Assert.Same(target, Module1.GetPreferences((PreferencesRoot*) (handles[1] + 4)));
                Module1.ResetPreferencesHandle((PreferencesHandlePtr*) holder, (PreferencesHandle*) handles[1]);
                Assert.True(holder[0] == handles[1]);
                Module1.ReleasePreferencesHandle((PreferencesHandlePtr*) holder);
            }
            else
            {
                Assert.Same(target, Module1.GetResourceManager((ResourceManagerRoot*) (handles[1] + 4)));
                Module1.ResetResourceManagerHandle((ResourceManagerHandlePtr*) holder, (ResourceManagerHandle*) handles[1]);
                Assert.True(holder[0] == handles[1]);
                Module1.ReleaseResourceManagerHandle((ResourceManagerHandlePtr*) holder);
            }
        }
    }
}

// Stand-in for the C runtime that the native original was linked with: operator new and delete,
// memmove and the bad-alloc throws. Blocks are mapped with libc's mmap below 2 GiB, since the bridge
// keeps native pointers in 32-bit fields; each block's length sits in a header before it.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private const int Header = 16;
    private const int PageSize = 4096;
    private const long MapLimit = 0x80000000;
    private static readonly object mapLock = new object();
    private static long mapHint = 0x10000000;

    [DllImport("libc", SetLastError = true)]
    private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

    [DllImport("libc")]
    private static extern int munmap(IntPtr address, UIntPtr length);

    internal static unsafe partial void* AllocateMemory(uint size)
    {
        long length = (size + Header + PageSize - 1L) & ~(PageSize - 1L);
        lock (mapLock)
        {
            for (int wrapped = 0; wrapped < 2; wrapped++)
            {
                for (; mapHint + length <= MapLimit; mapHint += PageSize)
                {
                    // PROT_READ | PROT_WRITE; MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE
                    IntPtr block = mmap(new IntPtr(mapHint), new UIntPtr((ulong) length), 3, 0x100022, -1, IntPtr.Zero);
                    if (block.ToInt64() == mapHint)
                    {
                        mapHint += length;
                        *(long*) block = length;
                        return (byte*) block + Header;
                    }
                    if (block.ToInt64() != -1)
                    {
                        // A kernel that does not know MAP_FIXED_NOREPLACE takes the address as a hint only.
                        munmap(block, new UIntPtr((ulong) length));
                    }
                }
                mapHint = 0x10000000;
            }
        }
        return null;
    }

    internal static unsafe partial void* AllocateArray(uint size)
    {
        return AllocateMemory(size);
    }

    internal static unsafe partial void FreeMemory(void* memory)
    {
        if (memory != null)
        {
            byte* block = (byte*) memory - Header;
            munmap(new IntPtr(block), new UIntPtr((ulong) *(long*) block));
        }
    }

    internal static unsafe partial void FreeArray(void* memory)
    {
        FreeMemory(memory);
    }

    internal static unsafe partial void FreeMemorySized(void* memory, uint size)
    {
        FreeMemory(memory);
    }

    internal static unsafe partial void* MoveMemory(void* destination, void* source, uint size)
    {
        byte* to = (byte*) destination;
        byte* from = (byte*) source;
        if (to < from)
        {
            for (uint i = 0; i < size; i++)
            {
                to[i] = from[i];
            }
        }
        else
        {
            for (uint i = size; i > 0; i--)
            {
                to[i - 1] = from[i - 1];
            }
        }
        return destination;
    }

    internal static partial void ThrowAllocationSizeOverflow()
    {
        throw new OutOfMemoryException("The allocation size overflows.");
    }

    internal static partial void FailAllocation()
    {
        throw new OutOfMemoryException();
    }
}

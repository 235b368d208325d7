// Stand-in for the C runtime heap of opencvewf's native half (malloc, operator new and delete),
// also compiled into libavewf.dll for its native half's av_mallocz, new and delete.
// The managed half was built for 32-bit pointers: it keeps the blocks it gets in int-sized
// slots and hands them back as 32-bit values. Under a 64-bit runtime this heap remembers every
// block it hands out, keyed by the low 32 bits of its address, so such a value still finds its
// block. A value it did not hand out (the high half of a 64-bit pointer written over a 32-bit
// slot) finds nothing and is ignored. Blocks come zeroed and at least a pointer wide, since the
// managed half stores a whole GCHandle in a 4-byte holder.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class NativeHeap
{
    private static readonly Dictionary<uint, IntPtr> blocks = new Dictionary<uint, IntPtr>();

    public static void* Alloc(uint size)
    {
        int bytes = (int)Math.Max(size, (uint)IntPtr.Size);
        List<IntPtr> clashing = new List<IntPtr>();
        IntPtr block;
        lock (blocks)
        {
            // Two live blocks may not share their low 32 bits, and none may have them all zero
            // (it would read as null): such a block is held back until a free key is found, then
            // released.
            while (true)
            {
                block = Marshal.AllocHGlobal(bytes);
                if (Key(block.ToPointer()) != 0 && !blocks.ContainsKey(Key(block.ToPointer())))
                    break;
                clashing.Add(block);
            }
            blocks.Add(Key(block.ToPointer()), block);
        }
        foreach (IntPtr c in clashing)
            Marshal.FreeHGlobal(c);
        byte* p = (byte*)block;
        for (int i = 0; i < bytes; i++)
            p[i] = 0;
        return p;
    }

    /// <summary>The whole address of the block whose low 32 bits are in p, or null.</summary>
    public static void* Resolve(void* p)
    {
        IntPtr block;
        lock (blocks)
        {
            if (p == null || !blocks.TryGetValue(Key(p), out block))
                return null;
        }
        return block.ToPointer();
    }

    public static void Free(void* p)
    {
        IntPtr block;
        lock (blocks)
        {
            if (p == null || !blocks.TryGetValue(Key(p), out block))
                return;
            blocks.Remove(Key(p));
        }
        Marshal.FreeHGlobal(block);
    }

    private static uint Key(void* p)
    {
        return (uint)(ulong)p;
    }
}

// Stand-in for the C++ runtime (operator new and delete), boost::shared_ptr and std::vector that
// the native kernel was built on. The wrappers read a holder as two 32-bit words, object pointer
// then control word, and a vector as three 32-bit addresses, so every block lies below 2 GiB.
// A holder here is filled with a pointer-size write and so never carries a control word: the
// native objects are not freed, only the blocks that the wrappers delete themselves.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace boost
{
    /// <summary>
    /// Holder of a Vector2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct bg { }

    /// <summary>
    /// Holder of a Point2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct bh { }

    /// <summary>
    /// Holder of a Matrix2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct bi { }

    /// <summary>
    /// Holder of a Rect2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct bj { }

    /// <summary>
    /// Holder of an Arc2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct bk { }

    /// <summary>
    /// Holder of a LineArc2DList.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct ka { }

    /// <summary>
    /// Holder of a Line2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct kb { }

    /// <summary>
    /// Holder of an NcItem.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct nq { }

    /// <summary>
    /// Holder of an NcItemList.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct nr { }

    /// <summary>
    /// Holder of a Polygon2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct ky { }
}

namespace std
{
    /// <summary>
    /// The allocator that a vector hands to bjn with its range.
    /// </summary>
    public struct ob { }
}

internal static unsafe partial class Module1
{
    private const int PROT_READ_WRITE = 0x3;
    private const int MAP_PRIVATE_ANONYMOUS_NORESERVE = 0x02 | 0x20 | 0x4000;
    private const ulong LowRegionHint = 0x10000000;
    private const ulong LowRegionSize = 0x40000000;
    private const ulong TwoGiB = 0x80000000;

    private static readonly object m_lock = new object();
    private static readonly Dictionary<uint, Stack<nint>> m_freeBlocks = new Dictionary<uint, Stack<nint>>();
    private static byte* m_pNext;
    private static byte* m_pEnd;

    [DllImport("libc", SetLastError = true)]
    private static extern void* mmap(void* pAddr, nuint nLength, int iProt, int iFlags, int iFd, nint nOffset);

    [DllImport("libc")]
    private static extern int munmap(void* pAddr, nuint nLength);

    /// <summary>
    /// Maps the region that every block comes from, asking for an address below 2 GiB.
    /// </summary>
    private static void MapLowRegion()
    {
        byte* pRegion = (byte*)mmap((void*)LowRegionHint, (nuint)LowRegionSize, PROT_READ_WRITE, MAP_PRIVATE_ANONYMOUS_NORESERVE, -1, 0);
        if (pRegion == (byte*)-1)
        {
            throw new OutOfMemoryException("mmap failed: errno " + Marshal.GetLastPInvokeError());
        }
        if ((ulong)pRegion + LowRegionSize > TwoGiB)
        {
            munmap(pRegion, (nuint)LowRegionSize);
            throw new OutOfMemoryException("mmap gave no region below 2 GiB");
        }
        m_pNext = pRegion;
        m_pEnd = pRegion + LowRegionSize;
    }

    /// <summary>
    /// Blocks come in 8-byte steps, so each stays 8-byte aligned.
    /// </summary>
    private static uint BlockSize(uint uSize)
    {
        return Math.Max(8u, (uSize + 7u) & ~7u);
    }

    /// <summary>
    /// operator new: an 8-byte-aligned block below 2 GiB, a freed one of the same size first.
    /// </summary>
    public static void* @new(uint uSize)
    {
        uint uBlock = BlockSize(uSize);
        lock (m_lock)
        {
            if (m_freeBlocks.TryGetValue(uBlock, out Stack<nint> freed) && freed.Count > 0)
            {
                return (void*)freed.Pop();
            }
            if (m_pNext == null)
            {
                MapLowRegion();
            }
            if ((ulong)(m_pEnd - m_pNext) < uBlock)
            {
                throw new OutOfMemoryException("the region below 2 GiB is used up");
            }
            void* pBlock = m_pNext;
            m_pNext += uBlock;
            return pBlock;
        }
    }

    /// <summary>
    /// operator delete: gives the block back for the next @new of its size.
    /// </summary>
    public static void delete(void* pBlock, uint uSize)
    {
        if (pBlock == null)
        {
            return;
        }
        uint uBlock = BlockSize(uSize);
        lock (m_lock)
        {
            if (!m_freeBlocks.TryGetValue(uBlock, out Stack<nint> freed))
            {
                freed = new Stack<nint>();
                m_freeBlocks[uBlock] = freed;
            }
            freed.Push((nint)pBlock);
        }
    }

    /// <summary>
    /// Releases one reference: the control word is the address of a 32-bit use count.
    /// </summary>
    public static void ash(uint uControl)
    {
        Interlocked.Decrement(ref *(int*)(nint)uControl);
    }

    /// <summary>
    /// Releases each 8-byte holder in [iFirst, iLast) whose control word is nonzero.
    /// </summary>
    public static void bjn(int iFirst, int iLast, std.ob* pAlloc)
    {
        for (int iHolder = iFirst; iHolder < iLast; iHolder += 8)
        {
            uint uControl = *(uint*)(nint)(iHolder + 4);
            if (uControl != 0u)
            {
                ash(uControl);
            }
        }
    }

    public static void bud(boost.bg* ppVect, Vector2D* pVect)
    {
        *(Vector2D**)ppVect = pVect;
    }

    public static void bmk(boost.bh* ppPt, Point2D* pPt)
    {
        *(Point2D**)ppPt = pPt;
    }

    public static void bgp(boost.bi* ppMat, Matrix2D* pMat)
    {
        *(Matrix2D**)ppMat = pMat;
    }

    public static void bob(boost.bj* ppRect, Rect2D* pRect)
    {
        *(Rect2D**)ppRect = pRect;
    }

    public static void ava(boost.bk* ppArc, Arc2D* pArc)
    {
        *(Arc2D**)ppArc = pArc;
    }

    public static void axy(boost.ka* ppList, LineArc2DList* pList)
    {
        *(LineArc2DList**)ppList = pList;
    }

    public static void bfu(boost.kb* ppLine, Line2D* pLine)
    {
        *(Line2D**)ppLine = pLine;
    }

    public static void bii(boost.nq* ppNcItem, NcItem* pNcItem)
    {
        *(NcItem**)ppNcItem = pNcItem;
    }

    public static void bko(boost.nr* ppNcItemList, NcItemList* pNcItemList)
    {
        *(NcItemList**)ppNcItemList = pNcItemList;
    }

    public static void bnh(boost.ky* ppPolygon, Polygon2D* pPolygon)
    {
        *(Polygon2D**)ppPolygon = pPolygon;
    }

    public static void bnz(boost.bj* ppRect, boost.bj* ppSrc)
    {
        *(long*)ppRect = *(long*)ppSrc;
    }

    public static void atg(boost.bk* ppArc, boost.bk* ppSrc)
    {
        *(long*)ppArc = *(long*)ppSrc;
    }

    public static void axs(boost.ka* ppList, boost.ka* ppSrc)
    {
        *(long*)ppList = *(long*)ppSrc;
    }

    public static void bfs(boost.kb* ppLine, boost.kb* ppSrc)
    {
        *(long*)ppLine = *(long*)ppSrc;
    }

    public static void big(boost.nq* ppNcItem, boost.nq* ppSrc)
    {
        *(long*)ppNcItem = *(long*)ppSrc;
    }

    public static void bke(boost.nr* ppNcItemList, boost.nr* ppSrc)
    {
        *(long*)ppNcItemList = *(long*)ppSrc;
    }

    public static void bnf(boost.ky* ppPolygon, boost.ky* ppSrc)
    {
        *(long*)ppPolygon = *(long*)ppSrc;
    }
}

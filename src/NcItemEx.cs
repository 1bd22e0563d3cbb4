/*
 * Wraps a native NcItem for managed and COM callers through an 8-byte holder. The holder's first
 * word points to the item, and its second word, if nonzero, is passed to Module1.ash on release.
 * Each constructor zeroes the holder and then fills it, GetCurrentCutPt reads through it, and
 * Dispose empties it.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ElreLia
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class NcItemEx : IDisposable
	{
		private unsafe boost.nq* m_ppNcItem;

		public unsafe NcItemEx(boost.nq* ppNcItem)
		{
			boost.nq* pp = (boost.nq*)Module1.@new(8u);
			if (pp != null)
			{
				*(int*)pp = 0;
				*(int*)((nint)pp + 4) = 0;
			}
			m_ppNcItem = pp;
			Module1.big(pp, ppNcItem);
		}

		public unsafe NcItemEx()
		{
			boost.nq* pp = (boost.nq*)Module1.@new(8u);
			if (pp != null)
			{
				*(int*)pp = 0;
				*(int*)((nint)pp + 4) = 0;
			}
			m_ppNcItem = pp;
			// The 40-byte block goes through bhh. If bhh throws, the block is handed to
			// Module1.delete before the exception is rethrown. If @new returned null, bii gets a
			// null item.
			NcItem* ptr = (NcItem*)Module1.@new(40u);
			NcItem* pNcItem = null;
			if (ptr != null)
			{
				try
				{
					pNcItem = Module1.bhh(ptr);
				}
				catch
				{
					Module1.delete(ptr, 40u);
					throw;
				}
			}
			Module1.bii(m_ppNcItem, pNcItem);
		}

		private void Destroy()
		{
			ReleaseHolder();
		}

		private unsafe void ReleaseHolder()
		{
			boost.nq* ppNcItem = m_ppNcItem;
			if (ppNcItem != null)
			{
				uint countPtr = (uint)(*(int*)((nint)ppNcItem + 4));
				if (countPtr != 0)
				{
					Module1.ash(countPtr);
				}
				Module1.delete(ppNcItem, 8u);
				m_ppNcItem = null;
			}
		}

		public unsafe Point2DEx GetCurrentCutPt()
		{
			// The item address is read as a 4-byte int, and the point sits at byte 16 of the item.
			// Its two values come from bwy and bwz.
			Point2D* ptr = (Point2D*)(*(int*)m_ppNcItem + 16);
			return new Point2DEx(Module1.bwy((DoublePair*)ptr), Module1.bwz((DoublePair*)ptr));
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Both values of disposing end in ReleaseHolder. True only goes through
				// Destroy first.
				Destroy();
				return;
			}
			ReleaseHolder();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}

/*
 * Wraps a native NcItemList in the same 8-byte holder scheme as the other wrappers. The first word
 * points to the list, and the second word is passed to Module1.ash on release when nonzero. Count
 * and Clear work directly on the list's first two words, reading them as the begin and end
 * addresses of 8-byte elements.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ElreLia
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class NcItemListEx : IDisposable
	{
		private unsafe boost.nr* m_ppNcItemList;

		public unsafe NcItemListEx(boost.nr* ppNcItemList)
		{
			boost.nr* pp = (boost.nr*)Module1.@new(8u);
			if (pp != null)
			{
				*(int*)pp = 0;
				*(int*)((nint)pp + 4) = 0;
			}
			m_ppNcItemList = pp;
			Module1.bke(pp, ppNcItemList);
		}

		public unsafe NcItemListEx()
		{
			boost.nr* pp = (boost.nr*)Module1.@new(8u);
			if (pp != null)
			{
				*(int*)pp = 0;
				*(int*)((nint)pp + 4) = 0;
			}
			m_ppNcItemList = pp;
			NcItemList* ptr = (NcItemList*)Module1.@new(12u);
			NcItemList* pNcItemList = null;
			if (ptr != null)
			{
				try
				{
					pNcItemList = Module1.biz(ptr);
				}
				catch
				{
					Module1.delete(ptr, 12u);
					throw;
				}
			}
			Module1.bko(m_ppNcItemList, pNcItemList);
		}

		private void Destroy()
		{
			ReleaseHolder();
		}

		private unsafe void ReleaseHolder()
		{
			boost.nr* ppNcItemList = m_ppNcItemList;
			if (ppNcItemList != null)
			{
				uint countPtr = (uint)(*(int*)((nint)ppNcItemList + 4));
				if (countPtr != 0)
				{
					Module1.ash(countPtr);
				}
				Module1.delete(ppNcItemList, 8u);
				// Clearing the field means a second Dispose finds nothing left to release.
				m_ppNcItemList = null;
			}
		}

		public unsafe int Count()
		{
			NcItemList* ptr = *(NcItemList**)m_ppNcItemList;
			// Subtraction binds before the shift, so the byte span is divided by 8. For example,
			// begin 0x1000 and end 0x1028 give 40 bytes, a count of 5.
			return *(int*)((nint)ptr + 4) - *(int*)ptr >> 3;
		}

		public unsafe void Clear()
		{
			NcItemList* ptr = *(NcItemList**)m_ppNcItemList;
			// The whole begin-to-end range and the list go to bjn first. Setting end equal to
			// begin afterwards makes Count return 0.
			Module1.bjn(*(int*)ptr, *(int*)((nint)ptr + 4), (std.ob*)ptr);
			*(int*)((nint)ptr + 4) = *(int*)ptr;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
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

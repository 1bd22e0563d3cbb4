/*
 * Wraps a native Polygon2D for managed and COM callers behind an 8-byte holder. The holder's first
 * word points to the polygon, and its second word, if nonzero, is passed to Module1.ash when the
 * holder is released. The pointer constructor fills the holder with bnf from an existing one,
 * while the default constructor builds a 24-byte polygon through cbm and stores it with bnh. The
 * three public methods besides Dispose pass the polygon address to Module1 functions.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ElreLia
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Polygon2DEx : IDisposable
	{
		private unsafe boost.ky* m_ppPolygon2D;

		public unsafe Polygon2DEx(boost.ky* ppPolygon2D)
		{
			// The holder is two 4-byte words, both zeroed so that a holder never filled still
			// reads as empty in ReleaseHolder.
			boost.ky* pp = (boost.ky*)Module1.@new(8u);
			if (pp != null)
			{
				*(int*)pp = 0;
				*(int*)((nint)pp + 4) = 0;
			}
			m_ppPolygon2D = pp;
			Module1.bnf(pp, ppPolygon2D);
		}

		public unsafe Polygon2DEx()
		{
			boost.ky* pp = (boost.ky*)Module1.@new(8u);
			if (pp != null)
			{
				*(int*)pp = 0;
				*(int*)((nint)pp + 4) = 0;
			}
			m_ppPolygon2D = pp;
			// If cbm throws, the 24-byte block goes back to Module1.delete and the exception is
			// rethrown, leaving the zeroed holder in the field.
			Polygon2D* ptr = (Polygon2D*)Module1.@new(24u);
			Polygon2D* pPolygon2D = null;
			if (ptr != null)
			{
				try
				{
					pPolygon2D = Module1.cbm(ptr);
				}
				catch
				{
					Module1.delete(ptr, 24u);
					throw;
				}
			}
			Module1.bnh(m_ppPolygon2D, pPolygon2D);
		}

		private void Destroy()
		{
			ReleaseHolder();
		}

		private unsafe void ReleaseHolder()
		{
			boost.ky* ppPolygon2D = m_ppPolygon2D;
			if (ppPolygon2D != null)
			{
				// A zero second word leaves nothing to pass to ash, as with a holder that was
				// never filled.
				uint countPtr = (uint)(*(int*)((nint)ppPolygon2D + 4));
				if (countPtr != 0)
				{
					Module1.ash(countPtr);
				}
				Module1.delete(ppPolygon2D, 8u);
				// Nulling the field makes later ReleaseHolder calls, such as a second Dispose, do
				// nothing.
				m_ppPolygon2D = null;
			}
		}

		public unsafe int GetPtCount()
		{
			// cbk receives the address four bytes into the polygon rather than its start, and its
			// result is narrowed to int.
			return (int)Module1.cbk(*(int*)m_ppPolygon2D + 4);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsCCW()
		{
			return Module1.cbq(*(int*)m_ppPolygon2D) != 0;
		}

		public unsafe void AdjustToCCW()
		{
			Module1.cbr(*(int*)m_ppPolygon2D);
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

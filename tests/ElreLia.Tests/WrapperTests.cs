/*
 * Drives each wrapper through its public methods and checks the results, to Digits decimal places
 * where trigonometry or square roots round. Lists, NC items and polygons are laid out by hand in
 * the kernel's layouts with Module1.@new. Each kernel struct is initialised before a holder is
 * filled with its address, and only then is the wrapper built on that holder. Disposal is checked
 * by disposing again and then drawing fresh 8-byte blocks from @new, which hands out freed blocks
 * of the same size first.
 */
using System;
using System.Reflection;
using Xunit;

namespace ElreLia.Tests
{
    /// <summary>
    /// Each job through its wrapper. Lists, NC items and polygons come filled from the larger
    /// program, so these tests do that caller's part with Module1 and the kernel's layouts.
    /// </summary>
    public unsafe class WrapperTests
    {
        /// <summary>
        /// This is the number of decimal places passed to Assert.Equal for doubles that come from
        /// Sqrt, Atan2, Cos or Sin.
        /// </summary>
        private const int Digits = 12;

        /// <summary>
        /// Lays a 32-bit vector (first, last, end) at pVector over nCount new blocks of uElement
        /// bytes, and returns first.
        /// </summary>
        private static int NewVector(int* pVector, int nCount, uint uElement)
        {
            // @new returns blocks below 2 GiB, so the address fits the int that the 32-bit layout
            // keeps.
            int iFirst = (int)Module1.@new((uint)nCount * uElement);
            pVector[0] = iFirst;
            // The count is derived from last minus first. For example, 4 points of 16 bytes give
            // 64, and 64 >> 4 gives 4 again.
            pVector[1] = iFirst + nCount * (int)uElement;
            // End equals last, so the vector has no spare room beyond its items.
            pVector[2] = pVector[1];
            return iFirst;
        }

        private static Polygon2D* NewPolygon(params double[] dCoords)
        {
            // 24 bytes is Polygon2D's explicit size. cbm zeroes the block before its vector is
            // laid at offset 4.
            Polygon2D* pPolygon = Module1.cbm((Polygon2D*)Module1.@new(24u));
            // The point vector's first word is m_iFirst at offset 4, so its address is the
            // vector's base. Each Point2D takes 16 bytes.
            Point2D* pPts = (Point2D*)NewVector(&pPolygon->m_iFirst, dCoords.Length / 2, 16u);
            for (int i = 0; i < dCoords.Length / 2; i++)
            {
                // Coordinates are taken in x, y pairs. An odd trailing value is dropped by the
                // division by 2.
                Module1.bxd(pPts + i, dCoords[2 * i], dCoords[2 * i + 1]);
            }
            return pPolygon;
        }

        /// <summary>
        /// Disposes once more, then asks for two holders: a holder given back twice comes out twice.
        /// </summary>
        private static void AssertSecondDisposeFreesNothing(IDisposable wrapper)
        {
            wrapper.Dispose();
            void* pFirst = Module1.@new(8u);
            void* pSecond = Module1.@new(8u);
            Assert.True(pFirst != pSecond);
            // Both blocks go back to the size-8 free list, so later allocations can reuse them.
            Module1.delete(pFirst, 8u);
            Module1.delete(pSecond, 8u);
        }

        [Fact]
        public void Vector_MeasuresTurnsScalesAndNormalises()
        {
            // (3, 4) has length 5 and angle Atan2(4, 3).
            using var v = new Vector2DEx(3, 4);
            Assert.Equal(5, v.Length(), Digits);
            Assert.Equal(Math.Atan2(4, 3), v.Angle(), Digits);
            // Turning to π/2 keeps length 5, so the vector becomes (0, 5) within rounding.
            v.SetAngle(Math.PI / 2);
            Assert.Equal(0, v.X(), Digits);
            Assert.Equal(5, v.Y(), Digits);
            // Setting (6, 8) gives length 10.
            v.X(6);
            v.Y(8);
            Assert.Equal(10, v.Length(), Digits);
            // Doubling gives (12, 16). Normalising then gives (0.6, 0.8), and the angle stays
            // Atan2(8, 6).
            v.MultiplicationAssignment(2);
            Assert.Equal(12, v.X(), Digits);
            Assert.Equal(16, v.Y(), Digits);
            v.Normalize();
            Assert.Equal(1, v.Length(), Digits);
            Assert.Equal(Math.Atan2(8, 6), v.Angle(), Digits);
        }

        [Fact]
        public void Vector_ZeroStaysZeroWhenNormalised()
        {
            using var v = new Vector2DEx();
            // The zero vector is expected to stay exactly (0, 0) rather than turn into NaN through
            // division by its zero length.
            v.Normalize();
            Assert.Equal(0, v.X());
            Assert.Equal(0, v.Y());
        }

        [Fact]
        public void Vector_AngleBelowTheXAxisComesBackInZeroToTwoPi()
        {
            using var v = new Vector2DEx(3, -4);
            // Atan2 gives about -0.9273 here. Adding 2π brings it to about 5.3559, inside [0, 2π).
            Assert.Equal(2 * Math.PI - Math.Atan2(4, 3), v.Angle(), Digits);
        }

        [Fact]
        public void Point_ReadsBackItsCoordinates()
        {
            using var p = new Point2DEx(1.5, -2);
            Assert.Equal(1.5, p.X());
            Assert.Equal(-2, p.Y());
            using var q = new Point2DEx();
            Assert.Equal(0, q.X());
            q.X(1.5);
            q.Y(-2);
            Assert.Equal(1.5, q.X());
            Assert.Equal(-2, q.Y());
        }

        [Fact]
        public void Matrix_StartsAsIdentityAndRotatesThenScales()
        {
            using var m = new Matrix2DEx();
            // Matrix2DEx has no reader for its entries, so the private m_ppMat field is read by
            // reflection. Pointer.Unbox yields the holder's address, and the holder's first word
            // is the Matrix2D pointer.
            object oHolder = typeof(Matrix2DEx).GetField("m_ppMat", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(m)!;
            Matrix2D* pMat = *(Matrix2D**)Pointer.Unbox(oHolder);
            for (int i = 0; i < 9; i++)
            {
                // In the row-major 3×3, indices 0, 4 and 8 are the diagonal.
                Assert.Equal(i % 4 == 0 ? 1 : 0, pMat->m_dVal[i]);
            }
            // After rotating by π/2 and scaling by 2, the image of (1, 0) is (0, 2) in m_dVal[0]
            // and m_dVal[3]. The image of (0, 1) is (-2, 0) in m_dVal[1] and m_dVal[4].
            m.Rotate(Math.PI / 2);
            m.SetScale(2);
            // The columns are the images of (1, 0) and (0, 1).
            Assert.Equal(0, pMat->m_dVal[0], Digits);
            Assert.Equal(2, pMat->m_dVal[3], Digits);
            Assert.Equal(-2, pMat->m_dVal[1], Digits);
            Assert.Equal(0, pMat->m_dVal[4], Digits);
            // The bottom-right entry is expected to stay exactly 1.
            Assert.Equal(1, pMat->m_dVal[8]);
        }

        [Fact]
        public void Rect_ReadsBoundsAndSizeAndMoves()
        {
            // The width is 10 - 2 = 8 and the height is 7 - (-3) = 10.
            using var r = new Rect2DEx(2, 10, -3, 7);
            Assert.Equal(new[] { 2.0, 10, -3, 7 }, new[] { r.GetXMin(), r.GetXMax(), r.GetYMin(), r.GetYMax() });
            Assert.Equal(8, r.GetWidth());
            Assert.Equal(10, r.GetHeight());
            // Both bounds on each axis move by the same amount, so width and height do not change.
            r.Transform(1, -1);
            Assert.Equal(new[] { 3.0, 11, -4, 6 }, new[] { r.GetXMin(), r.GetXMax(), r.GetYMin(), r.GetYMax() });
            // Nothing keeps min below max, so the width becomes 1 - 3 = -2.
            r.SetXMax(1);
            Assert.Equal(-2, r.GetWidth());
        }

        [Fact]
        public void Rect_EachSetterChangesItsGetter()
        {
            using var r = new Rect2DEx();
            // The default constructor starts every bound at 0.
            Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { r.GetXMin(), r.GetXMax(), r.GetYMin(), r.GetYMax() });
            r.SetXMin(1);
            r.SetXMax(2);
            r.SetYMin(3);
            r.SetYMax(4);
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, new[] { r.GetXMin(), r.GetXMax(), r.GetYMin(), r.GetYMax() });
        }

        [Fact]
        public void Rect_PointerConstructorCopiesAndHolderConstructorShares()
        {
            // 32 bytes hold Rect2D's four doubles, and bxz fills them.
            Rect2D* pRect = Module1.bxz((Rect2D*)Module1.@new(32u), 2, 10, -3, 7);
            using (var copy = new Rect2DEx(pRect))
            {
                // The pointer constructor takes a copy, so the change leaves pRect's XMin at 2.
                copy.SetXMin(5);
                Assert.Equal(5, copy.GetXMin());
                Assert.Equal(2, pRect->m_dXMin);
            }
            boost.bj holder;
            // bob stores pRect in the holder. A wrapper built on that holder works on the same
            // Rect2D, so SetXMin shows through pRect.
            Module1.bob(&holder, pRect);
            using var shared = new Rect2DEx(&holder);
            Assert.Equal(10, shared.GetXMax());
            shared.SetXMin(5);
            Assert.Equal(5, pRect->m_dXMin);
        }

        [Fact]
        public void Arc_KeepsItsMeasuresAndGivesItsCentre()
        {
            using var arc = new ArcItemEx();
            Assert.Equal(GEOMITEM_TYPE_EX.GEOMITEM_EX_ARC, arc.GetType());
            arc.SetRadius(2.5);
            arc.SetBaseAngle(0.5);
            arc.SetSweepAngle(1.25);
            Assert.Equal(new[] { 2.5, 0.5, 1.25 }, new[] { arc.GetRadius(), arc.GetBaseAngle(), arc.GetSweepAngle() });

            Arc2D* pArc = Module1.bxt((Arc2D*)Module1.@new(104u));
            // bxt zeroes the arc, and bxn gives the address of its centre, which bxd sets to (2,
            // 3).
            Module1.bxd(Module1.bxn(pArc), 2, 3);
            boost.bk holder;
            Module1.ava(&holder, pArc);
            using var handed = new ArcItemEx(&holder);
            // The returned point reads (2, 3), but changing it leaves the arc's centre at 2. It is
            // a separate point, not a view of the arc.
            using var centre = handed.GetCenterPt();
            Assert.Equal(2, centre.X());
            Assert.Equal(3, centre.Y());
            centre.X(9);
            Assert.Equal(2, pArc->m_ptCenter.m_dX);
        }

        [Fact]
        public void Line_SetsLengthAndAngleKeepingTheOther()
        {
            using var line = new LineItemEx();
            Assert.Equal(GEOMITEM_TYPE_EX.GEOMITEM_EX_LINE, line.GetType());
            // A new line has start equal to end, so its length is 0. SetLength on it then uses
            // base angle 0 and puts the end at (10, 0).
            Assert.Equal(0, line.GetLength());
            line.SetLength(10);
            Assert.Equal(10, line.GetLength(), Digits);
            Assert.Equal(0, line.GetBaseAngle(), Digits);
            // Turning keeps length 10, and the later SetLength(5) keeps the angle π/2.
            line.SetBaseAngle(Math.PI / 2);
            Assert.Equal(10, line.GetLength(), Digits);
            Assert.Equal(Math.PI / 2, line.GetBaseAngle(), Digits);
            line.SetLength(5);
            Assert.Equal(5, line.GetLength(), Digits);
            Assert.Equal(Math.PI / 2, line.GetBaseAngle(), Digits);
        }

        [Fact]
        public void GeomItemList_CountsItsItemsAndClears()
        {
            using (var empty = new GeomItemListEx())
            {
                Assert.Equal(0, empty.Count());
            }
            // 12 bytes hold the three 32-bit words first, last and end.
            LineArc2DList* pList = Module1.byy((LineArc2DList*)Module1.@new(12u));
            // Each holder gets a pointer-size write of an address below 2 GiB, so its upper word,
            // the control word, is 0. Releasing the items then touches no use count.
            int iItems = NewVector((int*)pList, 2, 8u);
            Module1.bfu((boost.kb*)iItems, Module1.cap((Line2D*)Module1.@new(64u)));
            Module1.ava((boost.bk*)(iItems + 8), Module1.bxt((Arc2D*)Module1.@new(104u)));
            boost.ka holder;
            Module1.axy(&holder, pList);
            using var list = new GeomItemListEx(&holder);
            // Two 8-byte holders span 16 bytes, and 16 >> 3 gives 2.
            Assert.Equal(2, list.Count());
            list.Clear();
            Assert.Equal(0, list.Count());
        }

        [Fact]
        public void NcItem_GivesItsCurrentCutPoint()
        {
            // The item is made outside the using so it can be disposed a second time afterwards.
            var empty = new NcItemEx();
            using (empty)
            using (var origin = empty.GetCurrentCutPt())
            {
                // A default NcItem is zeroed, so its cut point is (0, 0).
                Assert.Equal(0, origin.X());
                Assert.Equal(0, origin.Y());
            }
            AssertSecondDisposeFreesNothing(empty);
            // 40 bytes is NcItem's explicit size. The cut point lies at offset 16.
            NcItem* pItem = Module1.bhh((NcItem*)Module1.@new(40u));
            Module1.bxd(&pItem->m_ptCurrentCut, 5, 6);
            boost.nq holder;
            Module1.bii(&holder, pItem);
            using var item = new NcItemEx(&holder);
            using var cut = item.GetCurrentCutPt();
            Assert.Equal(5, cut.X());
            Assert.Equal(6, cut.Y());
        }

        [Fact]
        public void NcItemList_CountsItsItemsAndClears()
        {
            var empty = new NcItemListEx();
            using (empty)
            {
                Assert.Equal(0, empty.Count());
            }
            AssertSecondDisposeFreesNothing(empty);
            NcItemList* pList = Module1.biz((NcItemList*)Module1.@new(12u));
            // Three 8-byte holders span 24 bytes, which gives a count of 3.
            int iItems = NewVector((int*)pList, 3, 8u);
            for (int i = 0; i < 3; i++)
            {
                Module1.bii((boost.nq*)(iItems + 8 * i), Module1.bhh((NcItem*)Module1.@new(40u)));
            }
            boost.nr holder;
            Module1.bko(&holder, pList);
            using var list = new NcItemListEx(&holder);
            Assert.Equal(3, list.Count());
            list.Clear();
            Assert.Equal(0, list.Count());
        }

        [Fact]
        public void Polygon_AdjustsClockwisePointsToCounterClockwise()
        {
            // Like the other empty wrappers, it is disposed twice to check that the second Dispose
            // gives nothing back.
            var empty = new Polygon2DEx();
            using (empty)
            {
                Assert.Equal(0, empty.GetPtCount());
                // No area is not counter-clockwise.
                Assert.False(empty.IsCCW());
            }
            AssertSecondDisposeFreesNothing(empty);
            // For (0,0), (0,1), (1,1), (1,0) the shoelace terms are 0, -1, -1 and 0. That sums to
            // -2, so the polygon is clockwise.
            Polygon2D* pPolygon = NewPolygon(0, 0, 0, 1, 1, 1, 1, 0);
            boost.ky holder;
            Module1.bnh(&holder, pPolygon);
            using var polygon = new Polygon2DEx(&holder);
            Assert.Equal(4, polygon.GetPtCount());
            Assert.False(polygon.IsCCW());
            // The points are reversed in place, giving (1,0), (1,1), (0,1), (0,0), whose terms sum
            // to +2.
            polygon.AdjustToCCW();
            Assert.True(polygon.IsCCW());
            Assert.Equal(4, polygon.GetPtCount());
            Point2D* pPts = (Point2D*)pPolygon->m_iFirst;
            Assert.Equal(new[] { 1.0, 0, 1, 1, 0, 1, 0, 0 }, new[] { pPts[0].m_dX, pPts[0].m_dY, pPts[1].m_dX, pPts[1].m_dY, pPts[2].m_dX, pPts[2].m_dY, pPts[3].m_dX, pPts[3].m_dY });
        }

        [Fact]
        public void Polygon_AlreadyCounterClockwiseKeepsItsOrder()
        {
            // For (0,0), (1,0), (1,1), (0,1) the terms are 0, 1, 1 and 0, summing to 2. The
            // polygon is already counter-clockwise, so AdjustToCCW returns without reversing.
            Polygon2D* pPolygon = NewPolygon(0, 0, 1, 0, 1, 1, 0, 1);
            boost.ky holder;
            Module1.bnh(&holder, pPolygon);
            using var polygon = new Polygon2DEx(&holder);
            Assert.True(polygon.IsCCW());
            polygon.AdjustToCCW();
            Point2D* pPts = (Point2D*)pPolygon->m_iFirst;
            Assert.Equal(new[] { 0.0, 0, 1, 0, 1, 1, 0, 1 }, new[] { pPts[0].m_dX, pPts[0].m_dY, pPts[1].m_dX, pPts[1].m_dY, pPts[2].m_dX, pPts[2].m_dY, pPts[3].m_dX, pPts[3].m_dY });
        }
    }
}

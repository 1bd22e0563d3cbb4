using System;

/// <summary>
/// The native 2D geometry and NC kernel that the wrappers call. Angles are radians,
/// counter-clockwise from +X, and an angle that is computed comes back in [0, 2π).
/// </summary>
internal static unsafe partial class Module1
{
    private static double AngleOf(double dX, double dY)
    {
        double dAngle = Math.Atan2(dY, dX);
        if (dAngle < 0.0)
        {
            dAngle += 2.0 * Math.PI;
        }
        // A tiny negative angle rounds up to 2π, which is the same direction as 0.
        return dAngle < 2.0 * Math.PI ? dAngle : 0.0;
    }

    public static double bwy(DoublePair* pPair)
    {
        return pPair->m_dX;
    }

    public static void bwy(DoublePair* pPair, double dX)
    {
        pPair->m_dX = dX;
    }

    public static double bwz(DoublePair* pPair)
    {
        return pPair->m_dY;
    }

    public static void bwz(DoublePair* pPair, double dY)
    {
        pPair->m_dY = dY;
    }

    public static Vector2D* car(Vector2D* pVect, double dX, double dY)
    {
        pVect->m_dX = dX;
        pVect->m_dY = dY;
        return pVect;
    }

    public static Vector2D* car(Vector2D* pVect)
    {
        return car(pVect, 0.0, 0.0);
    }

    /// <summary>
    /// Length.
    /// </summary>
    public static double bxa(Vector2D* pVect)
    {
        return Math.Sqrt(pVect->m_dX * pVect->m_dX + pVect->m_dY * pVect->m_dY);
    }

    /// <summary>
    /// Angle.
    /// </summary>
    public static double bxb(Vector2D* pVect)
    {
        return AngleOf(pVect->m_dX, pVect->m_dY);
    }

    /// <summary>
    /// Keeps the length and points the vector along dAngle.
    /// </summary>
    public static void bxc(Vector2D* pVect, double dAngle)
    {
        double dLength = bxa(pVect);
        pVect->m_dX = dLength * Math.Cos(dAngle);
        pVect->m_dY = dLength * Math.Sin(dAngle);
    }

    /// <summary>
    /// Normalises; a zero vector stays zero.
    /// </summary>
    public static void cci(Vector2D* pVect)
    {
        double dLength = bxa(pVect);
        if (dLength > 0.0)
        {
            cce(pVect, 1.0 / dLength);
        }
    }

    /// <summary>
    /// *= dFactor.
    /// </summary>
    public static void cce(Vector2D* pVect, double dFactor)
    {
        pVect->m_dX *= dFactor;
        pVect->m_dY *= dFactor;
    }

    public static Point2D* bxd(Point2D* pPt, double dX, double dY)
    {
        pPt->m_dX = dX;
        pPt->m_dY = dY;
        return pPt;
    }

    public static Point2D* bxd(Point2D* pPt)
    {
        return bxd(pPt, 0.0, 0.0);
    }

    /// <summary>
    /// Identity.
    /// </summary>
    public static Matrix2D* cas(Matrix2D* pMat)
    {
        for (int i = 0; i < 9; i++)
        {
            pMat->m_dVal[i] = i % 4 == 0 ? 1.0 : 0.0;
        }
        return pMat;
    }

    /// <summary>
    /// Rotates by dAngle about the origin after what the matrix does.
    /// </summary>
    public static void bxs(Matrix2D* pMat, double dAngle)
    {
        double dCos = Math.Cos(dAngle);
        double dSin = Math.Sin(dAngle);
        for (int i = 0; i < 3; i++)
        {
            double dRow0 = pMat->m_dVal[i];
            double dRow1 = pMat->m_dVal[3 + i];
            pMat->m_dVal[i] = dCos * dRow0 - dSin * dRow1;
            pMat->m_dVal[3 + i] = dSin * dRow0 + dCos * dRow1;
        }
    }

    /// <summary>
    /// Scales by dFactor about the origin after what the matrix does.
    /// </summary>
    public static void cav(Matrix2D* pMat, double dFactor)
    {
        for (int i = 0; i < 6; i++)
        {
            pMat->m_dVal[i] *= dFactor;
        }
    }

    public static Rect2D* bxz(Rect2D* pRect, double dXMin, double dXMax, double dYMin, double dYMax)
    {
        pRect->m_dXMin = dXMin;
        pRect->m_dXMax = dXMax;
        pRect->m_dYMin = dYMin;
        pRect->m_dYMax = dYMax;
        return pRect;
    }

    public static Rect2D* bxz(Rect2D* pRect)
    {
        return bxz(pRect, 0.0, 0.0, 0.0, 0.0);
    }

    public static Rect2D* bxz(Rect2D* pRect, Rect2D* pSrc)
    {
        *pRect = *pSrc;
        return pRect;
    }

    public static void bxf(Rect2D* pRect, double dXMin)
    {
        pRect->m_dXMin = dXMin;
    }

    public static double bxg(Rect2D* pRect)
    {
        return pRect->m_dXMin;
    }

    public static void bxh(Rect2D* pRect, double dXMax)
    {
        pRect->m_dXMax = dXMax;
    }

    public static double bxi(Rect2D* pRect)
    {
        return pRect->m_dXMax;
    }

    public static void bxj(Rect2D* pRect, double dYMin)
    {
        pRect->m_dYMin = dYMin;
    }

    public static double bxk(Rect2D* pRect)
    {
        return pRect->m_dYMin;
    }

    public static void bxl(Rect2D* pRect, double dYMax)
    {
        pRect->m_dYMax = dYMax;
    }

    public static double bxm(Rect2D* pRect)
    {
        return pRect->m_dYMax;
    }

    /// <summary>
    /// Moves the rectangle by (dX, dY).
    /// </summary>
    public static void cbz(Rect2D* pRect, double dX, double dY)
    {
        bxz(pRect, pRect->m_dXMin + dX, pRect->m_dXMax + dX, pRect->m_dYMin + dY, pRect->m_dYMax + dY);
    }

    public static Arc2D* bxt(Arc2D* pArc)
    {
        *pArc = default;
        return pArc;
    }

    public static Point2D* bxn(Arc2D* pArc)
    {
        return &pArc->m_ptCenter;
    }

    public static double bxq(Arc2D* pArc)
    {
        return pArc->m_dRadius;
    }

    public static void bxw(Arc2D* pArc, double dRadius)
    {
        pArc->m_dRadius = dRadius;
    }

    public static double bxp(Arc2D* pArc)
    {
        return pArc->m_dBaseAngle;
    }

    public static void bxv(Arc2D* pArc, double dAngle)
    {
        pArc->m_dBaseAngle = dAngle;
    }

    public static double bxx(Arc2D* pArc)
    {
        return pArc->m_dSweepAngle;
    }

    public static void bxy(Arc2D* pArc, double dAngle)
    {
        pArc->m_dSweepAngle = dAngle;
    }

    public static Line2D* cap(Line2D* pLine)
    {
        *pLine = default;
        return pLine;
    }

    /// <summary>
    /// Length.
    /// </summary>
    public static double byc(Line2D* pLine)
    {
        double dX = pLine->m_ptEnd.m_dX - pLine->m_ptStart.m_dX;
        double dY = pLine->m_ptEnd.m_dY - pLine->m_ptStart.m_dY;
        return Math.Sqrt(dX * dX + dY * dY);
    }

    /// <summary>
    /// Base angle, from start to end; 0 for a zero-length line.
    /// </summary>
    public static double byd(Line2D* pLine)
    {
        return AngleOf(pLine->m_ptEnd.m_dX - pLine->m_ptStart.m_dX, pLine->m_ptEnd.m_dY - pLine->m_ptStart.m_dY);
    }

    /// <summary>
    /// Keeps the start and the direction, and moves the end.
    /// </summary>
    public static void bzd(Line2D* pLine, double dLength)
    {
        PlaceEnd(pLine, dLength, byd(pLine));
    }

    /// <summary>
    /// Keeps the start and the length, and turns the end to dAngle.
    /// </summary>
    public static void bze(Line2D* pLine, double dAngle)
    {
        PlaceEnd(pLine, byc(pLine), dAngle);
    }

    private static void PlaceEnd(Line2D* pLine, double dLength, double dAngle)
    {
        pLine->m_ptEnd.m_dX = pLine->m_ptStart.m_dX + dLength * Math.Cos(dAngle);
        pLine->m_ptEnd.m_dY = pLine->m_ptStart.m_dY + dLength * Math.Sin(dAngle);
    }

    public static LineArc2DList* byy(LineArc2DList* pList)
    {
        *pList = default;
        return pList;
    }

    /// <summary>
    /// Item count.
    /// </summary>
    public static uint byf(LineArc2DList* pList)
    {
        return (uint)((pList->m_iLast - pList->m_iFirst) >> 3);
    }

    /// <summary>
    /// Releases the items, then empties the list.
    /// </summary>
    public static void byi(LineArc2DList* pList)
    {
        bjn(pList->m_iFirst, pList->m_iLast, (std.ob*)pList);
        pList->m_iLast = pList->m_iFirst;
    }

    public static NcItem* bhh(NcItem* pNcItem)
    {
        *pNcItem = default;
        return pNcItem;
    }

    public static NcItemList* biz(NcItemList* pNcItemList)
    {
        *pNcItemList = default;
        return pNcItemList;
    }

    public static Polygon2D* cbm(Polygon2D* pPolygon)
    {
        *pPolygon = default;
        return pPolygon;
    }

    /// <summary>
    /// Point count of the point vector at iVector.
    /// </summary>
    public static uint cbk(int iVector)
    {
        int* pVector = (int*)(nint)iVector;
        return (uint)((pVector[1] - pVector[0]) >> 4);
    }

    /// <summary>
    /// 1 when the polygon at iPolygon has a signed (shoelace) area above 0, else 0.
    /// </summary>
    public static byte cbq(int iPolygon)
    {
        Polygon2D* pPolygon = (Polygon2D*)(nint)iPolygon;
        Point2D* pFirst = (Point2D*)(nint)pPolygon->m_iFirst;
        int nCount = (int)cbk(iPolygon + 4);
        double dArea = 0.0;
        for (int i = 0; i < nCount; i++)
        {
            Point2D* pPt = pFirst + i;
            Point2D* pNext = pFirst + (i + 1) % nCount;
            dArea += pPt->m_dX * pNext->m_dY - pNext->m_dX * pPt->m_dY;
        }
        return (byte)(dArea > 0.0 ? 1 : 0);
    }

    /// <summary>
    /// Reverses the points of the polygon at iPolygon when it is not counter-clockwise.
    /// </summary>
    public static void cbr(int iPolygon)
    {
        if (cbq(iPolygon) != 0)
        {
            return;
        }
        Polygon2D* pPolygon = (Polygon2D*)(nint)iPolygon;
        Point2D* pLow = (Point2D*)(nint)pPolygon->m_iFirst;
        Point2D* pHigh = (Point2D*)(nint)pPolygon->m_iLast - 1;
        for (; pLow < pHigh; pLow++, pHigh--)
        {
            Point2D pt = *pLow;
            *pLow = *pHigh;
            *pHigh = pt;
        }
    }
}

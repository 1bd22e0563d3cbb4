/*
 * Wraps natively allocated 2D geometry objects (vectors, points, matrices, rectangles, arcs, lines
 * and a list of lines and arcs) in COM-visible classes that forward each operation to Module1
 * routines through raw pointers. Each class keeps one pointer field to an 8-byte holder made by
 * its own NewHolder. The start of that holder is read as the pointer to the native object, and its
 * second 32-bit int is passed to Module1.ash on release. Constructors allocate the holder first,
 * then either adopt a caller's holder or allocate and initialize a native object with Module1.@new
 * and a Module1 routine, and finally store it in the holder. Accessors re-read the object pointer
 * from the holder on every call, and Dispose frees the holder and nulls the field, so no accessor
 * may run after Dispose.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ElreLia
{

    /// <summary>
    /// COM-visible class whose dual interface is generated from its public members; each accessor
    /// reaches the native Vector2D through m_ppVect.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Vector2DEx : IDisposable
    {
        /// <summary>
        /// Steps run in a fixed order: holder, then a 16-byte block from Module1.@new, then
        /// Module1.car with both coordinates, then Module1.bud to store the result; bud needs the
        /// holder to exist already.
        /// </summary>
        public Vector2DEx(double dPtX, double dPtY)
        {
            unsafe
            {
                m_ppVect = NewHolder();
                // 16 is the size passed both here and to Module1.delete in the catch, so the two
                // figures must stay equal.
                Vector2D* vector2D = (Vector2D*)Module1.@new(16u);
                Vector2D* pNew = null;
                try
                {
                    // When @new returns null, car is skipped, pNew stays null and bud receives a
                    // null pointer; no exception is raised here for that case.
                    if (vector2D != null)
                    {
                        pNew = Module1.car(vector2D, dPtX, dPtY);
                    }
                }
                catch
                {
                    // Only the raw 16-byte block is freed here; m_ppVect keeps the holder from
                    // NewHolder, and the exception is rethrown unchanged.
                    Module1.delete((void*)vector2D, 16u);
                    throw;
                }
                Module1.bud(m_ppVect, pNew);
            }
        }

        /// <summary>
        /// Same sequence as the two-coordinate constructor, but uses the one-argument car overload,
        /// so no coordinates are passed.
        /// </summary>
        public Vector2DEx()
        {
            unsafe
            {
                m_ppVect = NewHolder();
                Vector2D* vector2D = (Vector2D*)Module1.@new(16u);
                Vector2D* pNew = null;
                try
                {
                    if (vector2D != null)
                    {
                        pNew = Module1.car(vector2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)vector2D, 16u);
                    throw;
                }
                Module1.bud(m_ppVect, pNew);
            }
        }

        /// <summary>
        /// Pointer to the 8-byte holder; null only after ReleaseHolder has run, so every accessor
        /// below requires the object not to be disposed.
        /// </summary>
        private unsafe boost.bg* m_ppVect;

        private static unsafe boost.bg* NewHolder()
        {
            boost.bg* pHolder = (boost.bg*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        /// <summary>
        /// Standard dispose pattern: frees the native holder, then tells the GC this instance needs
        /// no finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            // Both branches end in ReleaseHolder; the disposing branch reaches it through Destroy.
            if (bDisposing)
            {
                this.Destroy();
            }
            else
            {
                this.ReleaseHolder();
            }
        }

        private void Destroy()
        {
            this.ReleaseHolder();
        }

        private void ReleaseHolder()
        {

            unsafe
            {
                boost.bg* ppVect = m_ppVect;
                if (ppVect != null)
                {
                    // Reads the holder's second 32-bit int; zero is the value NewHolder writes,
                    // and in that case ash is not called before the holder is freed.
                    uint countPtr = (uint)*((int*)ppVect + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    // Frees the holder with the same 8-byte size used by NewHolder; the native
                    // vector is not deleted directly here.
                    Module1.delete((void*)ppVect, 8u);
                    // Clearing the field makes a second Dispose call find null and do nothing,
                    // instead of freeing the same 8 bytes twice.
                    m_ppVect = null;
                }
            }

        }

        /// <summary>
        /// Setter overload: passes dX to the two-argument Module1.bwy, while the getter below uses
        /// the one-argument form; Point2DEx calls the same pair after the same DoublePair cast.
        /// </summary>
        public void X(double dX)
        {
            unsafe
            {
                // The vector pointer is re-read from the holder on each call rather than cached in
                // a field.
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                Module1.bwy((DoublePair*)pVect, dX);
            }
        }

        public double X()
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                return Module1.bwy((DoublePair*)pVect);
            }
        }

        /// <summary>
        /// Same scheme as X, through Module1.bwz.
        /// </summary>
        public void Y(double dY)
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                Module1.bwz((DoublePair*)pVect, dY);
            }
        }

        public double Y()
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                return Module1.bwz((DoublePair*)pVect);
            }
        }

        /// <summary>
        /// The result comes straight from Module1.bxa; nothing is computed on the managed side.
        /// </summary>
        public double Length()
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                return Module1.bxa(pVect);
            }
        }

        public double Angle()
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                return Module1.bxb(pVect);
            }
        }

        /// <summary>
        /// Passes dVal unchanged to Module1.bxc; no range check or unit conversion happens here.
        /// </summary>
        public void SetAngle(double dVal)
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                Module1.bxc(pVect, dVal);
            }
        }

        /// <summary>
        /// Works on the native vector in place through Module1.cci and returns nothing, so callers
        /// read the new state through X, Y or Length.
        /// </summary>
        public void Normalize()
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                Module1.cci(pVect);
            }
        }

        /// <summary>
        /// Passes dLength to Module1.cce on the stored vector in place; the wrapper returns void.
        /// </summary>
        public void MultiplicationAssignment(double dLength)
        {
            unsafe
            {
                Vector2D* pVect = *(Vector2D**)m_ppVect;
                Module1.cce(pVect, dLength);
            }
        }
    }

    /// <summary>
    /// Same holder and dispose scheme as Vector2DEx, with a boost.bh holder, Module1.bxd to
    /// initialize the 16-byte Point2D and Module1.bmk to store it; exposes only X and Y.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Point2DEx : IDisposable
    {
        public Point2DEx(double dPtX, double dPtY)
        {
            unsafe 
            {
                m_ppPt = NewHolder();
                Point2D* point2D = (Point2D*)Module1.@new(16u);
                Point2D* pNew = null;
                try
                {
                    if (point2D != null)
                    {
                        pNew = Module1.bxd(point2D, dPtX, dPtY);
                    }
                }
                catch
                {
                    Module1.delete((void*)point2D, 16u);
                    throw;
                }
                Module1.bmk(m_ppPt, pNew);
            }
        }

        public Point2DEx()
        {
            unsafe 
            {
                // The holder must exist before bmk runs at the end, as in Vector2DEx.
                m_ppPt = NewHolder();
                Point2D* point2D = (Point2D*)Module1.@new(16u);
                Point2D* pNew = null;
                try
                {
                    if (point2D != null)
                    {
                        pNew = Module1.bxd(point2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)point2D, 16u);
                    throw;
                }
                Module1.bmk(m_ppPt, pNew);
            }
        }

        private unsafe boost.bh* m_ppPt;

        private static unsafe boost.bh* NewHolder()
        {
            boost.bh* pHolder = (boost.bh*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.Destroy();
            }
            else
            {
                this.ReleaseHolder();
            }
        }

        private void Destroy()
        {
            this.ReleaseHolder();
        }
        private void ReleaseHolder()
        {
            unsafe
            {
                boost.bh* ppPt = m_ppPt;
                if (ppPt != null)
                {
                    uint countPtr = (uint)*((int*)ppPt + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    Module1.delete((void*)ppPt, 8u);
                    m_ppPt = null;
                }
            }
        }

        /// <summary>
        /// Reuses bwy and bwz from Vector2DEx through the same DoublePair cast, so both classes go
        /// through the same Module1 routines for X and Y.
        /// </summary>
        public void X(double dX)
        {
            unsafe
            {
                Point2D* pPt = *(Point2D**)m_ppPt;
                Module1.bwy((DoublePair*)pPt, dX);
            }
        }

        public  double X()
        {
            unsafe 
            {
                Point2D* pt = *(Point2D**)m_ppPt;
                return Module1.bwy((DoublePair*)pt);
            }
        }

        public void Y(double dY)
        {
            unsafe
            {
                Point2D* pPt = *(Point2D**)m_ppPt;
                Module1.bwz((DoublePair*)pPt, dY);
            }
        }

        public double Y()
        {
            unsafe
            {
                Point2D* pt = *(Point2D**)m_ppPt;
                return Module1.bwz((DoublePair*)pt);
            }
        }
    }

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Matrix2DEx : IDisposable
    {
        public Matrix2DEx()
        {
            unsafe
            {
                m_ppMat = NewHolder();
                Matrix2D* matrix2D = (Matrix2D*)Module1.@new(72u);
                Matrix2D* pNew = null;
                try
                {
                    if (matrix2D != null)
                    {
                        // Module1.cas initializes the block; bgp then stores it in the boost.bi
                        // holder.
                        pNew = Module1.cas(matrix2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)matrix2D, 72u);
                    throw;
                }
                Module1.bgp(m_ppMat, pNew);
            }
        }

        private static unsafe boost.bi* NewHolder()
        {
            boost.bi* pHolder = (boost.bi*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.Destroy();
            }
            else
            {
                this.ReleaseHolder();
            }
        }

        private void Destroy()
        {
            this.ReleaseHolder();
        }

        private void ReleaseHolder()
        {
            unsafe
            {
                boost.bi* ppMat = m_ppMat;
                if (ppMat != null)
                {
                    uint countPtr = (uint)*((int*)ppMat + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    Module1.delete((void*)ppMat, 8u);
                    m_ppMat = null;
                }
            }
        }

        /// <summary>
        /// Holder pointer, read as Matrix2D** by Rotate and SetScale.
        /// </summary>
        private unsafe boost.bi* m_ppMat;

        /// <summary>
        /// Passes dRotangle unchanged to Module1.bxs; the wrapper does no unit conversion.
        /// </summary>
        public void Rotate(double dRotangle)
        {
            unsafe
            {
                Matrix2D* pMat = *(Matrix2D**)m_ppMat;
                Module1.bxs(pMat, dRotangle);
            }
        }

        /// <summary>
        /// Passes dFactor to Module1.cav on the stored matrix.
        /// </summary>
        public void SetScale(double dFactor)
        {
            unsafe
            {
                Matrix2D* pMat = *(Matrix2D**)m_ppMat;
                Module1.cav(pMat, dFactor);
            }
        }
    }

    /// <summary>
    /// Rectangle wrapper with four constructors: from a raw Rect2D, from an existing boost.bj
    /// holder, from bounds, or default; the native block is 32 bytes.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Rect2DEx : IDisposable
    {
        /// <summary>
        /// Allocates a fresh 32-byte Rect2D and initializes it from rect2D through the pointer
        /// overload of Module1.bxz; the holder stores the new block, not rect2D itself.
        /// </summary>
        public unsafe Rect2DEx(Rect2D* rect2D)
        {
            unsafe 
            {
                m_ppRect2D = NewHolder();
                Rect2D* newRect2D = (Rect2D*)Module1.@new(32u);
                Rect2D* pNew = null;
                try
                {
                    if (newRect2D != null)
                    {
                        pNew = Module1.bxz(newRect2D, rect2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)newRect2D, 32u);
                    throw;
                }
                Module1.bob(m_ppRect2D, pNew);
            }
        }
        /// <summary>
        /// Allocates no Rect2D: the new holder and ppRect2D both go to Module1.bnz, so the stored
        /// rectangle comes from the caller's holder.
        /// </summary>
        public unsafe Rect2DEx(boost.bj* ppRect2D) 
        {
            unsafe 
            {
                m_ppRect2D = NewHolder();
                Module1.bnz(m_ppRect2D, ppRect2D);
            }
        }
        /// <summary>
        /// Arguments are per-axis bounds in the order XMin, XMax, YMin, YMax, not corner points or
        /// width and height.
        /// </summary>
        public Rect2DEx(double dXMin, double dXMax, double dYMin, double dYMax)
        {
            unsafe
            {
                m_ppRect2D = NewHolder();
                Rect2D* newRect2D = (Rect2D*)Module1.@new(32u);
                Rect2D* pNew = null;
                try
                {
                    if (newRect2D != null)
                    {
                        pNew = Module1.bxz(newRect2D, dXMin, dXMax, dYMin, dYMax);
                    }
                }
                catch
                {
                    Module1.delete((void*)newRect2D, 32u);
                    throw;
                }
                Module1.bob(m_ppRect2D, pNew);
            }
        }

        public Rect2DEx()
        {
            unsafe
            {
                m_ppRect2D = NewHolder();
                Rect2D* newRect2D = (Rect2D*)Module1.@new(32u);
                Rect2D* pNew = null;
                try
                {
                    if (newRect2D != null)
                    {
                        pNew = Module1.bxz(newRect2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)newRect2D, 32u);
                    throw;
                }
                Module1.bob(m_ppRect2D, pNew);
            }
        }

        private unsafe boost.bj* m_ppRect2D;

        private static unsafe boost.bj* NewHolder()
        {
            boost.bj* pHolder = (boost.bj*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.Destroy();
            }
            else
            {
                this.ReleaseHolder();
            }
        }

        private void Destroy()
        {
            this.ReleaseHolder();
        }

        private void ReleaseHolder()
        {
            unsafe
            {
                boost.bj* ppRect2D = m_ppRect2D;
                if (ppRect2D != null)
                {
                    uint countPtr = (uint)*((int*)ppRect2D + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    Module1.delete((void*)ppRect2D, 8u);
                    m_ppRect2D = null;
                }
            }
        }

        /// <summary>
        /// Each bound has its own setter and getter routine: bxf/bxg for XMin, bxh/bxi for XMax,
        /// bxj/bxk for YMin and bxl/bxm for YMax.
        /// </summary>
        public void SetXMin(double dXMin)
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                Module1.bxf(pRect2D, dXMin);
            }
        }
        public double GetXMin()
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                return Module1.bxg(pRect2D);
            }
        }

        public void SetXMax(double dXMax)
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                Module1.bxh(pRect2D, dXMax);
            }
        }

        public double GetXMax()
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                return Module1.bxi(pRect2D);
            }
        }

        public void SetYMin(double dYMin)
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                Module1.bxj(pRect2D, dYMin);
            }
        }

        public double GetYMin()
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                return Module1.bxk(pRect2D);
            }
        }

        public void SetYMax(double dYMax)
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                Module1.bxl(pRect2D, dYMax);
            }
        }

        public double GetYMax()
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                return Module1.bxm(pRect2D);
            }
        }

        public double GetWidth()
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                // XMax minus XMin, using the same bxi and bxg as GetXMax and GetXMin; XMin 2 and
                // XMax 7 give 5, and if XMin exceeds XMax the result is negative, since nothing
                // reorders them.
                return Module1.bxi(pRect2D) - Module1.bxg(pRect2D);
            }
        }

        public double GetHeight()
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                // Same for the Y bounds: YMin 1 and YMax 4 give 3.
                return Module1.bxm(pRect2D) - Module1.bxk(pRect2D);
            }
        }

        /// <summary>
        /// Hands dX and dY to Module1.cbz on the stored rectangle, changing it in place.
        /// </summary>
        public void Transform(double dX, double dY)
        {
            unsafe
            {
                Rect2D* pRect2D = *(Rect2D**)m_ppRect2D;
                Module1.cbz(pRect2D, dX, dY);
            }
        }
    }

    /// <summary>
    /// Arc wrapper derived from GeomItemEx, holding a 104-byte Arc2D behind a boost.bk holder.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ArcItemEx : GeomItemEx, IDisposable
    {
        /// <summary>
        /// Adopts the caller's holder through Module1.atg instead of allocating an Arc2D.
        /// </summary>
        public unsafe ArcItemEx(boost.bk* ppArcItem)
        {
            unsafe
            {
                m_ppArcItem = NewHolder();
                Module1.atg(m_ppArcItem, ppArcItem);
            }
        }

        public ArcItemEx()
        {
            unsafe
            {
                m_ppArcItem = NewHolder();
                Arc2D* arc2D = (Arc2D*)Module1.@new(104u);
                Arc2D* pNew = null;
                try
                {
                    if (arc2D != null)
                    {
                        // Module1.bxt initializes the block; ava then stores it in the holder.
                        pNew = Module1.bxt(arc2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)arc2D, 104u);
                    throw;
                }
                Module1.ava(m_ppArcItem, pNew);
            }
        }

        private unsafe boost.bk* m_ppArcItem;

        private static unsafe boost.bk* NewHolder()
        {
            boost.bk* pHolder = (boost.bk*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both branches call ReleaseHolder directly; this class has no Destroy step.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.ReleaseHolder();
            }
            else
            {
                this.ReleaseHolder();
            }
        }
        private void ReleaseHolder()
        {
            unsafe
            {
                boost.bk* ppArcItem = m_ppArcItem;
                if (ppArcItem != null)
                {
                    uint countPtr = (uint)*((int*)ppArcItem + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    Module1.delete((void*)ppArcItem, 8u);
                    m_ppArcItem = null;
                }
            }
        }

        /// <summary>
        /// 取Geom类型
        /// </summary>
        public new virtual GEOMITEM_TYPE_EX GetType()
        {
            // Declared with new, so a call through an object-typed reference still reaches
            // System.Object.GetType and not this tag.
            return GEOMITEM_TYPE_EX.GEOMITEM_EX_ARC;
        }


        /// <summary>
        /// 取圆心坐标
        /// </summary>
        public Point2DEx GetCenterPt()
        {
            unsafe
            {
                // The center pointer from Module1.bxn is not kept: X and Y are read from it at
                // once with bwy and bwz.
                Point2D* pointArcCenter = Module1.bxn(*(Arc2D**)m_ppArcItem);
                // The returned Point2DEx has its own holder and native point built from the copied
                // values, so later edits to the arc do not change it; the caller disposes it
                // separately.
                return new Point2DEx(Module1.bwy((DoublePair*)pointArcCenter), Module1.bwz((DoublePair*)pointArcCenter));
            }
        }

        /// <summary>
        /// 取半径
        /// </summary>
        public double GetRadius()
        {
            unsafe
            {
                Arc2D* pArc = *(Arc2D**)m_ppArcItem;
                return Module1.bxq(pArc);
            }
        }

        /// <summary>
        /// 给圆弧添加半径
        /// </summary>
        public void SetRadius(double dRadius)
        {
            unsafe
            {
                Arc2D* pArc = *(Arc2D**)m_ppArcItem;
                // Passes dRadius unchanged to bxw; zero or negative radii are not checked here.
                Module1.bxw(pArc, dRadius);
            }
        }

        /// <summary>
        /// 给圆弧添加基准角
        /// </summary>
        public void SetBaseAngle(double dAngle)
        {
            unsafe
            {
                Arc2D* pArc = *(Arc2D**)m_ppArcItem;
                // Base angle pairs setter bxv with getter bxp; sweep angle pairs setter bxy with
                // getter bxx.
                Module1.bxv(pArc,dAngle);
            }
        }

        /// <summary>
        /// 取基准角
        /// </summary>
        public double GetBaseAngle()
        {
            unsafe
            {
                Arc2D* pArc = *(Arc2D**)m_ppArcItem;
                return Module1.bxp(pArc);
            }
        }

        /// <summary>
        /// 取圆心角
        /// </summary>
        public double GetSweepAngle()
        {
            unsafe
            {
                Arc2D* pArc = *(Arc2D**)m_ppArcItem;
                return Module1.bxx(pArc);
            }
        }

        /// <summary>
        /// 给圆弧添加圆心角
        /// </summary>
        public void SetSweepAngle(double dAngle)
        {
            unsafe
            {
                Arc2D* pArc = *(Arc2D**)m_ppArcItem;
                Module1.bxy(pArc, dAngle);
            }
        }
    }

    /// <summary>
    /// Wraps a 12-byte native LineArc2DList behind a boost.ka holder; it can adopt a holder through
    /// axs or build a list with byy and axy, and exposes only Count and Clear.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class GeomItemListEx : IDisposable
    {
        public unsafe GeomItemListEx(boost.ka* ppGeomItemList)
        {
            unsafe
            {
                m_ppGeomItemList = NewHolder();
                Module1.axs(m_ppGeomItemList, ppGeomItemList);
            }
        }

        public GeomItemListEx()
        {
            unsafe
            {
                m_ppGeomItemList = NewHolder();
                LineArc2DList* lineArc2DList = (LineArc2DList*)Module1.@new(12u);
                LineArc2DList* pNew = null;
                try
                {
                    if (lineArc2DList != null)
                    {
                        pNew = Module1.byy(lineArc2DList);
                    }
                }
                catch
                {
                    Module1.delete((void*)lineArc2DList, 12u);
                    throw;
                }
                Module1.axy(m_ppGeomItemList, pNew);
            }
        }

        private unsafe boost.ka* m_ppGeomItemList;

        private static unsafe boost.ka* NewHolder()
        {
            boost.ka* pHolder = (boost.ka*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both branches call ReleaseHolder directly, as in ArcItemEx.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.ReleaseHolder();
            }
            else
            {
                this.ReleaseHolder();
            }
        }

        private void ReleaseHolder()
        {
            unsafe
            {
                boost.ka* ppGeomItemList = m_ppGeomItemList;
                if (ppGeomItemList != null)
                {
                    uint countPtr = (uint)*((int*)ppGeomItemList + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    Module1.delete((void*)ppGeomItemList, 8u);
                    m_ppGeomItemList = null;
                }
            }
        }

        /// <summary>
        /// 取Geom个数
        /// </summary>
        public int Count()
        {
            unsafe
            {
                LineArc2DList* geomItemList = *(LineArc2DList**)m_ppGeomItemList;
                // The count is re-read from the native list through byf on each call and
                // explicitly cast to int.
                return (int)Module1.byf(geomItemList);
            }
        }

        /// <summary>
        /// 清空Geom
        /// </summary>
        public void Clear()
        {
            unsafe
            {
                LineArc2DList* geomItemList = *(LineArc2DList**)m_ppGeomItemList;
                // Empties the native list in place through byi; the holder and the field are
                // untouched, unlike Dispose.
                Module1.byi(geomItemList);
            }
        }
    }

    /// <summary>
    /// Line wrapper derived from GeomItemEx, holding a 64-byte Line2D behind a boost.kb holder;
    /// adopts a holder through bfs, or builds a line with cap and bfu.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class LineItemEx : GeomItemEx, IDisposable
    {
        public unsafe LineItemEx(boost.kb* ppLineItem)
        {
            unsafe
            {
                m_ppLineItem = NewHolder();
                Module1.bfs(m_ppLineItem, ppLineItem);
            }
        }

        public LineItemEx()
        {
            unsafe
            {
                m_ppLineItem = NewHolder();
                Line2D* line2D = (Line2D*)Module1.@new(64u);
                Line2D* pNew = null;
                try
                {
                    if (line2D != null)
                    {
                        pNew = Module1.cap(line2D);
                    }
                }
                catch
                {
                    Module1.delete((void*)line2D, 64u);
                    throw;
                }
                Module1.bfu(m_ppLineItem, pNew);
            }
        }

        private unsafe boost.kb* m_ppLineItem;

        private static unsafe boost.kb* NewHolder()
        {
            boost.kb* pHolder = (boost.kb*)Module1.@new(8u);
            if (pHolder != null)
            {
                *(int*)pHolder = 0;
                *((int*)pHolder + 1) = 0;
            }
            return pHolder;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing branch goes through Destroy, unlike ArcItemEx and GeomItemListEx, which
        /// call ReleaseHolder in both branches.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                this.Destroy();
            }
            else
            {
                this.ReleaseHolder();
            }
        }

        private void Destroy()
        {
            this.ReleaseHolder();
        }

        private void ReleaseHolder()
        {
            unsafe
            {
                boost.kb* ppLineItem = m_ppLineItem;
                if (ppLineItem != null)
                {
                    uint countPtr = (uint)*((int*)ppLineItem + 1);
                    if (countPtr != 0u)
                    {
                        Module1.ash(countPtr);
                    }
                    Module1.delete((void*)ppLineItem, 8u);
                    m_ppLineItem = null;
                }
            }
        }

        /// <summary>
        /// 取Geom类型
        /// </summary>
        public new virtual GEOMITEM_TYPE_EX GetType()
        {
            // Returns the line tag; like ArcItemEx, it is declared with new, so an object-typed
            // call does not see it.
            return GEOMITEM_TYPE_EX.GEOMITEM_EX_LINE;
        }

        /// <summary>
        /// 取长度
        /// </summary>
        public double GetLength()
        {
            unsafe
            {
                // Length reading pairs getter byc with setter bzd, and base angle pairs byd with
                // bze; each call goes straight to the native line.
                Line2D* pLine = *(Line2D**)m_ppLineItem;
                return Module1.byc(pLine);
            }
        }

        /// <summary>
        /// 给线添加长度
        /// </summary>
        public void SetLength(double dLength)
        {

            unsafe
            {
                Line2D* pLine = *(Line2D**)m_ppLineItem;
                // Passes dLength unchanged to bzd; zero or negative lengths are not filtered here.
                Module1.bzd(pLine, dLength);
            }
        }

        /// <summary>
        /// 取基准角
        /// </summary>
        public double GetBaseAngle()
        {
            unsafe
            {
                Line2D* pLine = *(Line2D**)m_ppLineItem;
                return Module1.byd(pLine);
            }
        }
        /// <summary>
        /// 给线添加基准角
        /// </summary>
        public void SetBaseAngle(double dAngle)
        {
            unsafe
            {
                Line2D* pLine = *(Line2D**)m_ppLineItem;
                Module1.bze(pLine, dAngle);
            }
        }
    }
}

using System.Runtime.InteropServices;

// The kernel's value types, laid out as the wrappers read them in a 32-bit process: addresses are
// 32-bit words, and a vector is three of them (first, last, end).

/// <summary>
/// Two doubles, x then y. Vector2D and Point2D start the same way, so both are read through it.
/// </summary>
public struct DoublePair
{
    public double m_dX;
    public double m_dY;
}

public struct Vector2D
{
    public double m_dX;
    public double m_dY;
}

public struct Point2D
{
    public double m_dX;
    public double m_dY;
}

/// <summary>
/// 3×3, row-major; points are columns, so the last column holds the translation.
/// </summary>
public unsafe struct Matrix2D
{
    public fixed double m_dVal[9];
}

public struct Rect2D
{
    public double m_dXMin;
    public double m_dXMax;
    public double m_dYMin;
    public double m_dYMax;
}

/// <summary>
/// Angles are radians, counter-clockwise from +X.
/// </summary>
public struct Arc2D
{
    public Point2D m_ptCenter;
    public double m_dRadius;
    public double m_dBaseAngle;
    public double m_dSweepAngle;
}

public struct Line2D
{
    public Point2D m_ptStart;
    public Point2D m_ptEnd;
}

/// <summary>
/// Vector of 8-byte item holders.
/// </summary>
public struct LineArc2DList
{
    public int m_iFirst;
    public int m_iLast;
    public int m_iEnd;
}

[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct NcItem
{
    [FieldOffset(16)]
    public Point2D m_ptCurrentCut;
}

/// <summary>
/// Vector of 8-byte NcItem holders.
/// </summary>
public struct NcItemList
{
    public int m_iFirst;
    public int m_iLast;
    public int m_iEnd;
}

/// <summary>
/// Its points are a vector of Point2D at offset 4.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct Polygon2D
{
    [FieldOffset(4)]
    public int m_iFirst;
    [FieldOffset(8)]
    public int m_iLast;
    [FieldOffset(12)]
    public int m_iEnd;
}

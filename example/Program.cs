/*
 * Builds a vector, a rectangle, a line item and an arc item in turn and prints what each reads
 * back. Each sits in its own using block, so it is disposed before the next is made.
 */
using System;
using ElreLia;

using (var vect = new Vector2DEx(3, 4))
{
    // With (3, 4) the length is 5 and the angle is about 0.9273 rad. Normalising then gives (0.60,
    // 0.80).
    Console.WriteLine($"vector (3, 4): length {vect.Length()}, angle {vect.Angle():F4}");
    vect.Normalize();
    Console.WriteLine($"normalised: ({vect.X():F2}, {vect.Y():F2})");
}

using (var rect = new Rect2DEx(2, 10, -3, 7))
{
    // The bounds go from x 2..10, y -3..7 to x 3..11, y -4..6. The size stays 8 x 10.
    rect.Transform(1, -1);
    Console.WriteLine($"rect moved by (1, -1): x {rect.GetXMin()}..{rect.GetXMax()}, y {rect.GetYMin()}..{rect.GetYMax()}, {rect.GetWidth()} x {rect.GetHeight()}");
}

using (var line = new LineItemEx())
{
    line.SetLength(10);
    line.SetBaseAngle(Math.PI / 4);
    Console.WriteLine($"{line.GetType()}: length {line.GetLength()}, base angle {line.GetBaseAngle():F4}");
}

using (var arc = new ArcItemEx())
{
    arc.SetRadius(2.5);
    arc.SetBaseAngle(Math.PI / 2);
    arc.SetSweepAngle(Math.PI);
    Console.WriteLine($"{arc.GetType()}: radius {arc.GetRadius()}, base angle {arc.GetBaseAngle():F4}, sweep {arc.GetSweepAngle():F4}");
}

/*
 * Holds an integer column and row pair with value equality through == and !=. The + operator adds
 * coordinates pairwise, so (1,2) + (3,4) gives (4,6), which is how PokemonBlockController.Move
 * shifts a block's Position. IsZeroPoint is true only for (0,0).
 */
using System;

/// <summary>
/// Struct represent for a point (x,y)
/// </summary>
public struct Point
{
    public Point(int px, int py)
    {
        X = px;
        Y = py;
    }

    /// <summary>
    /// Column
    /// </summary>
    public int X { get; set; }

    /// <summary>
    /// Row
    /// </summary>
    public int Y { get; set; }

    public bool IsZeroPoint()
    {
        return X == 0 && Y == 0;
    }

    public override string ToString()
    {
        return String.Format("Point ({0} , {1})", X, Y);
    }

    public static bool operator ==(Point p1, Point p2)
    {
        return p1.X == p2.X && p1.Y == p2.Y;
    }

    public static bool operator !=(Point p1, Point p2)
    {
        return !(p1 == p2);
    }

    public static Point operator +(Point p1, Point p2)
    {
        return new Point(p1.X + p2.X, p1.Y + p2.Y);
    }
}

/*
 * Checks that PathFinding.Find returns the two ends plus each corner of a link, and an empty list
 * when the tiles differ or are walled in.
 */
using System.Collections.Generic;
using Xunit;

public class PathFindingTests
{
    private static List<Point> Find(int[,] map, Point a, Point b)
    {
        return PathFinding.Find(map, map.GetLength(0), map.GetLength(1), a, b);
    }

    [Fact]
    public void A_straight_link_gives_its_two_ends()
    {
        // Per the expected points, Session.Board adds an empty ring, makes the last string row 1
        // and makes its first value column 1.
        var map = Session.Board("0 0 0 0", "0 0 0 0", "1 0 0 1");
        Assert.Equal(new List<Point> { new Point(1, 1), new Point(1, 4) }, Find(map, new Point(1, 1), new Point(1, 4)));
    }

    [Fact]
    public void One_bend_goes_through_an_empty_corner()
    {
        var map = Session.Board("0 0 1 0", "0 0 0 0", "1 0 0 0");
        Assert.Equal(new List<Point> { new Point(1, 1), new Point(1, 3), new Point(3, 3) }, Find(map, new Point(1, 1), new Point(3, 3)));
        // With no empty ring, the corner is the last cell of both lines, at the edge.
        Assert.Equal(new List<Point> { new Point(0, 0), new Point(0, 1), new Point(1, 1) }, Find(new[,] { { 1, 0 }, { 2, 1 } }, new Point(0, 0), new Point(1, 1)));
    }

    [Fact]
    public void Two_bends_go_around_through_the_empty_border_ring()
    {
        // The 2 blocks the straight line and the 3 and 4 block row 2, so the path goes through row
        // 0.
        var map = Session.Board("0 0 0 0", "3 0 0 4", "1 2 0 1");
        Assert.Equal(new List<Point> { new Point(1, 1), new Point(0, 1), new Point(0, 4), new Point(1, 4) },
            Find(map, new Point(1, 1), new Point(1, 4)));
    }

    [Fact]
    public void A_blocked_pair_and_two_different_tiles_do_not_link()
    {
        var map = Session.Board("0 3 0 0", "4 1 5 0", "0 2 0 1");
        // The 1 at (2,2) is enclosed by 3, 4, 5 and 2.
        Assert.Empty(Find(map, new Point(2, 2), new Point(1, 4)));
        Assert.Empty(Find(map, new Point(1, 2), new Point(2, 2)));
    }
}

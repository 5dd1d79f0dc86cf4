/*
 * Finds a route between two cells of equal value on a grid with at most two turns, returning only
 * the endpoints and turn points. Find builds straight rays from each end with GetLines, then tries
 * a direct ray, one turn where a start ray meets a target ray, and finally two turns joined by a
 * clear segment checked with IsPossibleLine. Map indices are [X, Y], with X bounded by mapHeight
 * and Y by mapWidth, and 0 marks an empty cell.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathFinding
{
    /// <summary>
    /// Returns an empty list when no route exists; otherwise the list starts with startPosition,
    /// ends with targetPosition, and holds each turn point in between.
    /// </summary>
    public static List<Point> Find(int[,] map, int mapHeight, int mapWidth, Point startPosition, Point targetPosition)
    {
		// Only cells holding the same value can connect; both positions must lie inside the map or
		// these lookups throw.
		if (map[startPosition.X, startPosition.Y] != map[targetPosition.X, targetPosition.Y])
		{
            return new List<Point>();
		}

        var lines = GetLines(map, startPosition, mapHeight, mapWidth);
        // Each ray stops on the first occupied cell it meets, so this matches only when nothing
        // lies between the two cells on one row or column.
        if (lines.Any(line => line.Contains(targetPosition)))
        {
            return new List<Point> { startPosition, targetPosition};
        }

        var targetLines = GetLines(map, targetPosition, mapHeight, mapWidth);
        // Every one-turn pair is tried before any two-turn pair, so a route with fewer turns is
        // preferred.
        foreach (var line in lines)
        {
            foreach (var targetLine in targetLines)
            {
                var line1ChangeDirectionLines = Get1ChangeDirectionLine(map, line, targetLine);
                if (line1ChangeDirectionLines.Any())
                {
                    return line1ChangeDirectionLines;
                }
            }
        }

        foreach (var line in lines)
        {
            foreach (var targetLine in targetLines)
            {
                var lines2ChangeDirectionLines = Get2ChangeDirectionLine(map, line, targetLine);
                if (lines2ChangeDirectionLines.Any())
                {
                    return lines2ChangeDirectionLines;
                }
            }
        }
		
        return new List<Point>();
    }

	private static List<List<Point>> GetLines(int[,] map, Point rootPoint, int mapHeight, int mapWidth)
	{
		List<List<Point>> lines = new List<List<Point>>();
        // Each ray keeps the root as its first point, which the corner builders read back as
        // line[0].
        Point[] directions = {new Point(-1, 0), new Point(0, 1), new Point(1, 0), new Point(0, -1)};
		foreach (var direction in directions)
		{
            var currentPoint = rootPoint;
            var line = new List<Point> { rootPoint };
            while (true)
			{
                var point = new Point(currentPoint.X + direction.X, currentPoint.Y + direction.Y);
				if (point.X < 0
					|| point.X >= mapHeight
					|| point.Y < 0
					|| point.Y >= mapWidth
					)
				{
                    break;
				}

                // The blocking cell is added before stopping, so a ray can end on the target tile,
                // while cells past the map edge are never added.
                line.Add(point);
                if (map[point.X, point.Y] != 0)
				{
                    break;
				}

                currentPoint = point;
			}

            // Drops a ray that left the map on its first step, for example toward X - 1 from a
            // root with X = 0.
            if (line.Count > 1)
            {
                lines.Add(line);
            }
		}
		return lines;
	}

    private static List<Point> Get1ChangeDirectionLine(int[,] map, List<Point> line1, List<Point> line2)
    {
        var result = new List<Point>();
        // Occupied cells (each root and a blocking tile) are never a corner; an empty last point
        // at the edge is.
        for (var i = 0; i < line1.Count; i++)
        {
            Point point = line1[i];
            for (var j = 0; j < line2.Count; j++)
            {
                if (point == line2[j] && map[point.X, point.Y] == 0)
                {
                    result.Add(line1[0]);
                    result.Add(line1[i]);
                    result.Add(line2[0]);
                    return result;
                }
            }
        }

        return result;
    }

    private static List<Point> Get2ChangeDirectionLine(int[,] map, List<Point> line1, List<Point> line2)
    {
        var result = new List<Point>();
        // Index 0 is the root, so it is skipped here and in the inner loop; occupied cells are
        // skipped so both corners are empty.
        for (var i = 1; i < line1.Count; i++)
        {
            Point point = line1[i];
            if (map[point.X, point.Y] != 0)
            {
                continue;
            }
            for (var j = 1; j < line2.Count; j++)
            {
                if (map[line2[j].X, line2[j].Y] != 0)
                {
                    continue;
                }
                // For corners (2,0) and (2,2), IsPossibleLine steps to (2,1) and then (2,2), and
                // both must be empty.
                if (IsPossibleLine(map, point, line2[j]))
                {
                    result.Add(line1[0]);
                    result.Add(point);
                    result.Add(line2[j]);
                    result.Add(line2[0]);
                    return result;
                }
            }
        }

        return result;
    }
    
    private static bool IsPossibleLine(int[,] map, Point startPoint, Point targetPoint)
    {
        if (startPoint == targetPoint)
        {
            return false;
        }
        // Dividing the difference by its size, floored to 1, gives the step sign: -3 gives -3/3 =
        // -1, and 0 gives 0/1 = 0.
        int xDirection = (targetPoint.X - startPoint.X)/Mathf.Max(Mathf.Abs(targetPoint.X - startPoint.X), 1 );
        int yDirection = (targetPoint.Y - startPoint.Y)/Mathf.Max(Mathf.Abs(targetPoint.Y - startPoint.Y), 1 );
        if (xDirection != 0 && yDirection !=0)
        {
            return false;
        }
        var currentPoint = startPoint;
        while (true)
        {
            var point = new Point(currentPoint.X + xDirection, currentPoint.Y + yDirection);
            // The target cell must also be empty, which holds for the empty corners passed in by
            // Get2ChangeDirectionLine.
            if (map[point.X, point.Y] != 0)
            {
                return false;
            }
            if (point == targetPoint)
            {
                return true;
            }
            currentPoint = point;
        }
    }

    /// <summary>
    /// Collects the cells strictly between the two points, returning null for equal or diagonal
    /// points or when any cell, the target included, is occupied.
    /// </summary>
    private static List<Point> GetPossibleLine(int[,] map, Point startPoint, Point targetPoint)
    {
        if (startPoint == targetPoint)
        {
            return null;
        }

        int xDirection = (targetPoint.X - startPoint.X)/Mathf.Max(Mathf.Abs(targetPoint.X - startPoint.X), 1 );
        int yDirection = (targetPoint.Y - startPoint.Y)/Mathf.Max(Mathf.Abs(targetPoint.Y - startPoint.Y), 1 );
        if (xDirection != 0 && yDirection !=0)
        { 
            return null; 
        }
        var result = new List<Point>();
        var currentPoint = startPoint; 
        while (true)
        {
            var point = new Point(currentPoint.X + xDirection, currentPoint.Y + yDirection);
            if (map[point.X, point.Y] != 0)
            { 
                return null; 
            }
            if (point != targetPoint)
            {
                result.Add(point);
                currentPoint = point; 
            }
            else
            {
                return result; 
            }
        }
    }
}

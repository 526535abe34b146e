/*
 * Static numeric helpers: a rounded random integer, an inclusive range test, a list of indices,
 * two ways of placing points on a spacing grid inside a rectangle, and a Catmull-Rom spline point.
 * The grid picker draws its indices through BetterRandomInt; the other methods stand alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mathf2
{
    /// <summary>
    /// Scales a float from [0, 1000] to the span and rounds, so min and max can both come out; for
    /// 2 and 5, a draw of 600 gives 1.8, rounded to 2, which returns 4.
    /// </summary>
    public static int BetterRandomInt(int min, int max)
    {
        int diff = max - min;
        var rand = UnityEngine.Random.Range(0.0f, 1000.0f);

        float perc = rand * diff / 1000.0f;
        return min + Mathf.RoundToInt(perc);
    }

    /// <summary>
    /// Inclusive at both ends and assumes a &lt;= b; with a &gt; b it is false for every value.
    /// </summary>
    public static bool Between(float val, float a, float b)
    {
        return val >= a && val <= b;
    }

    private class Range
    {
        public Vector2 start;
        public Vector2 end;

        public Range(Vector2 _start, Vector2 _end)
        {
            start = _start;
            end = _end;
        }
    }

    public static List<int> createNumberList(int amount)
    {
        List<int> outlist = new List<int>();
        // Yields 0 to amount - 1; a zero or negative amount gives an empty list.
        for (int i = 0; i < amount; i++)
        {
            outlist.Add(i);
        }

        return outlist;
    }

    public static List<Vector3> RandomGridPointsInRect(int amount, float minDistance, Rect rect)
    {
        List<Vector3> points = new List<Vector3>();
        // Cells per axis are truncated: a 10 by 5 rect with spacing 2 gives 5 columns and 2 rows,
        // so 10 candidate points at z 0, anchored at the rect's min corner.
        int maxWidth = (int)(rect.width / minDistance);
        int maxHeight = (int)(rect.height / minDistance);

        List<Vector3> availablePoints = new List<Vector3>();

        for (int yy = 0; yy < maxHeight; yy++)
        {
            for (int xx = 0; xx < maxWidth; xx++)
            {
                availablePoints.Add(new Vector3(rect.xMin + xx * minDistance, rect.yMin + yy * minDistance, 0));
            }
        }

        for (int i = amount; i > 0; i--)
        {
            int index = BetterRandomInt(0, availablePoints.Count - 1);
            points.Add(availablePoints[index]);

            // Removing each pick keeps the points distinct; amount must not exceed the candidate
            // count.
            availablePoints.RemoveAt(index);
        }

        return points;
    }

    public static List<Vector3> RandomPointsInRect(int amount, float minDistance, Rect rect)
    {
        List<Vector3> points = new List<Vector3>();
        int maxWidth = (int)(rect.width / minDistance);

        int maxXIndex = 0;
        int maxYIndex = 0;

        Vector3 point = new Vector3();
        // Lays points row by row from the min corner, maxWidth per row; when the last row fills
        // exactly, maxYIndex ends one past it.
        for (int i = 0; i < amount; i++)
        {
            point = new Vector3();
            point.x = maxXIndex * minDistance + rect.xMin;
            point.y = maxYIndex * minDistance + rect.yMin;
            maxXIndex++;

            if (maxXIndex >= maxWidth)
            {
                maxXIndex = 0;
                maxYIndex++;
            }
            points.Add(point);
        }

        Debug.Log("rowCount " + maxYIndex);

        // Rows the points did not use are spread out: height 10, spacing 2 and 7 points in 3
        // columns end with maxYIndex 2, so 3 free rows give 6 units, 2 per row.
        int maxRows = (int)(rect.height / minDistance);
        //the remaning extra space when there is not a full row
        float remainingRowSpace = maxRows - maxYIndex;
        float remainingSpace = remainingRowSpace * minDistance;
        //each row gets an equal amount of this remaining space
        float spacePerRow = remainingSpace / (maxYIndex + 1);
        maxXIndex = 0;

        var modY = new List<float>();
        for (int i = 0; i < maxWidth; i++)
        {
            modY.Add(0);
        }
        float y = 0;
        float added = 0;
        // Walks the points in the same column order as above and adds a fresh random offset to a
        // running total per column, so points only shift upward and keep at least the grid spacing
        // from the one below.
        for (int i = 0; i < amount; i++)
        {
            point = points[i];
            y = modY[maxXIndex];
            //we pick an offset between 0 and spacePerRow (the max amount of remaing row space)
            added = Random.Range(0, 100 * spacePerRow) / 100;
            y += added;
            modY[maxXIndex] = y;
            point.y += y;
            points[i] = point;
            maxXIndex++;
            if (maxXIndex >= maxWidth)
            {
                maxXIndex = 0;
            }
        }
        return points;
    }

    /// <summary>
    /// Uniform Catmull-Rom: t = 0 gives p1 and t = 1 gives p2, while p0 and p3 only shape the
    /// tangents, which are (p2 - p0) / 2 at p1 and (p3 - p1) / 2 at p2.
    /// </summary>
    public static Vector2 GetSplinePoint(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
    {
        float tSqr = t * t;
        float tCube = tSqr * t;
        return new Vector2(0.5f * (2.0f * p1.x + (-p0.x + p2.x) * t + (2.0f * p0.x - 5.0f * p1.x + 4 * p2.x - p3.x) * tSqr + (-p0.x + 3.0f * p1.x - 3.0f * p2.x + p3.x) * tCube),
            0.5f * (2.0f * p1.y + (-p0.y + p2.y) * t + (2.0f * p0.y - 5.0f * p1.y + 4 * p2.y - p3.y) * tSqr + (-p0.y + 3.0f * p1.y - 3.0f * p2.y + p3.y) * tCube));
    }
}

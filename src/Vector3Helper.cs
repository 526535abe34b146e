/*
 * Helpers that return a copy of a Vector3 with some coordinates replaced, and a distance that
 * ignores z.
 */
using UnityEngine;

public class Vector3Helper
{
    /// <summary>
    /// Vector3 is a struct, so v is a copy and the caller's vector is unchanged.
    /// </summary>
    public static Vector3 ModifyX(Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 ModifyY(Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 ModifyZ(Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 ModifyXY(Vector3 v, float x, float y)
    {
        v.x = x;
        v.y = y;
        return v;
    }

    public static float DistanceInXYPlane(Vector3 a, Vector3 b)
    {
        // Dropping z gives, for (0,0,5) and (3,4,-2), a distance of 5.
        a.z = 0;
        b.z = 0;
        return Vector3.Distance(a, b);
    }
}

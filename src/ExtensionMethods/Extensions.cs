/*
 * Adds strict range tests for a float and, axis by axis, for a Vector3.
 */
using GTA.Math;
using System;

namespace ExtensionMethods
{
    public static class Extensions
    {
        public static bool Between(this float n, float p1, float p2)
        {
            // Bounds may come in either order and both ends are excluded: 5 is between 10 and 0,
            // but 0 is not between 0 and 10.
            return Math.Min(p1, p2) < n && n < Math.Max(p1, p2);
        }
        public static bool Between(this Vector3 n, Vector3 p1, Vector3 p2)
        {
            return n.X.Between(p1.X, p2.X) &&
                   n.Y.Between(p1.Y, p2.Y) &&
                   n.Z.Between(p1.Z, p2.Z);
        }
    }
}

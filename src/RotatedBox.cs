/*
 * Models a box turned about the vertical axis; the constructor and Contains rotate offsets by the
 * negated yaw, which lets the test run axis-aligned.
 */
using System;
using GTA.Math;

public class RotatedBox
{
    public Vector3 Center { get; private set; }
    public Vector3 HalfExtents { get; private set; }
    public float CosYaw { get; private set; }
    public float SinYaw { get; private set; }

    public RotatedBox(Vector3 cornerA, Vector3 cornerB, float yawRadians)
    {
        Center = (cornerA + cornerB) * 0.5f;

        CosYaw = (float)Math.Cos(-yawRadians);
        SinYaw = (float)Math.Sin(-yawRadians);

        Vector3 diff = cornerB - cornerA;

        // For the entry box, diff (1.29, 2.31, 6) at 147.1° rotates to about (-2.34, -1.24),
        // giving half-extents near (1.17, 0.62, 3).
        float localX = diff.X * CosYaw - diff.Y * SinYaw;
        float localY = diff.X * SinYaw + diff.Y * CosYaw;

        HalfExtents = new Vector3(
            Math.Abs(localX) * 0.5f,
            Math.Abs(localY) * 0.5f,
            Math.Abs(diff.Z) * 0.5f
        );
    }

    public bool Contains(Vector3 point)
    {
        float dx = point.X - Center.X;
        float dy = point.Y - Center.Y;
        float dz = point.Z - Center.Z;

        // Height is checked unrotated, since yaw leaves Z alone; points on a face count as inside.
        if (Math.Abs(dz) > HalfExtents.Z)
            return false;

        float rotDx = dx * CosYaw - dy * SinYaw;
        float rotDy = dx * SinYaw + dy * CosYaw;

        return Math.Abs(rotDx) <= HalfExtents.X &&
               Math.Abs(rotDy) <= HalfExtents.Y;
    }
}

/*
 * Checks the geometry helpers: RotatedBox.Contains on a 45-degree diamond with height 0 to 2, and
 * the strict Between for floats and vectors.
 */
using System;
using ExtensionMethods;
using GTA.Math;
using Xunit;

public class GeometryTests
{
    [Fact]
    public void RotatedBoxContainsPointsOfItsTurnedFrameWithinItsHeight()
    {
        // Opposite corners of a square turned by 45 degrees: a diamond around (1, 0).
        RotatedBox box = new RotatedBox(new Vector3(0f, 0f, 0f), new Vector3(2f, 0f, 2f), (float)Math.PI / 4);

        Assert.True(box.Contains(new Vector3(1f, 0f, 1f)));
        Assert.True(box.Contains(new Vector3(1f, 0.9f, 1.9f)));
        // (0.2, 0.9) lies outside the diamond, since 0.8 + 0.9 exceeds 1, and a height of 2.5 is
        // above the box.
        Assert.False(box.Contains(new Vector3(0.2f, 0.9f, 1f)));
        Assert.False(box.Contains(new Vector3(2.5f, 0f, 1f)));
        Assert.False(box.Contains(new Vector3(1f, 0f, 2.5f)));
    }

    [Fact]
    public void BetweenIsStrictAndTakesBoundsInEitherOrder()
    {
        Assert.True(1f.Between(0f, 2f));
        Assert.True(1f.Between(2f, 0f));
        // A value equal to a bound is excluded. In the vector case, a Z of 2 fails, because every
        // component must lie strictly between.
        Assert.False(2f.Between(0f, 2f));
        Assert.False(3f.Between(0f, 2f));

        Vector3 low = new Vector3(0f, 2f, 0f);
        Vector3 high = new Vector3(2f, 0f, 2f);
        Assert.True(new Vector3(1f, 1f, 1f).Between(low, high));
        Assert.False(new Vector3(1f, 1f, 2f).Between(low, high));
    }
}

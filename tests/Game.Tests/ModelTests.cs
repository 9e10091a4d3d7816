/*
 * Checks plain model and curve code with no scene: expiry on a timestamp that cannot be parsed,
 * and cubic Bézier points against the closed form.
 */
using System;
using UnityEngine;
using Xunit;

public class ModelTests {
    [Fact]
    public void ChallengeWithUnparseableTimeStampNeverExpires() {
        Assert.False(new ChallengeModel { timeStamp = "not a date" }.HasExpired());
    }

    [Fact]
    public void SplineRunsThroughItsEndPointsAndItsMiddlePoint() {
        var p0 = new Vector3(0f, 0f, 0f);
        var p1 = new Vector3(1f, 2f, 0f);
        var p2 = new Vector3(3f, 2f, 1f);
        var p3 = new Vector3(4f, 0f, 2f);
        var spline = new BezierSpline(new[] { p0, p1, p2, p3 });

        AssertClose(p0, spline.GetPoint(0f));
        // At t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8, so the expected point is (16, 12, 5) /
        // 8 = (2, 1.5, 0.625).
        AssertClose((p0 + 3f * p1 + 3f * p2 + p3) / 8f, spline.GetPoint(0.5f));
        AssertClose(p3, spline.GetPoint(1f));
        // The derivative at t = 0 is 3(p1 - p0) = (3, 6, 0).
        AssertClose(3f * (p1 - p0), spline.GetVelocity(0f));
    }

    [Fact]
    public void FloatCubicCurveRunsFromItsStartToItsEndThroughItsControlPoints() {
        // from 0 to 4 with control points 1 and 3
        Assert.Equal(0f, Utils.CubicBezierCurve(0f, 4f, 1f, 3f, 0f), 4);
        // The same weights give (0 + 3 + 9 + 4) / 8 = 2.
        Assert.Equal((0f + 3f * 1f + 3f * 3f + 4f) / 8f, Utils.CubicBezierCurve(0f, 4f, 1f, 3f, 0.5f), 4);
        Assert.Equal(4f, Utils.CubicBezierCurve(0f, 4f, 1f, 3f, 1f), 4);
    }

    private static void AssertClose(Vector3 expected, Vector3 actual) {
        Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
    }
}

/*
 * Evaluates a chain of cubic Bezier curves kept in one point array, where neighbouring curves
 * share an end point, so n curves take 3n+1 points. GetPoint and GetVelocity turn a global t in
 * 0..1 into a curve and a local t, then hand that curve's four points to Bezier's point or
 * first-derivative formula.
 */
using UnityEngine;

public class BezierSpline
{
    private Vector3[] _points;

    public BezierSpline(int size)
    {
        _points = new Vector3[size];
    }

    public BezierSpline(Vector3[] points)
    {
        _points = points;
    }

    public float CurvesCount
    {
        get
        {
            // Integer division before the conversion to float: 7 points give 2 curves, and 8
            // points also give 2.
            return (_points.Length - 1)/3;
        }
    }

    /// <summary>
    /// Indices at or past the array length are ignored.
    /// </summary>
    public void SetPoint(Vector3 point,int index)
    {
        if (index < _points.Length)
        {
            _points[index] = point;
        }
    }

    public Vector3 GetPoint(float t)
    {
        int index;
        // t of 1 or more takes the last four points at local t 1, since scaling would otherwise
        // point one curve past the end.
        if (t >= 1f)
        {
            t = 1f;
            index = _points.Length - 4;
        }
        else
        {
            // Example with 2 curves and t 0.6: scaled to 1.2, curve 1, local t 0.2, start index 3.
            t = Mathf.Clamp01(t)*CurvesCount;
            index = (int) t;
            t -= index;
            index *= 3;
        }
        return Bezier.GetPoint(_points[index], _points[index + 1], _points[index + 2], _points[index + 3], t);
    }

    public Vector3 GetVelocity(float t)
    {
        int index;
        if (t >= 1f)
        {
            t = 1f;
            index = _points.Length - 4;
        }
        else
        {
            t = Mathf.Clamp01(t)*CurvesCount;
            index = (int) t;
            t -= index;
            index *= 3;
        }
        return Bezier.GetFirstDerivative(_points[index], _points[index + 1], _points[index + 2], _points[index + 3], t);
    }
}

/*
 * A spline component edited as control points: each curve has a joint, two handles and a joint,
 * neighbours share joints, and each joint has a mode that ties its two handles together. A point
 * at index i belongs to joint (i+1)/3, so points 0 and 1 map to joint 0, and points 2, 3 and 4 map
 * to joint 1. With loop on, the last point and mode mirror the first. Point edits move the handles
 * beside a joint and then re-apply its mode; evaluation returns world-space results through the
 * transform.
 */
using System;
using UnityEngine;

public class BezierSpline2 : MonoBehaviour
{
    public enum BezierControlPointMode
    {
        Free,
        Aligned,
        Mirrored
    }

    [SerializeField]
    private Vector3[] points;
    [SerializeField]
    private BezierControlPointMode[] modes;
    [SerializeField]
    private bool loop;

    public bool Loop
    {
        get
        {
            return loop;
        }
        // Turning loop on copies the first mode to the last and re-sets point 0, which snaps the
        // last point onto it and aligns the handles on both sides; turning it off moves nothing.
        set
        {
            loop = value;
            if (value)
            {
                modes[modes.Length - 1] = modes[0];
                SetControlPoint(0, points[0]);
            }
        }
    }

    public int ControlPointCount
    {
        get
        {
            return points.Length;
        }
    }

    public Vector3 GetControlPoint(int index)
    {
        return points[index];
    }

    /// <summary>
    /// Moving a joint (an index that is a multiple of 3) drags its handles by the same delta, so
    /// the local shape is kept: moving point 3 from (3,0,0) to (3,1,0) adds (0,1,0) to points 2 and
    /// 4. With loop on, the first and last joints are one point, so both move along with their
    /// handles. EnforceMode then corrects the opposite handle.
    /// </summary>
    public void SetControlPoint(int index, Vector3 point)
    {
        if (index%3 == 0)
        {
            Vector3 delta = point - points[index];
            if (loop)
            {
                if (index == 0)
                {
                    points[1] += delta;
                    points[points.Length - 2] += delta;
                    points[points.Length - 1] = point;
                }
                else if (index == points.Length - 1)
                {
                    points[0] = point;
                    points[1] += delta;
                    points[index - 1] += delta;
                }
                else
                {
                    points[index - 1] += delta;
                    points[index + 1] += delta;
                }
            }
            else
            {
                // On an open spline the end joints have only one handle, hence the bounds checks.
                if (index > 0)
                {
                    points[index - 1] += delta;
                }

                if (index + 1 < points.Length)
                {
                    points[index + 1] += delta;
                }
            }
        }
        points[index] = point;
        EnforceMode(index);
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    /// <summary>
    /// Restores one straight curve of four points along x with two joints, both in the default mode
    /// Free.
    /// </summary>
    public void Reset()
    {
        points = new[]
        {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
        modes = new BezierControlPointMode[2];
    }

    /// <summary>
    /// Appends three points one unit apart along x after the last point, copies the last mode to
    /// the new joint, and enforces the mode at the former end joint (points.Length-4) so the new
    /// handle follows it: 4 points become 7 and index 3 is enforced.
    /// </summary>
    public void AddCurve()
    {
        Vector3 point = points[points.Length - 1];
        Array.Resize(ref points, points.Length + 3);
        point.x += 1f;
        points[points.Length - 3] = point;
        point.x += 1f;
        points[points.Length - 2] = point;
        point.x += 1f;
        points[points.Length - 1] = point;

        Array.Resize(ref modes, modes.Length + 1);
        modes[modes.Length - 1] = modes[modes.Length - 2];
        EnforceMode(points.Length - 4);

        // With loop on, the new end is pulled back onto point 0 and its mode follows joint 0.
        if (loop)
        {
            points[points.Length - 1] = points[0];
            modes[modes.Length - 1] = modes[0];
            EnforceMode(0);
        }
    }

    public int CurveCount
    {
        get
        {
            return (points.Length - 1)/3;
        }
    }

    public Vector3 GetPoint(float t)
    {
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = points.Length - 4;
        }
        else
        {
            t = Mathf.Clamp01(t)*CurveCount;
            i = (int) t;
            t -= i;
            i *= 3;
        }
        // Same t-to-curve mapping as GetVelocity, with the result moved from local to world space.
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = points.Length - 4;
        }
        else
        {
            t = Mathf.Clamp01(t)*CurveCount;
            i = (int) t;
            t -= i;
            i *= 3;
        }
        // Transforming and then subtracting the world position turns the derivative into a
        // direction: rotation and scale apply, translation does not.
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
    }

    public BezierControlPointMode GetControlPointMode(int index)
    {
        // Example: indices 2, 3 and 4 all read modes[1].
        return modes[(index + 1)/3];
    }

    public void SetControlPointMode(int index, BezierControlPointMode mode)
    {
        int modeIndex = (index + 1)/3;
        modes[modeIndex] = mode;
        // In a loop the first and last joints are the same point, so their modes are kept equal.
        if (loop)
        {
            if (modeIndex == 0)
            {
                modes[modes.Length - 1] = mode;
            }
            else if (modeIndex == modes.Length - 1)
            {
                modes[0] = mode;
            }
        }
        EnforceMode(index);
    }

    /// <summary>
    /// The handle on the side of the edited index stays put and the opposite one is rebuilt: an
    /// index at or before the joint keeps the left handle, and one after it keeps the right.
    /// </summary>
    private void EnforceMode(int index)
    {
        int modeIndex = (index + 1)/3;
        BezierControlPointMode mode = modes[modeIndex];
        // Free joints are left alone, and on an open spline the end joints have no second handle
        // to adjust.
        if (mode == BezierControlPointMode.Free || !loop && (modeIndex == 0 || modeIndex == modes.Length - 1))
        {
            return;
        }

        int middleIndex = modeIndex*3;
        int fixedIndex, enforcedIndex;
        if (index <= middleIndex)
        {
            fixedIndex = middleIndex - 1;
            // In a loop, joint 0 has no point at -1, so the handle before the shared end point
            // (points.Length-2) stands in; past the end wraps to index 1.
            if (fixedIndex < 0)
            {
                fixedIndex = points.Length - 2;
            }
            enforcedIndex = middleIndex + 1;
            if (enforcedIndex >= points.Length)
            {
                enforcedIndex = 1;
            }
        }
        else
        {
            fixedIndex = middleIndex + 1;
            if (fixedIndex >= points.Length)
            {
                fixedIndex = 1;
            }
            enforcedIndex = middleIndex - 1;
            if (enforcedIndex < 0)
            {
                enforcedIndex = points.Length - 2;
            }
        }

        Vector3 middle = points[middleIndex];
        // Mirrored reflects the fixed handle through the joint; Aligned keeps that direction but
        // the enforced handle's own length. Joint (3,0,0), fixed (2,0,0), enforced (3,2,0):
        // Mirrored gives (4,0,0), Aligned gives (5,0,0).
        Vector3 enforcedTangent = middle - points[fixedIndex];
        if (mode == BezierControlPointMode.Aligned)
        {
            enforcedTangent = enforcedTangent.normalized*Vector3.Distance(middle, points[enforcedIndex]);
        }
        points[enforcedIndex] = middle + enforcedTangent;
    }
}

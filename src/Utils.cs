/*
 * Static helpers: an in-place list shuffle, a relative-time phrase for a DateTime, and quadratic
 * and cubic Bezier interpolation built from nested Lerps. It also has sine easing, linear range
 * mapping, a parabolic arc between two points and a floored modulo. The only shared state is the
 * random generator used by Shuffle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Shared by every Shuffle call.
    /// </summary>
    private static System.Random rng = new System.Random();  

    /// <summary>
    /// Fisher–Yates: walks n down from the last index, swapping it with a random index in [0, n];
    /// lists of zero or one item are left as they are.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)  
    {  
        int n = list.Count;  
        while (n > 1) {
            n--;  
            int k = rng.Next(n + 1);  
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }
    }

	public static string TimeAgo(this DateTime dateTime)
    {
	    string result = string.Empty;
	    // Uses local time, so dateTime should be local too.
	    var timeSpan = DateTime.Now.Subtract(dateTime);

	    if (timeSpan <= TimeSpan.FromSeconds(60))
	    {
			result = timeSpan.Seconds > 0 ?
		        string.Format("about {0} seconds ago", timeSpan.Seconds) :
		        "seconds ago";
	    }
	    else if (timeSpan <= TimeSpan.FromMinutes(60))
	    {
			// Uses the Minutes component: 61 s gives "about a minute ago", 5 min 30 s gives "about
			// 5 minutes ago".
			result = timeSpan.Minutes > 1 ?
		        String.Format("about {0} minutes ago", timeSpan.Minutes) :
		        "about a minute ago";
	    }
	    else if (timeSpan <= TimeSpan.FromHours(24))
	    {
			result = timeSpan.Hours > 1 ?
		        String.Format("about {0} hours ago", timeSpan.Hours) :
		        "about an hour ago";
	    }
	    else if (timeSpan <= TimeSpan.FromDays(30))
	    {
			// A span of 1 day 5 hours has Days 1, so it reads "yesterday".
			result = timeSpan.Days > 1 ?
		        String.Format("about {0} days ago", timeSpan.Days) :
		        "yesterday";
	    }
	    else if (timeSpan <= TimeSpan.FromDays(365))
	    {
			// Months are 30-day blocks: 75 days gives 75/30 = 2, "about 2 months ago".
			result = timeSpan.Days > 30 ?
		        String.Format("about {0} months ago", timeSpan.Days/30) :
		        "about a month ago";
	    }
	    else
	    {
			// Years are 365-day blocks: 800 days gives "about 2 years ago".
			result = timeSpan.Days > 365 ?
		        String.Format("about {0} years ago", timeSpan.Days / 365) :
		        "about a year ago";
	    }

		return result;
    }

    public static float QuadraticBezierCurve (float from, float to, float middle, float step)
    {
        step = Mathf.Clamp01(step);
        var p0 = Mathf.Lerp(from, middle, step);
        var p1 = Mathf.Lerp(middle, to, step);

        // Equals (1-t)²·from + 2t(1-t)·middle + t²·to; from 0, middle 10, to 10 at t 0.5 gives p0
        // 5, p1 10, result 7.5.
        return Mathf.Lerp(p0, p1, step);
    }

	public static Vector3 QuadraticBezierCurve (Vector3 from, Vector3 to, Vector3 middle, float step)
	{
		step = Mathf.Clamp01(step);
		var p0 = Vector3.Lerp(from, middle, step);
		var p1 = Vector3.Lerp(middle, to, step);
		
		return Vector3.Lerp(p0, p1, step);
	}

	public static Vector3 CubicBezierCurve (Vector3 from, Vector3 to, Vector3 ctrl1, Vector3 ctrl2, float step)
	{
		step = Mathf.Clamp01(step);
		var p0 = Vector3.Lerp(from, ctrl1, step);
		var p1 = Vector3.Lerp(ctrl1, ctrl2, step);
		var p2 = Vector3.Lerp(ctrl2, to, step);

		var p3 = Vector3.Lerp(p0, p1, step);
		var p4 = Vector3.Lerp(p1, p2, step);

		return Vector3.Lerp(p3, p4, step);
	}
	
	public static float CubicBezierCurve (float from, float to, float ctrl1, float ctrl2, float step)
	{
		step = Mathf.Clamp01(step);
		var p0 = Mathf.Lerp(from, ctrl1, step);
		var p1 = Mathf.Lerp(ctrl1, ctrl2, step);
		var p2 = Mathf.Lerp(ctrl2, to, step);
		
		// Feeds the first-level points to the quadratic with p1 as control, which matches the
		// three-level Lerp of the Vector3 overload.
		return QuadraticBezierCurve(p0, p2, p1, step);
	}

    public static float EaseOut(float currentLerpTime, float totalLerpTime)
    {

        float timePassed = currentLerpTime / totalLerpTime;
        // Sine ease-out: half the time gives sin(π/4) ≈ 0.707.
        timePassed = Mathf.Sin(timePassed * Mathf.PI * 0.5f);

        return timePassed;
    }

    public static float EaseIn(float currentLerpTime, float totalLerpTime)
    {
        float timePassed = currentLerpTime / totalLerpTime;
        // Cosine ease-in: half the time gives 1 - cos(π/4) ≈ 0.293.
        timePassed = 1.0f - Mathf.Cos(timePassed * Mathf.PI * 0.5f);

        return timePassed;
    }

	/// <summary>
	/// Maps the specified value.-
	/// http://answers.unity3d.com/questions/372007/how-to-check-if-a-value-is-between-two-values.html
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="value">Value.</param>
    public static float Map(float value, float minPrevRange, float maxPrevRange, float normalizedMin, float normalizedMax)
    {
        // Linear remap without clamping: 5 in [0,10] to [0,100] gives 50, and 15 gives 150.
        return (value - minPrevRange) / (maxPrevRange - minPrevRange) * (normalizedMax - normalizedMin) + normalizedMin;
    }

	public static Vector3 DrawParabola(Vector3 start, Vector3 end, float height, float t)
	{
	      // Maps t from [0,1] to [-1,1] so the height term 1-p² is 0 at both ends and full at t
	      // 0.5.
	      float parabolicT = t * 2 - 1;
	      Vector3 travelDirection = end - start;
	      Vector3 result = start + t * travelDirection;
	      // Example: height 2 at t 0.25 gives p -0.5 and adds 0.75·2 = 1.5 to y.
	      result.y += (-parabolicT * parabolicT + 1) * height;
	      return result;
	}

	public static float WrapValue(float value, float mod)
    {
        if (mod == 0f)
            return value;
    
        // Floored modulo, so the result takes the sign of mod: -1 with mod 3 gives -1 - 3·(-1) =
        // 2.
        return value - mod * Mathf.Floor(value / mod);
    }

}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A drawn path: points in order, each with the time taken since the previous point. Begin and
/// Next walk it one point at a time; AtEnd is true once Next has run past the last point.
/// </summary>
public class Path2 {

	public List<TimestampPoint> points = new List<TimestampPoint>();

	private int _current = -1;

	public void AddPoint(TimestampPoint point) {
		points.Add(point);
	}

	public TimestampPoint Begin() {
		_current = 0;
		return points.Count > 0 ? points[0] : null;
	}

	/// <summary>
	/// Returns null once past the last point.
	/// </summary>
	public TimestampPoint Next() {
		if (_current < points.Count) {
			_current++;
		}
		return _current < points.Count ? points[_current] : null;
	}

	public bool AtEnd() {
		return _current >= points.Count;
	}

	/// <summary>
	/// start followed by the points from last to first, for a shot flying back along the path.
	/// </summary>
	public Vector3[] GetPointsReversed(Vector3 start) {
		Vector3[] reversed = new Vector3[points.Count + 1];
		reversed[0] = start;
		for (int i = 0; i < points.Count; i++) {
			reversed[i + 1] = points[points.Count - 1 - i].point;
		}
		return reversed;
	}
}

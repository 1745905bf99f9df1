// Stand-in for BansheeGz BGCcCursor (BansheeGz.BGSpline.Components): a distance along the curve
// on the same GameObject, moved each Update by its own Speed (units per second, wrapping at the
// curve's length), and the world position at that distance on the curve's polyline.
using System.Collections.Generic;
using UnityEngine;
using BansheeGz.BGSpline.Curve;

namespace BansheeGz.BGSpline.Components
{
	public class BGCcCursor : MonoBehaviour
	{
		public float Distance;
		public float Speed;

		public BGCurve Curve { get { return GetComponent<BGCurve>(); } }

		void Update()
		{
			float length = worldPoints(out _);
			if (length <= 0f)
				return;
			Distance = Mathf.Repeat(Distance + Speed * Time.deltaTime, length);
		}

		public Vector3 CalculatePosition()
		{
			List<Vector3> points;
			float length = worldPoints(out points);
			if (points.Count == 0)
				return transform.position;
			float left = Mathf.Clamp(Distance, 0f, length);
			for (int i = 1; i < points.Count; i++)
			{
				float segment = Vector3.Distance(points[i - 1], points[i]);
				if (left <= segment && segment > 0f)
					return Vector3.Lerp(points[i - 1], points[i], left / segment);
				left -= segment;
			}
			return points[points.Count - 1];
		}

		// The curve's points in world space (the first repeated at the end when closed); returns the length.
		float worldPoints(out List<Vector3> points)
		{
			points = new List<Vector3>();
			BGCurve curve = Curve;
			if (curve == null)
				return 0f;
			foreach (BGCurvePoint point in curve.Points)
				points.Add(curve.transform.TransformPoint(point.PositionLocal));
			if (curve.Closed && points.Count > 1)
				points.Add(points[0]);
			float length = 0f;
			for (int i = 1; i < points.Count; i++)
				length += Vector3.Distance(points[i - 1], points[i]);
			return length;
		}
	}
}

// Stand-in for BansheeGz BGCurve (BansheeGz.BGSpline.Curve): a curve's points, kept in the local
// space of the curve's transform and joined as a polyline.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
	[Serializable]
	public class BGCurvePoint
	{
		public Vector3 PositionLocal;

		public BGCurvePoint(BGCurve curve, Vector3 position, bool useWorldCoordinates = false)
		{
			PositionLocal = useWorldCoordinates ? curve.transform.InverseTransformPoint(position) : position;
		}
	}

	public class BGCurve : MonoBehaviour
	{
		// Closed: the last point joins back to the first.
		public bool Closed;

		[SerializeField]
		List<BGCurvePoint> points = new List<BGCurvePoint>();

		public BGCurvePoint[] Points { get { return points.ToArray(); } }

		public void AddPoint(BGCurvePoint point)
		{
			points.Add(point);
		}
	}
}

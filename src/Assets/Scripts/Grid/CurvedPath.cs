using UnityEngine;
using System.Collections.Generic;

//the line a character walks through the cells of a path: straight segments between cell centres,
//or a Catmull-Rom curve through them when the corners are smoothed
public class CurvedPath
{
	public List<Vector3> points = new List<Vector3>();
	public float length;
	public bool smoothCorners;
	public bool clampEnds;
	
	static int samplesPerSegment = 8;
	
	public CurvedPath(List<CharacterPlacement> places, bool _smoothCorners, bool _clampEnds)
	{
		smoothCorners = _smoothCorners;
		clampEnds = _clampEnds;
		
		List<Vector3> controlPoints = new List<Vector3>();
		foreach (CharacterPlacement place in places)
		{
			controlPoints.Add(place.cell.position);
		}
		
		if (!smoothCorners || controlPoints.Count < 3)
		{
			points.AddRange(controlPoints);
		}
		else
		{
			int last = controlPoints.Count-1;
			for (int i = 0; i < last; i++)
			{
				Vector3 p1 = controlPoints[i];
				Vector3 p2 = controlPoints[i+1];
				Vector3 p0 = (i > 0) ? controlPoints[i-1] : (clampEnds ? p1 : p1 * 2f - p2);
				Vector3 p3 = (i+1 < last) ? controlPoints[i+2] : (clampEnds ? p2 : p2 * 2f - p1);
				for (int s = 0; s < samplesPerSegment; s++)
				{
					points.Add(catmullRom(p0, p1, p2, p3, (float)s / samplesPerSegment));
				}
			}
			points.Add(controlPoints[last]);
		}
		
		length = 0f;
		for (int i = 1; i < points.Count; i++)
		{
			length += Vector3.Distance(points[i-1], points[i]);
		}
	}
	
	static Vector3 catmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
	
	//the point reached after walking the given distance along the path
	public Vector3 PointAtDistance(float distance)
	{
		if (points.Count == 0)
		{
			return Vector3.zero;
		}
		for (int i = 1; i < points.Count; i++)
		{
			float segment = Vector3.Distance(points[i-1], points[i]);
			if (distance <= segment && segment > 0f)
			{
				return Vector3.Lerp(points[i-1], points[i], distance / segment);
			}
			distance -= segment;
		}
		return points[points.Count-1];
	}
	
	//rotates dir by the yaw that turns forward onto side (right gives +90, left -90)
	public static Vector3 RotateByVector3(Vector3 dir, Vector3 side)
	{
		float yaw = Mathf.Atan2(side.x, side.z) * Mathf.Rad2Deg;
		return Quaternion.Euler(0f, yaw, 0f) * dir;
	}
}

using UnityEngine;
using System.Collections.Generic;

//where the soldier will be at each second of the turn along his planned path; he starts walking at tickMarkStartTime
public class WaypointPath
{
	public ChooseWaypointPath owner;
	public float tickMarkStartTime;
	public bool isActive;
	public List<Vector3> tickMarks = new List<Vector3>();
	
	public WaypointPath(ChooseWaypointPath _owner)
	{
		owner = _owner;
	}
	
	public void initialize()
	{
		isActive = true;
		tickMarks.Clear();
		CurvedPath line = new CurvedPath(owner.path.placements, false, true);
		float speed = owner.maxPathDistance() / owner.timeToMove;
		for (int second = 1; second <= 5; second++)
		{
			if (second <= tickMarkStartTime)
			{
				continue;
			}
			float distance = speed * (second - tickMarkStartTime);
			if (distance > line.length)
			{
				break;
			}
			tickMarks.Add(line.PointAtDistance(distance));
		}
	}
	
	public void setInactive()
	{
		isActive = false;
		tickMarks.Clear();
	}
}

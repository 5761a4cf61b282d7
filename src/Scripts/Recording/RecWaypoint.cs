/*
 * Holds one recorded frame of a character's position, facing and animation state, and a
 * per-character list of such frames that can flatten its trailing positions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RecWaypoint
{
	public GridCell gridCell;
	public float locX;
	public float locZ;
	public float directionOfMove;
	public float directionOfView;
	public Character.CharAnimState myAnimState;
	
	public RecWaypoint(GridCell gC, float x, float z, float moveDir, float viewDir, Character.CharAnimState animState)
	{
		gridCell = gC;
		locX = x;
		locZ = z;
		directionOfMove = moveDir;
		directionOfView = viewDir;
		myAnimState = animState;
	}
	
	public override string ToString()
	{
		return locX + " " + locZ + " " + directionOfView;
	}	
}

public class RecWaypointPath
{
	public List<RecWaypoint> waypoints;
	
	public RecWaypointPath()
	{
		waypoints = new List<RecWaypoint>();
	}
	
	/// <summary>
	/// Pins the trailing run of waypoints in gC to the run's first position; cells A,B,B,B with gC
	/// B copy index 1 onto 1 to 3, while a last waypoint outside gC only keeps itself.
	/// </summary>
	public void RollBackToCell(GridCell gC)
	{
		
		if (waypoints.Count <= 1)
			return;
		
		int i = waypoints.Count - 1;
		
		for (; i >= 0; i--)
		{
			if (waypoints[i].gridCell != gC)
			{
				if (i != waypoints.Count - 1)
				{
					i++;
				}
				break;
			}
			
			
		}
		
		if (i == -1)
		{
			i = 0;
		}
		
		float newLocX = waypoints[i].locX;
		float newLocZ = waypoints[i].locZ;
		
		for (; i < waypoints.Count; i++)
		{
			waypoints[i].locX = newLocX;
			waypoints[i].locZ = newLocZ;
		}
	}
	
}

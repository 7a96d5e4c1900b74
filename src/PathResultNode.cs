/*
 * One step of a path handed out by Pathfinder.CalcPath: the point to walk to (a node's centre on
 * the ground), whether the step into it keeps the direction of the step before and enters no
 * obstacle (isStraight), and whether the node lies under an obstacle that must be climbed or broken
 * (isObstacle).
 */
using UnityEngine;

public class PathResultNode
{
	public Vector3 position;
	public bool isStraight;
	public bool isObstacle;

	public PathResultNode()
	{
	}

	public PathResultNode(Vector3 position)
	{
		this.position = position;
	}
}

/*
 * One cell of the Pathfinder's grid: the square of side nodeSize whose centre is position (on the
 * ground). A node with no ground under it, or under a void collider, is not walkable. A walkable
 * node under an obstacle's node collider is still walkable, at a high cost, and isObstacle is set.
 * The same PathNode object stands for its cell until the grid is rebuilt, so callers may keep it
 * to recognise the cell again.
 */
using UnityEngine;

public class PathNode
{
	public readonly int x, z;
	public Vector3 position;
	public bool hasGround;
	public bool isVoid;
	public bool isObstacle;

	// Search state, valid only while searchId matches the Pathfinder's current search.
	internal int searchId;
	internal bool isClosed;
	internal float costFromStart;
	internal PathNode parent;

	public PathNode(int x, int z, Vector3 position)
	{
		this.x = x;
		this.z = z;
		this.position = position;
	}

	public bool IsWalkable
	{
		get { return hasGround && !isVoid; }
	}
}

/*
 * The grid A* that zombies and the blocked-path warning follow. Sits beside DefenseModeGlobals.
 *
 * The grid covers the bounds of every collider on the ground layer (8), in cells of side nodeSize
 * lined up on the world origin, so that a cell's centre is what DefenseModeGlobals.RoundToNode
 * gives. The location's scene is loaded after the Night scene, so the grid is built when first
 * needed and built again whenever the set of ground colliders has changed (looked at once a frame
 * at most, and at once when a zombie generator registers). A cell is read by the vertical line
 * through its centre, as a ray cast straight down would: no ground or a void collider (layer 13)
 * on it closes the cell; an obstacle's node collider (layer 9) leaves it open at a high cost and
 * marks it isObstacle. DirtyNodes reads the void and obstacles again, and once more on the next
 * frame to drop colliders destroyed at the end of this one. DirtyNodes and a generator's
 * registration report to DefenseModeGlobals.HandleAStarUpdated.
 *
 * CalcPath searches 8 neighbours with Euclidean steps; a diagonal step may not cut the corner of a
 * closed or obstacle cell. For a walker an obstacle costs more than any path around it, so it goes
 * through only where there is no other way; for a climber it costs a few steps. The handler is
 * called at once with the cells from the source's cell to the target's cell, both included (a
 * point off the grid or on a closed cell uses the nearest open cell). When the target cannot be
 * reached, the path ends at the reachable cell nearest to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pathfinder : MonoBehaviour
{
	public delegate void PathHandler(ArrayList pathNodes);

	public float nodeSize = 1f;

	private const float GroundSearchRadius = 100000f;
	private const float ClimberObstacleCost = 4f;
	private static readonly float DiagonalCost = Mathf.Sqrt(2f);

	private PathNode[,] nodes;
	private int minX, minZ, width, depth;
	private Collider[] groundColliders = new Collider[0];
	private int groundCheckedFrame = -1;
	private bool isRecheckPending = false;
	private int searchId = 0;

	public float nodeSizeSquared
	{
		get { return nodeSize * nodeSize; }
	}

	public void Update()
	{
		if (isRecheckPending)
		{
			isRecheckPending = false;
			if (EnsureGrid() && ReadNodes())
			{
				NotifyUpdated();
			}
		}
	}

	public void RegisterZombieGenerator(ZombieGenerator generator)
	{
		// Generators live in the location's scene: its ground is there by now.
		groundCheckedFrame = -1;
		if (EnsureGrid())
		{
			NotifyUpdated();
		}
	}

	public void DirtyNodes()
	{
		if (EnsureGrid())
		{
			ReadNodes();
		}
		isRecheckPending = true;
		NotifyUpdated();
	}

	public bool IsValidNodePos(Vector3 pos)
	{
		PathNode node = GetNodeAtPosition(pos);
		return node != null && node.IsWalkable;
	}

	public PathNode GetNodeAtPosition(Vector3 pos)
	{
		if (!EnsureGrid())
		{
			return null;
		}
		int x = Mathf.FloorToInt(pos.x / nodeSize) - minX;
		int z = Mathf.FloorToInt(pos.z / nodeSize) - minZ;
		if (x < 0 || z < 0 || x >= width || z >= depth)
		{
			return null;
		}
		return nodes[x, z];
	}

	public void CalcPath(Vector3 source, Vector3 target, PathHandler handler, bool climbsObstacles)
	{
		ArrayList result = new ArrayList();
		PathNode start = EnsureGrid() ? NearestWalkable(source) : null;
		PathNode goal = start != null ? NearestWalkable(target) : null;
		if (start == null || goal == null)
		{
			// No ground to walk on: straight to the target.
			result.Add(new PathResultNode(target));
		}
		else
		{
			PathNode end = Search(start, goal, climbsObstacles);
			ArrayList cells = new ArrayList();
			for (PathNode node = end; node != null; node = node.parent)
			{
				cells.Insert(0, node);
			}
			for (int i = 0; i < cells.Count; i++)
			{
				PathNode node = (PathNode) cells[i];
				PathResultNode step = new PathResultNode(node.position);
				step.isObstacle = node.isObstacle;
				if (i >= 2 && !node.isObstacle)
				{
					PathNode previous = (PathNode) cells[i - 1];
					PathNode beforePrevious = (PathNode) cells[i - 2];
					step.isStraight = node.x - previous.x == previous.x - beforePrevious.x &&
						node.z - previous.z == previous.z - beforePrevious.z;
				}
				result.Add(step);
			}
		}
		handler(result);
	}

	private void NotifyUpdated()
	{
		if (DefenseModeGlobals.Instance != null)
		{
			DefenseModeGlobals.Instance.HandleAStarUpdated();
		}
	}

	// Returns the goal, or the reachable node nearest to it; parents lead back to start.
	private PathNode Search(PathNode start, PathNode goal, bool climbsObstacles)
	{
		searchId++;
		float obstacleCost = climbsObstacles ? ClimberObstacleCost : width * depth * 1.5f + 1f;
		PriorityQueue<PathNode, (float, float, int)> open = new PriorityQueue<PathNode, (float, float, int)>();
		int order = 0;

		Visit(start, null, 0f);
		open.Enqueue(start, (Heuristic(start, goal), Heuristic(start, goal), order++));
		PathNode best = start;
		float bestHeuristic = Heuristic(start, goal);

		while (open.Count > 0)
		{
			PathNode current = open.Dequeue();
			if (current.isClosed)
			{
				continue;
			}
			current.isClosed = true;
			float h = Heuristic(current, goal);
			if (h < bestHeuristic)
			{
				best = current;
				bestHeuristic = h;
			}
			if (current == goal)
			{
				return goal;
			}

			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dz = -1; dz <= 1; dz++)
				{
					if (dx == 0 && dz == 0)
					{
						continue;
					}
					PathNode next = NodeAt(current.x + dx, current.z + dz);
					if (next == null || !next.IsWalkable)
					{
						continue;
					}
					float step = 1f;
					if (dx != 0 && dz != 0)
					{
						if (!IsClear(current.x + dx, current.z) || !IsClear(current.x, current.z + dz))
						{
							continue;
						}
						step = DiagonalCost;
					}
					float cost = current.costFromStart + step + (next.isObstacle ? obstacleCost : 0f);
					if (next.searchId == searchId && (next.isClosed || next.costFromStart <= cost))
					{
						continue;
					}
					Visit(next, current, cost);
					float nextHeuristic = Heuristic(next, goal);
					open.Enqueue(next, (cost + nextHeuristic, nextHeuristic, order++));
				}
			}
		}
		return best;
	}

	private void Visit(PathNode node, PathNode parent, float cost)
	{
		node.searchId = searchId;
		node.isClosed = false;
		node.parent = parent;
		node.costFromStart = cost;
	}

	// Octile distance in node steps: never more than the true cost.
	private static float Heuristic(PathNode from, PathNode to)
	{
		int dx = System.Math.Abs(from.x - to.x);
		int dz = System.Math.Abs(from.z - to.z);
		return System.Math.Max(dx, dz) + (DiagonalCost - 1f) * System.Math.Min(dx, dz);
	}

	private bool IsClear(int x, int z)
	{
		PathNode node = NodeAt(x, z);
		return node != null && node.IsWalkable && !node.isObstacle;
	}

	// x and z are grid indices (0 based).
	private PathNode NodeAt(int x, int z)
	{
		if (x < 0 || z < 0 || x >= width || z >= depth)
		{
			return null;
		}
		return nodes[x, z];
	}

	private PathNode NearestWalkable(Vector3 pos)
	{
		PathNode node = GetNodeAtPosition(pos);
		if (node != null && node.IsWalkable)
		{
			return node;
		}
		PathNode nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (PathNode candidate in nodes)
		{
			if (candidate.IsWalkable)
			{
				float dx = candidate.position.x - pos.x;
				float dz = candidate.position.z - pos.z;
				float distance = dx * dx + dz * dz;
				if (distance < nearestDistance)
				{
					nearest = candidate;
					nearestDistance = distance;
				}
			}
		}
		return nearest;
	}

	// True when there is a grid; builds or rebuilds it when the ground has changed.
	private bool EnsureGrid()
	{
		if (groundCheckedFrame != Time.frameCount || nodes == null)
		{
			groundCheckedFrame = Time.frameCount;
			Collider[] ground = Physics.OverlapSphere(Vector3.zero, GroundSearchRadius, DefenseModeGlobals.LayerMaskGround);
			if (nodes == null ? ground.Length > 0 : !IsSameGround(ground))
			{
				BuildGrid(ground);
			}
		}
		return nodes != null;
	}

	private bool IsSameGround(Collider[] ground)
	{
		if (ground.Length != groundColliders.Length)
		{
			return false;
		}
		foreach (Collider collider in ground)
		{
			if (System.Array.IndexOf(groundColliders, collider) < 0)
			{
				return false;
			}
		}
		return true;
	}

	private void BuildGrid(Collider[] ground)
	{
		groundColliders = ground;
		nodes = null;
		width = depth = 0;
		if (ground.Length == 0)
		{
			return;
		}

		float minXPos = float.MaxValue, minZPos = float.MaxValue, maxXPos = float.MinValue, maxZPos = float.MinValue;
		foreach (Collider collider in ground)
		{
			Bounds bounds = collider.bounds;
			minXPos = Mathf.Min(minXPos, bounds.min.x);
			minZPos = Mathf.Min(minZPos, bounds.min.z);
			maxXPos = Mathf.Max(maxXPos, bounds.max.x);
			maxZPos = Mathf.Max(maxZPos, bounds.max.z);
		}
		minX = Mathf.FloorToInt(minXPos / nodeSize);
		minZ = Mathf.FloorToInt(minZPos / nodeSize);
		width = System.Math.Max(1, (int)System.Math.Ceiling(maxXPos / nodeSize) - minX);
		depth = System.Math.Max(1, (int)System.Math.Ceiling(maxZPos / nodeSize) - minZ);

		nodes = new PathNode[width, depth];
		for (int x = 0; x < width; x++)
		{
			for (int z = 0; z < depth; z++)
			{
				nodes[x, z] = new PathNode(x, z, new Vector3((minX + x + 0.5f) * nodeSize, float.MinValue, (minZ + z + 0.5f) * nodeSize));
			}
		}
		foreach (Collider collider in ground)
		{
			foreach (PathNode node in NodesUnder(collider))
			{
				// The top of the ground, as a ray cast straight down would meet it.
				float top = collider.ClosestPoint(new Vector3(node.position.x, collider.bounds.max.y + 1f, node.position.z)).y;
				node.hasGround = true;
				node.position.y = Mathf.Max(node.position.y, top);
			}
		}
		foreach (PathNode node in nodes)
		{
			if (!node.hasGround)
			{
				node.position.y = 0f;
			}
		}
		ReadNodes();
	}

	// Reads the void and obstacles over every node; true when any node changed.
	private bool ReadNodes()
	{
		bool[,] isVoid = Mark(DefenseModeGlobals.LayerMaskVoid);
		bool[,] isObstacle = Mark(DefenseModeGlobals.LayerMaskObstacle);
		bool changed = false;
		foreach (PathNode node in nodes)
		{
			bool nowVoid = isVoid[node.x, node.z];
			bool nowObstacle = !nowVoid && isObstacle[node.x, node.z];
			changed |= nowVoid != node.isVoid || nowObstacle != node.isObstacle;
			node.isVoid = nowVoid;
			node.isObstacle = nowObstacle;
		}
		return changed;
	}

	// Which nodes have a collider of the layers in layerMask straight above or below their centre.
	private bool[,] Mark(int layerMask)
	{
		bool[,] marks = new bool[width, depth];
		foreach (Collider collider in Physics.OverlapSphere(Vector3.zero, GroundSearchRadius, layerMask))
		{
			foreach (PathNode node in NodesUnder(collider))
			{
				marks[node.x, node.z] = true;
			}
		}
		return marks;
	}

	// The nodes whose vertical line through the centre meets the collider.
	private List<PathNode> NodesUnder(Collider collider)
	{
		List<PathNode> result = new List<PathNode>();
		Bounds bounds = collider.bounds;
		int x0 = System.Math.Max(0, (int)System.Math.Ceiling(bounds.min.x / nodeSize - 0.5f) - minX);
		int x1 = System.Math.Min(width - 1, Mathf.FloorToInt(bounds.max.x / nodeSize - 0.5f) - minX);
		int z0 = System.Math.Max(0, (int)System.Math.Ceiling(bounds.min.z / nodeSize - 0.5f) - minZ);
		int z1 = System.Math.Min(depth - 1, Mathf.FloorToInt(bounds.max.z / nodeSize - 0.5f) - minZ);
		for (int x = x0; x <= x1; x++)
		{
			for (int z = z0; z <= z1; z++)
			{
				Vector3 centre = new Vector3((minX + x + 0.5f) * nodeSize, bounds.center.y, (minZ + z + 0.5f) * nodeSize);
				Vector3 closest = collider.ClosestPoint(centre);
				float dx = closest.x - centre.x;
				float dz = closest.z - centre.z;
				if (dx * dx + dz * dz <= 0.0001f)
				{
					result.Add(nodes[x, z]);
				}
			}
		}
		return result;
	}
}

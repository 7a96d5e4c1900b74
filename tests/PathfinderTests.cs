/*
 * Builds a small field of colliders in a freshly reset engine for each test and asks a Pathfinder
 * for paths across it. Each path arrives through CalcPath's callback as PathResultNode entries,
 * and the tests check their positions and their obstacle and straight flags. The cases are: a
 * barricade line with a gap is walked around, a whole line is walked through, void is never
 * crossed, and a climber goes over. Barricades added after a first search count only after
 * DirtyNodes.
 */
using System.Collections;
using UnityEngine;
using Xunit;

// A field of 20 by 10 nodes (x 0..20, z 0..10), walking from x 2.5 to x 17.5 across a line of
// nodes at x 10.5 that holds barricades (layer 9) or void (layer 13).
public class PathfinderTests
{
	private readonly Pathfinder pathfinder;

	public PathfinderTests()
	{
		// xUnit builds a new instance for each test, so each test starts from a reset engine.
		Engine.Reset(1024, 768, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pathfinder-tests"), 1);
		// Ground 20 wide and 10 deep, with its top at y 0; the asserted node positions lie on
		// half-unit centres such as 2.5, 9.5 and 17.5.
		Box("Ground", DefenseModeGlobals.LayerGround, new Vector3(10f, -0.5f, 5f), new Vector3(20f, 1f, 10f));
		pathfinder = new GameObject("Pathfinder").AddComponent<Pathfinder>();
	}

	private static void Box(string name, int layer, Vector3 center, Vector3 size)
	{
		GameObject obj = new GameObject(name);
		obj.layer = layer;
		obj.transform.position = center;
		obj.AddComponent<BoxCollider>().size = size;
	}

	// Barricades (or void) on the line x = 10.5 at every z node below zEnd.
	private static void Line(int layer, float zEnd)
	{
		// With zEnd 9 the boxes stand at z 0.5 to 8.5 and leave 9.5 open; with zEnd 10 the line is
		// whole.
		for (float z = 0.5f; z < zEnd; z += 1f)
		{
			Box(layer == DefenseModeGlobals.LayerVoid ? "Void" : "Sandbags", layer, new Vector3(10.5f, 0.3f, z), new Vector3(1f, 1f, 1f));
		}
	}

	private ArrayList Path(float z, bool climbs)
	{
		ArrayList result = null;
		// The result is read right after the call, so the callback must run before CalcPath
		// returns.
		pathfinder.CalcPath(new Vector3(2.5f, 0f, z), new Vector3(17.5f, 0f, z), delegate(ArrayList nodes) { result = nodes; }, climbs);
		Assert.NotNull(result);
		return result;
	}

	private static int Obstacles(ArrayList path)
	{
		int count = 0;
		foreach (PathResultNode node in path)
		{
			count += node.isObstacle ? 1 : 0;
		}
		return count;
	}

	private static float MaxZ(ArrayList path)
	{
		float max = float.MinValue;
		foreach (PathResultNode node in path)
		{
			max = Mathf.Max(max, node.position.z);
		}
		return max;
	}

	[Fact]
	public void OpenFieldIsAStraightLineOfNodeCentres()
	{
		ArrayList path = Path(5.5f, false);
		// From x 2.5 to 17.5 in steps of 1 is 15 steps, so 16 nodes.
		Assert.Equal(16, path.Count);
		Assert.Equal(new Vector3(2.5f, 0f, 5.5f), ((PathResultNode) path[0]).position);
		Assert.Equal(new Vector3(17.5f, 0f, 5.5f), ((PathResultNode) path[15]).position);
		Assert.False(((PathResultNode) path[1]).isStraight);
		Assert.True(((PathResultNode) path[2]).isStraight);
	}

	[Fact]
	public void GoesAroundABarricadeWhenThereIsAWay()
	{
		Line(DefenseModeGlobals.LayerObstacle, 9f);
		ArrayList path = Path(5.5f, false);
		Assert.Equal(0, Obstacles(path));
		// The detour passes through the one gap, at z 9.5.
		Assert.Equal(9.5f, MaxZ(path));
		Assert.Equal(new Vector3(17.5f, 0f, 5.5f), ((PathResultNode) path[path.Count - 1]).position);
	}

	[Fact]
	public void GoesThroughABarricadeWhenThereIsNoWayAround()
	{
		Line(DefenseModeGlobals.LayerObstacle, 10f);
		ArrayList path = Path(5.5f, false);
		Assert.Equal(1, Obstacles(path));
		Assert.Equal(16, path.Count);
		// A head-on step into the barricade is not straight: the zombie meets it without an offset and mauls it.
		Assert.True(((PathResultNode) path[7]).isStraight);
		Assert.True(((PathResultNode) path[8]).isObstacle);
		Assert.False(((PathResultNode) path[8]).isStraight);
		Assert.Equal(new Vector3(17.5f, 0f, 5.5f), ((PathResultNode) path[path.Count - 1]).position);
	}

	[Fact]
	public void NeverCrossesVoid()
	{
		Line(DefenseModeGlobals.LayerVoid, 10f);
		Assert.False(pathfinder.IsValidNodePos(new Vector3(10.5f, 0f, 3.5f)));
		foreach (PathResultNode node in Path(5.5f, false))
		{
			Assert.True(node.position.x < 10f);
		}
	}

	[Fact]
	public void DirtyNodesReadsNewBarricades()
	{
		Assert.Equal(0, Obstacles(Path(5.5f, false)));
		Line(DefenseModeGlobals.LayerObstacle, 10f);
		// The barricades are picked up after DirtyNodes, and the second path meets one obstacle.
		pathfinder.DirtyNodes();
		Assert.Equal(1, Obstacles(Path(5.5f, false)));
	}

	[Fact]
	public void AClimberTakesTheShortWayOverWhereAWalkerGoesAround()
	{
		Line(DefenseModeGlobals.LayerObstacle, 9f);
		ArrayList walker = Path(1.5f, false);
		ArrayList climber = Path(1.5f, true);
		Assert.Equal(0, Obstacles(walker));
		Assert.Equal(1, Obstacles(climber));
		// At z 1.5 the walker detours up to the gap at 9.5, while the climber stays on its row and
		// takes fewer nodes.
		Assert.Equal(1.5f, MaxZ(climber));
		Assert.True(climber.Count < walker.Count);
	}
}

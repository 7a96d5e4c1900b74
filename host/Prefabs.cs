/*
 * The objects that the start builds outside the scene, for Resources.Load and for the scenes'
 * prefab fields. The numbers that the scripts do not hold (hit points, damage, speeds, find
 * odds) are game data chosen once here.
 */
internal static partial class Prefabs
{
    public static void Build()
    {
        BuildWeapons();
        BuildPeople();
        BuildDefences();
    }
}

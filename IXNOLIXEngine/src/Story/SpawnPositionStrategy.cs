namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// Where SpawnFactory places spawned enemies.
	/// </summary>
	public enum SpawnPositionStrategy : byte
	{
		RandomOnSpawnRegionOrWalkable,
		PlayerNearestTeleporter,
		NamedTeleporter,
		RandomPositionFromTheSky,
		RandomPositionFromTheSkyInRegion,
		ArenaAuthoredPosition,
	}
}

namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// Which controller a spawned character gets.
	/// </summary>
	public enum ControllerType
	{
		None,
		Combat,
		Docile,
		Patrol,
		PerimeterThenCombat,
		Civilian,
	}
}

namespace IXNOLIX.Engine.LevelBehaviours
{
	// Which parts of the story a level behaviour belongs to. The beta sends players away from any
	// behaviour that is neither universal nor act one content.
	public interface IAmActZeroContent { }
	public interface IAmActOneContent { }
	public interface IAmActTwoContent { }
	public interface IAmActThreeContent { }
	public interface IAmUniversalContent { }

	/// <summary>
	/// The level does not spawn gangs on its own when it begins.
	/// </summary>
	public interface IDoNotAutoSpawnEnemies { }

	/// <summary>
	/// The behaviour fills the screen itself (menus), instead of showing a level to fight in.
	/// </summary>
	public interface IAmFullScreen { }
}

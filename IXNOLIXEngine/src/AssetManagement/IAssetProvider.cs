namespace IXNOLIX.Engine.AssetManagement
{
	/// <summary>
	/// Loads an asset (animation set, level or cue) by its path, e.g. @"ui\hud".
	/// </summary>
	public interface IAssetProvider
	{
		T Load<T>(string assetPath) where T : class;
	}
}

namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// Something a shop or dojo sells.
	/// </summary>
	public interface IStoreItem
	{
		int Price { get; }
	}
}

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Localized strings in the current language: UpdateContext during simulation,
	/// LocalLocalizationProvider outside it.
	/// </summary>
	public interface ILocalizationProvider
	{
		string GetRandomString(string tagSet);
	}
}

using Pixel3D;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Localized strings by tag set (or by a single tag), in the current language.
	/// </summary>
	public interface ILocalizationProvider
	{
		string GetSingleString(TagSet tagSet);
		string GetSingleStringUppercase(TagSet tagSet);
		StringList GetStrings(TagSet tagSet);
		string GetRandomString(TagSet tagSet);
		string GetRandomStringUppercase(TagSet tagSet);

		string GetSingleString(string tagSet);
		string GetSingleStringUppercase(string tagSet);
		StringList GetStrings(string tagSet);
		string GetRandomString(string tagSet);
		string GetRandomStringUppercase(string tagSet);
	}
}

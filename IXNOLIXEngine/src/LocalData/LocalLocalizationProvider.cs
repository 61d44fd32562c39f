/*
 * Answers localized string requests by forwarding them to Definitions with the language read from
 * local settings on each call, so a language change applies on the next lookup. Each lookup has a
 * TagSet and a string overload that forward the same way. The random variants draw a new value
 * from this provider's own XorShift generator on every call, so their picks depend only on that
 * generator's sequence. Local settings must be non-null for any lookup.
 */
using Pixel3D;
using XorShift = Pixel3D.XorShift;

namespace IXNOLIX.Engine.LocalData
{
    public class LocalLocalizationProvider : ILocalizationProvider
    {
        private readonly Definitions definitions;
        private readonly LocalSettings localSettings;

        /// <summary>
        /// Advanced once by every random lookup and by nothing else in this class.
        /// </summary>
        private readonly XorShift random;

        public LocalLocalizationProvider(Definitions definitions, LocalSettings localSettings)
        {
            this.definitions = definitions;
            this.localSettings = localSettings;
            this.random = new XorShift();
        }

        public string GetSingleString(TagSet tagSet)
        {
            return this.definitions.GetSingleString(tagSet, this.localSettings.language);
        }

        public string GetSingleStringUppercase(TagSet tagSet)
        {
            return this.definitions.GetSingleStringUppercase(tagSet, this.localSettings.language);
        }

        public StringList GetStrings(TagSet tagSet)
        {
            return this.definitions.GetStrings(tagSet, this.localSettings.language);
        }

        public string GetRandomString(TagSet tagSet)
        {
            // The drawn number is passed to Definitions, which uses it to choose among the strings
            // for the tag set.
            return this.definitions.GetRandomString(tagSet, this.localSettings.language, this.random.Next());
        }

        public string GetRandomStringUppercase(TagSet tagSet)
        {
            return this.definitions.GetRandomStringUppercase(tagSet, this.localSettings.language, this.random.Next());
        }
        
        public string GetSingleString(string tagSet)
        {
            return this.definitions.GetSingleString(tagSet, this.localSettings.language);
        }

        public string GetSingleStringUppercase(string tagSet)
        {
            return this.definitions.GetSingleStringUppercase(tagSet, this.localSettings.language);
        }

        public StringList GetStrings(string tagSet)
        {
            return this.definitions.GetStrings(tagSet, this.localSettings.language);
        }

        public string GetRandomString(string tagSet)
        {
            return this.definitions.GetRandomString(tagSet, this.localSettings.language, this.random.Next());
        }

        public string GetRandomStringUppercase(string tagSet)
        {
            return this.definitions.GetRandomStringUppercase(tagSet, this.localSettings.language, this.random.Next());
        }
    }
}

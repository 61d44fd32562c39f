/*
 * Checks that the language cycle wraps both ways between ZhCn and EnUs, and that ToGameLanguage
 * maps a language name or a culture to a Language, with EnUs for a name it does not know.
 */
using System.Globalization;
using Common;
using Xunit;

namespace Tests.Common
{
    public class LanguageExtensionsTests
    {
        [Fact]
        public void LanguagesCycleBothWaysAndNamesMapByCulture()
        {
            Language next;
            LanguageExtensions.NextLanguage(Language.ZhCn, out next);
            Assert.Equal(Language.EnUs, next);
            LanguageExtensions.PreviousLanguage(Language.EnUs, out next);
            Assert.Equal(Language.ZhCn, next);

            Assert.Equal(Language.JaJp, LanguageExtensions.ToGameLanguage("japanese"));
            // A Traditional Chinese culture is expected to give ZhCn as well.
            Assert.Equal(Language.ZhCn, new CultureInfo("zh-TW").ToGameLanguage());
            Assert.Equal(Language.EnUs, LanguageExtensions.ToGameLanguage("klingon"));
        }
    }
}

/*
 * Converts culture information to the game's Language values and steps through the languages
 * listed in supportedLanguages. A language name is matched against the English names of the
 * neutral cultures, and a culture is mapped through its two-letter ISO code, with EnUs as the
 * fallback on both paths. NextLanguage and PreviousLanguage move one enum value at a time,
 * wrapping at the ends, until they land on a supported language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace Common
{
    public static class LanguageExtensions
    {
        public static Language ToGameLanguage(string languageString)
        {
            // Matching ignores case: "japanese" finds the neutral culture whose EnglishName is
            // "Japanese", whose code "ja" maps to JaJp, and a name with no match yields EnUs.
            for (int n = 0; n < Languages.Length; ++n)
            {
                CultureInfo ci = Languages[n];
                if (ci.EnglishName.Equals(languageString, StringComparison.OrdinalIgnoreCase))
                    return ToGameLanguage(ci);
            }

            return Language.EnUs;
        }

        public static  Language ToGameLanguage(this CultureInfo ci)
        {
            return GetGameLanguage(ci);
        }

        private static Language GetGameLanguage(CultureInfo ci)
        {
            string isoLanguage = ci.TwoLetterISOLanguageName;
            // Only the language part of the culture counts, so any culture whose code is "zh" maps
            // to ZhCn.
            switch (isoLanguage)
            {
                case "en":
                    return Language.EnUs;
                case "ja":
                    return Language.JaJp;
                case "zh":
                    return Language.ZhCn;
            }

            //default to english US
            return Language.EnUs;
        }
        /// <summary>
        /// Built once, when the class is first used; neutral cultures name a language without a
        /// region.
        /// </summary>
        private static readonly CultureInfo[] Languages = CultureInfo.GetCultures( CultureTypes.NeutralCultures );

        /// <summary>
        /// We only support a few specific languages -- the ones with translations
        /// </summary>
        public static List<Language> supportedLanguages = new List<Language>()
                                                              {
                                                                  Language.EnUs,
                                                                  Language.JaJp,
                                                                  Language.ZhCn,
                                                              };


        public static bool NextLanguage( Language language, out Language next )
        {
            Next( language, out next );
            // Keeps stepping past enum values that are not in supportedLanguages; the method
            // always returns true.
            while (!supportedLanguages.Contains(next))
            {
                Next( next, out next );                
            }

            return true;
        }

        public static bool PreviousLanguage( Language language, out Language previous )
        {
            Previous( language, out previous );
            while (!supportedLanguages.Contains( previous ))
            {
                Previous( previous, out previous );
            }

            return true;
        }

        private static void Next( Language language, out Language next )
        {
            // ZhCn wraps round to EnUs, and any other value moves to the next enum value, e.g.
            // NextLanguage(ZhCn) yields EnUs at once.
            next = language;

            //some hacky fallthrough
            if (next == Language.ZhCn)
            {
                //avoid enums which don't exist
                next = Language.EnUs;
            }
            else
            {
                ++next;
            }
        }

        private static void Previous( Language language, out Language previous )
        {
            previous = language;

            // Mirrors Next: EnUs wraps to ZhCn and any other value moves back one enum value, so
            // PreviousLanguage(EnUs) yields ZhCn.
            if (previous == Language.EnUs)
                previous = Language.ZhCn;
            else
            {
                --previous;
            }
        }
    }
}

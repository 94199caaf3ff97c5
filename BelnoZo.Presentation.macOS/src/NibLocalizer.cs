/*
 * Chooses the interface language by walking the system's preferred languages in order and matching
 * each against a fixed list of supported culture tags. SetLanguage writes the chosen tag to an
 * environment variable, and any exception there is printed to the console rather than thrown.
 */
using System;
using Foundation;
using System.Collections.Generic;
using System.Linq;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Picks the interface language from the system's preferred languages and stores it in the
	/// BRABERIA_LANGUAGE environment variable for the process.
	/// </summary>
	public static class NibLocalizer
	{
        public static void SetLanguage()
        {
            try
            {
                Environment.SetEnvironmentVariable("BRABERIA_LANGUAGE", GetLanguage());
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Because this is an iterator property, each Contains or Any call enumerates the list
        /// afresh. The order matters, because prefix matching returns the first hit.
        /// </summary>
        private static IEnumerable<string> SupportedLanguages
        {
            get
            {
                yield return "en-US";
                yield return "nl-BE";
                yield return "fr-FR";
                yield return "de-DE";
                yield return "it-IT";
                yield return "es-ES";
                yield return "es-MX";
                yield return "pl-PL";
                yield return "pt-BR";
                yield return "sv-SE";
                yield return "ja-JP";
                yield return "nb-NO";
                yield return "ar-EG";
            }
        }
        /// <summary>
        /// An exact tag match wins first. Otherwise the part before the first hyphen is matched as
        /// a prefix, so es-AR gives es-ES and a plain ja gives ja-JP. With no match in any
        /// preferred language, en-US is returned.
        /// </summary>
        private static string GetLanguage()
        {
            foreach(var language in NSLocale.PreferredLanguages)
            {
                string shortLang = language.Split('-')[0];
                Console.WriteLine("Preferred language: " + language);
                // Compare for all language IDs
                if (SupportedLanguages.Contains(language))
                {
                    return language;
                }
                // Otherwise compare for start of language (without country)
                if (SupportedLanguages.Any(sl => sl.StartsWith(shortLang)))
                {
                    return SupportedLanguages.FirstOrDefault(sl => sl.StartsWith(shortLang));
                }
            }
            return "en-US";
        }
    }
}

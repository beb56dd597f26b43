using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using System.Collections.Generic;
using System;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace SOLTENOR.Plugin.Internationalisation
{
	/// <summary>
	/// Provider for internationisation and local language functionality.
	/// </summary>
	public class LanguageProvider : SOLTENORPluginClass, ILanguageProvider
	{
		/// <summary>
		/// Static, so every LanguageProvider instance shares the last loaded dictionaries; stays
		/// null until LoadLanguageData finds a matching resource.
		/// </summary>
		private static Dictionary<string, string> localDictionary;
		private static Dictionary<string, string> defaultDictionary;

		public LanguageProvider() : base()
		{
			// Locale is read once at construction; a later change of CurrentCulture needs a new
			// instance and a reload.
			twoLetterLocale = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			// Full culture name such as "en-GB"; may be empty for the invariant culture, which
			// gives no usable resource name.
			fullLocale = CultureInfo.CurrentCulture.Name;
        }

        public string TwoLetterLocale { get { return twoLetterLocale; } }

        private static string twoLetterLocale { get; set; }

        public string FourLetterLocale { get { return fullLocale; } }

        private static string fullLocale { get; set; }

        /// <summary>
        /// Given a key ID return a translated string for the local current language
        /// </summary>
        /// <param name="key">ID of the string resource</param>
        /// <returns>A translated local string</returns>
        public string GetText(string key)
        {
            // Keys are upper-cased here but not when parsed, so resource files need upper-case
            // keys to match.
            key = key.ToUpper(); // Handle casing.
            string returnValue;
            if (localDictionary != null && localDictionary.TryGetValue(key, out returnValue))
            {
                return returnValue;
            }
            else
            {
                Soltenor.Resolve<ILoggerService>().Print("No value found in local dictionary. Trying default. Key = " + key);
            }
            // defaultDictionary is null if LoadLanguageData was never called or found no fallback
            // file, and TryGetValue then throws.
            if (
            defaultDictionary.TryGetValue(key, out returnValue))
            {
                return returnValue;
            }
            else
            {
                Soltenor.Resolve<ILoggerService>().Print("No value found in default dictionary. Invalid Key = " + key);
            }
            // Missing keys return this marker text rather than throwing, so gaps show on screen.
            return "INVALID_KEY"; // Handle missing strings.
         }

        /// <summary>
        /// Loads a key value pair language resource file.
        /// 
        /// The 4 or 2 letter locale will be used as the local language if it exists in the assembly; the fallback language is always loaded as the default.
        /// </summary>
        public void LoadLanguageData()
        {
            string jsonString = null;
            localDictionary = null;

            // Resources come from the application assembly, not this plugin's, so each app embeds
            // its own language files.
            Assembly assembly = SOLTENORApplicationCore.Assembly;
            string assemblyName = assembly.GetName().Name;

            // First get the local for the 4 letter local ie. en-GB
            string resourceString = assemblyName + ".Resources.Internationalisation.Content." + fullLocale;
            // Manifest names are case-sensitive and used as is, e.g.
            // "App.Resources.Internationalisation.Content.en-GB".
            Stream resource = assembly.GetManifestResourceStream(resourceString);
            if (resource != null)
            {
                // We found the file so process it.
                using (StreamReader reader = new StreamReader(resource))
                {
                    jsonString = reader.ReadToEnd();
                }
                localDictionary = ParseResource(jsonString);               
            }
            else
            {
                // Only tried when the full locale file is absent, e.g. "fr-CA" falls back to "fr".
                resourceString = assemblyName + ".Resources.Internationalisation.Content." + twoLetterLocale;
                resource = assembly.GetManifestResourceStream(resourceString);
                if (resource != null)
                {
                    // We found the local 2 letter language file so process it.
                    using (StreamReader reader = new StreamReader(resource))
                    {
                        jsonString = reader.ReadToEnd();
                    }
                    localDictionary = ParseResource(jsonString);               
                }
            }

            // Get the fallback language.
            string fallbackSuffix = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("LanguageSuffix", "en");
            // The fallback suffix comes from app resources, defaulting to "en".
            resourceString = assemblyName + ".Resources.Internationalisation.Content." + fallbackSuffix;
            resource = assembly.GetManifestResourceStream(resourceString);
            if (resource != null)
            {
                // We found the file so process it.
                using (StreamReader reader = new StreamReader(resource))
                {
                    jsonString = reader.ReadToEnd();
                }
                defaultDictionary = ParseResource(jsonString);
            }
            else
            {
                // defaultDictionary stays unset here, and GetText will fail on its first local
                // miss.
                Soltenor.Resolve<ILoggerService>().Print("No language files found. App will crash.");
            }
        }
            
        /// <summary>
        /// Convert a semicolon separated key value string to a dictionary.
        /// Will skip commented lines indicated with "//" as well empty or whitespace lines.
        /// Lines without a semicolon are skipped.
        /// </summary>
        /// <param name="input">Key value file string.</param>
        private Dictionary<string, string> ParseResource(string input)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();

            // Splitting on '\n' leaves '\r' on each value when files use CRLF line endings.
            var lines = input.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // Only lines starting exactly with "//" are comments; leading spaces make them
                // ordinary lines.
                if (lines[i].StartsWith("//") ||
                    lines[i] == string.Empty ||
                    string.IsNullOrWhiteSpace(lines[i]))
                {
                    continue;
                }
                int semicolonCount = 0;
                semicolonCount = lines[i].Split(';').Length - 1;

                // Lines with no semicolon fall through both branches and are dropped.
                if(semicolonCount == 1)
                {
                    var pair = lines[i].Split(';');
                    // Add throws on a duplicate key, so one repeated key stops the whole file from
                    // loading.
                    output.Add(pair[0], pair[1]);
                }
                else if (semicolonCount > 1)
                {
                    // Only the first semicolon splits key from value, so "KEY;a;b" gives value
                    // "a;b".
                    var separatorIndex = lines[i].IndexOf(';');
                    var key = lines[i].Substring(0, separatorIndex);
                    var value = lines[i].Substring(separatorIndex + 1);
                    output.Add(key, value);
                }
            }
            return output;
        }

        /// <summary>
        /// Returns an empty dictionary; json parsing is not supported.
        /// </summary>
        /// <param name="jsonString">Json string</param>
        private Dictionary<string, string> ParseJson(string jsonString)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();
            return output;
        }

        /// <summary>
        /// Given a unique resource identifying key, attempt to get the resource that matches the 4 letter locale, then the 2 letter locale, then fall back to the given key.
        /// </summary>
        public Style GetImage(string key)
        {
            Style styleImage = null;
            String localeFallback = key + "." + twoLetterLocale;
            // Full locale is lower-cased, e.g. "logo.en-gb", so style keys must use lower case.
            String locale = key + "." + fullLocale.ToLower();
            
            IResourceProxy resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // Test for locale versioned image.
            styleImage = resourceProxy.GetResource<Style>(locale, null);
            if (styleImage == null)
            {
                // Return locale fallback resource.
                styleImage = resourceProxy.GetResource<Style>(localeFallback, null);
                if (styleImage == null)
                {
                    // Return default version resource.
                    styleImage = resourceProxy.GetResource<Style>(key, null);
                }
            }
            // Null when neither localised nor plain style exists.
            return styleImage;
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Globalization;

namespace RENNONEX.Core.Localization
{
    /// <summary>
    /// Localized strings per language; the current language falls back to English ("en"), an unknown key to the key itself.
    /// </summary>
    public static class MultiLanguageSupport
    {
        public const string DefaultLanguage = "en";

        /// <summary>
        /// Maps language code to a key-to-text table. It is concurrent so strings can be added and
        /// read from different threads.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> strings = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        private static string language = DefaultLanguage;

        /// <summary>
        /// The language in use: the chosen (system) language if strings exist for it, else "en".
        /// </summary>
        public static string CurrentLanguage
        {
            // Checked on every read, so strings added later for the chosen language take effect
            // without setting it again.
            get { return strings.ContainsKey(language) ? language : DefaultLanguage; }
            set { language = value; }
        }

        public static void Initialize()
        {
            // Two-letter code with the region dropped, so "de-AT" and "de-DE" share one table.
            language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        public static void AddLocalizedString(string language, string key, string value)
        {
            // A repeated key overwrites the earlier text.
            strings.GetOrAdd(language, l => new ConcurrentDictionary<string, string>())[key] = value;
        }

        public static string GetLocalizedString(this string key)
        {
            ConcurrentDictionary<string, string> table;
            string value;
            if (strings.TryGetValue(CurrentLanguage, out table) && table.TryGetValue(key, out value))
                return value;
            if (strings.TryGetValue(DefaultLanguage, out table) && table.TryGetValue(key, out value))
                return value;
            return key;
        }

        public static string[] GetLocalizedStringList(string key)
        {
            // A key without text gives a one-element list holding the key.
            return GetLocalizedString(key).Split('\n');
        }

        public static string FormatLocalizedTexture(string path, string name)
        {
            // For example, "Textures" and "logo" give "Textures/en/logo" when no strings exist for
            // the chosen language.
            return path + "/" + CurrentLanguage + "/" + name;
        }
    }
}

using Microsoft.Extensions.Options;
using System.Globalization;
using MappingTools.Core.Models;
using MappingTools.Core.Options;
using MappingTools.Core.Interfaces;

namespace MappingTools.Services
{
    public class LanguageService : ILanguageService
    {
        private readonly List<Language> _languages;
        private readonly IOptions<LocalizationOptions> _localizeOptions;

        public LanguageService(IOptions<LocalizationOptions> localizeOptions)
        {
            _languages = new List<Language>();

            _localizeOptions = localizeOptions;
        }

        public Language? Get(string iso2)
        {
            // Throws if iso2 is null.
            return GetAll().FirstOrDefault(c => c.Iso2.ToLower() == iso2.ToLower());
        }

        public Language GetDefault()
        {
            // Throws when no language is configured or resolved; without a marked default the
            // first configured language is returned.
            return GetAll().FirstOrDefault(c => c.IsDefault) ?? GetAll().First();
        }

        /// <summary>
        /// Returns a list of languages defined on environment.
        /// </summary>
        public List<Language> GetAll()
        {
            // The list is built lazily on first call and cached; if no configured code resolves,
            // it stays empty and is rebuilt on every call.
            if (_languages.Count == 0)
            {
                List<string> languageList = [];

                if (!string.IsNullOrWhiteSpace(_localizeOptions.Value.Languages))
                {
                    // Entries are not trimmed, so "en, de" yields " de", which matches no culture
                    // and is skipped.
                    languageList = _localizeOptions.Value.Languages.Split(",").ToList();
                }

                foreach (string definedCode in languageList)
                {
                    // Several cultures share a language code ("en", "en-US", "en-GB"); the first
                    // match in the enumeration supplies the names, so the region used is not
                    // chosen by the code.
                    CultureInfo? culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => string.Equals(c.TwoLetterISOLanguageName, definedCode, StringComparison.InvariantCultureIgnoreCase));
                    if (culture is not null)
                    {
                        Language language = new()
                        {
                            Iso2 = culture.TwoLetterISOLanguageName,
                            IsDefault = false,
                            Name = culture.NativeName,
                            NameEnglish = culture.EnglishName
                        };

                        if (string.Equals(definedCode, _localizeOptions.Value.DefaultCulture, StringComparison.InvariantCultureIgnoreCase))
                        {
                            language.IsDefault = true;
                        }

                        // Implements this for duplicate add prevention: https://stackoverflow.com/a/68412990
                        Language? existing = _languages.FirstOrDefault(c => c.Iso2 == language.Iso2);
                        if (existing == null)
                        {
                            _languages.Add(language);
                        }
                    }
                }
            }

            return _languages;
        }

        /// <summary>
        /// A lightweight wrapper function that until now is being used on the FilesController
        /// to verify whether an incoming culture is defined in our environment variables.
        /// </summary>
        /// <returns>Returns a list of defined languages on env.
        /// </returns>
        public List<string> GetAllIso2()
        {
            return GetAll().Select(c => c.Iso2).ToList();
        }

        /// <summary>
        /// Returns those languages that contain the filter.
        /// </summary>
        /// <param name="filter">Text searched in the native and English names.</param>
        /// <returns>Those languages that contain the filter</returns>
        public List<Language> Search(string filter)
        {
            // Ordinal, case-sensitive match; an empty filter returns every language.
            return GetAll().Where(c => c.Name.Contains(filter) || c.NameEnglish.Contains(filter)).ToList();
        }
    }
}

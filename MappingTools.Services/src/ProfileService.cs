/*
 * Keeps a list of colour profiles as JSON in profiles.json under the user's application data
 * folder and turns numeric values into background colour strings. GetAsync and GetProfiles read
 * the file, and only GetAsync writes a default profile when the file is missing. SaveAsync writes
 * the file and then reloads it. The colour lookups share the _cachedProfiles cache, which each
 * method fills on first use. A lookup finds a profile id from settings or from the caller, falls
 * back to another profile if needed, and picks the first rule whose half-open range holds the
 * value.
 */
using Microsoft.Extensions.Logging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using System.Text;
using System.Text.Json;

namespace MappingTools.Services
{
    public class ProfileService(ILogger<ProfileService> logger, ISettingsService settingsService) : IProfileService
    {
        private readonly ILogger<ProfileService> _logger = logger;
        private readonly ISettingsService _settingsService = settingsService;
        private readonly string _rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools");
        private readonly string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools", "profiles.json");
        /// <summary>
        /// Shared cache of loaded profiles. An empty list means "not loaded yet", so if the file is
        /// missing, blank or holds an empty list, every lookup reads the file again.
        /// </summary>
        private List<Profile> _cachedProfiles = [];

        /// <summary>
        /// Builds an unsaved profile with a new id and a single rule spanning 0 to 100000. That
        /// rule is flagged as both IsMin and IsMax, so it also catches values that fall outside its
        /// range on either side.
        /// </summary>
        public Profile Create(string name)
        {
            return new()
            {
                Id = Guid.NewGuid(),
                Name = name,
                Created = DateTimeOffset.UtcNow,
                LastUpdate = DateTimeOffset.UtcNow,
                Rules =
                {
                    new ProfileRule
                    {
                        Order = 0,
                        LowerValue = 0,
                        UpperValue = 100000,
                        IsMin = true,
                        IsMax = true,
                        BackgroundColor = "#FFFF0000"
                    }
                }
            };
        }

        public Profile GetDefault()
        {
            return GetDefaultProfile();
        }

        /// <summary>
        /// Reads all profiles from disk. When the file does not exist, it writes a file holding
        /// only the default profile and returns that profile. A file that exists but is blank
        /// returns an empty list and is not rewritten.
        /// </summary>
        public async Task<List<Profile>> GetAsync()
        {
            var list = new List<Profile>();

            if (File.Exists(_filePath))
            {
                var content = await File.ReadAllTextAsync(_filePath);

                if (!string.IsNullOrWhiteSpace(content))
                {
                    list = JsonSerializer.Deserialize<List<Profile>>(content);
                }
            }
            else
            {
                var profile = GetDefaultProfile();

                list.Add(profile);

                var json = JsonSerializer.Serialize(list);

                await File.WriteAllTextAsync(_filePath, json, Encoding.UTF8);
            }

            // Each rule is given its owning profile through SetParent, both for deserialized
            // profiles and for the freshly built default.
            foreach (var p in list)
            {
                foreach (var r in p.Rules)
                {
                    r.SetParent(p);
                }
            }

            return list;
        }

        /// <summary>
        /// On first use it fills the cache through the async loader. Unlike the colour lookups, it
        /// returns null when no profile has the id and uses no fallback.
        /// </summary>
        public async Task<Profile?> GetAsync(Guid profileId)
        {
            if(_cachedProfiles.Count == 0)
            {
                _cachedProfiles = await GetAsync();
            }

            return _cachedProfiles.FirstOrDefault(c => c.Id == profileId);
        }

        public async Task<bool> SaveAsync(List<Profile> profiles)
        {
            // A null or empty list is refused, so this method can never write an empty profile
            // file.
            if (profiles is null || profiles.Count == 0)
            {
                return false;
            }
            try
            {
                var json = JsonSerializer.Serialize(profiles);

                await File.WriteAllTextAsync(_filePath, json, Encoding.UTF8);

                // The cache is rebuilt from the file just written rather than from the caller's
                // list. The cached objects are therefore new instances whose rules have had
                // SetParent called.
                _cachedProfiles = GetProfiles();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Fehler beim Speichern der Profile");
                return false;
            }       

            return true;
        }

        /// <summary>
        /// The settings key is built from the category and geoValue, and its default id is the same
        /// as the default profile's id.
        /// </summary>
        public string GetColorForValueZrm(int geoValue, double value)
        {
            if(_cachedProfiles.Count == 0)
            {
                _cachedProfiles = GetProfiles();
            }

            var profileId = _settingsService.Get<Guid>($"Profile_Zrm_{geoValue}", Guid.Parse("{63CA9886-87C9-473B-8DEB-51F14B390AE1}"));

            // An unknown or stale profile id falls back to the first cached profile, or to the
            // default profile when the cache is still empty after loading, for example when the
            // file is missing, blank or holds an empty list.
            var profile = _cachedProfiles.FirstOrDefault(c => c.Id == profileId) ?? _cachedProfiles.FirstOrDefault() ?? GetDefaultProfile();
            // Rules are checked in list order, not by their Order value, using LowerValue <= value
            // < UpperValue. With the default profile, 50 matches the rule from 50 to 100, and 0
            // matches the rule from 0 to 1.
            var rule = profile.Rules.FirstOrDefault(x => value >= x.LowerValue && value < x.UpperValue);

            // This handles values that no rule range holds. With the default profile, -3 gets the
            // IsMin rule and 100000 gets the IsMax rule. A NaN value fails every comparison,
            // including <= 0, so it gets the IsMax rule.
            rule ??= value <= 0
                    ? profile.Rules.FirstOrDefault(x => x.IsMin)
                    : profile.Rules.FirstOrDefault(x => x.IsMax);

            // If no rule matches and none carries the needed flag, a fixed fallback colour string
            // is returned.
            return rule?.BackgroundColor ?? "#00000000";
        }

        /// <summary>
        /// Same lookup as the settings-based overload, except the caller supplies the profile id
        /// directly.
        /// </summary>
        public string GetColorForValueZrm(int geoValue, double value, Guid profileId)
        {
            if (_cachedProfiles.Count == 0)
            {
                _cachedProfiles = GetProfiles();
            }

            var profile = _cachedProfiles.FirstOrDefault(c => c.Id == profileId) ?? _cachedProfiles.FirstOrDefault() ?? GetDefaultProfile();
            var rule = profile.Rules.FirstOrDefault(x => value >= x.LowerValue && value < x.UpperValue);

            rule ??= value <= 0
                    ? profile.Rules.FirstOrDefault(x => x.IsMin)
                    : profile.Rules.FirstOrDefault(x => x.IsMax);

            return rule?.BackgroundColor ?? "#00000000";
        }

        public string GetColorForValueZrs(int geoValue, double value)
        {
            if(_cachedProfiles.Count == 0)
            {
                _cachedProfiles = GetProfiles();
            }

            // Uses a separate settings key family, so each geoValue can have its own profile in
            // this category.
            var profileId = _settingsService.Get<Guid>($"Profile_Zrs_{geoValue}", Guid.Parse("{63CA9886-87C9-473B-8DEB-51F14B390AE1}"));

            var profile = _cachedProfiles.FirstOrDefault(c => c.Id == profileId) ?? _cachedProfiles.FirstOrDefault() ?? GetDefaultProfile();
            var rule = profile.Rules.FirstOrDefault(x => value >= x.LowerValue && value < x.UpperValue);

            rule ??= value <= 0
                    ? profile.Rules.FirstOrDefault(x => x.IsMin)
                    : profile.Rules.FirstOrDefault(x => x.IsMax);

            return rule?.BackgroundColor ?? "#00000000";
        }

        /// <summary>
        /// Caller-supplied profile id. The fallback and rule selection are the same as in the other
        /// lookups.
        /// </summary>
        public string GetColorForValueZrs(int geoValue, double value, Guid profileId)
        {
            if (_cachedProfiles.Count == 0)
            {
                _cachedProfiles = GetProfiles();
            }

            var profile = _cachedProfiles.FirstOrDefault(c => c.Id == profileId) ?? _cachedProfiles.FirstOrDefault() ?? GetDefaultProfile();
            var rule = profile.Rules.FirstOrDefault(x => value >= x.LowerValue && value < x.UpperValue);

            rule ??= value <= 0
                    ? profile.Rules.FirstOrDefault(x => x.IsMin)
                    : profile.Rules.FirstOrDefault(x => x.IsMax);

            return rule?.BackgroundColor ?? "#00000000";
        }

        /// <summary>
        /// Uses one settings key that does not depend on geoValue.
        /// </summary>
        public string GetColorForValueZdr(double value)
        {
            if(_cachedProfiles.Count == 0)
            {
                _cachedProfiles = GetProfiles();
            }

            var profileId = _settingsService.Get<Guid>("Profile_Zdr", Guid.Parse("{63CA9886-87C9-473B-8DEB-51F14B390AE1}"));

            var profile = _cachedProfiles.FirstOrDefault(c => c.Id == profileId) ?? _cachedProfiles.FirstOrDefault() ?? GetDefaultProfile();
            var rule = profile.Rules.FirstOrDefault(x => value >= x.LowerValue && value < x.UpperValue);

            rule ??= value <= 0
                    ? profile.Rules.FirstOrDefault(x => x.IsMin)
                    : profile.Rules.FirstOrDefault(x => x.IsMax);

            return rule?.BackgroundColor ?? "#00000000";
        }

        /// <summary>
        /// Builds a new instance on each call, with fresh timestamps. Its fixed id matches the
        /// default passed to every settings lookup. Its rule ranges join end to end from 0 up to
        /// 100000, so every value in that span matches exactly one rule.
        /// </summary>
        private Profile GetDefaultProfile()
        {
            return new()
            {
                Id = Guid.Parse("{63CA9886-87C9-473B-8DEB-51F14B390AE1}"),
                Name = "Standard",
                Created = DateTimeOffset.UtcNow,
                LastUpdate = DateTimeOffset.UtcNow,
                Rules =
                {
                    new ProfileRule
                    {
                        Order = 0,
                        LowerValue = 0,
                        UpperValue = 1,
                        IsMin = true,
                        BackgroundColor = "#FFFF0000"
                    },
                    new ProfileRule
                    {
                        Order = 1,
                        LowerValue = 1,
                        UpperValue = 50,
                        BackgroundColor = "#FFFF8080",
                    },
                    new ProfileRule
                    {
                        Order = 2,
                        LowerValue = 50,
                        UpperValue = 100,
                        BackgroundColor = "#FF7C92FF"
                    },
                    new ProfileRule
                    {
                        Order = 3,
                        LowerValue = 100,
                        UpperValue = 150,
                        BackgroundColor = "#FF4F5BFF"
                    },
                    new ProfileRule
                    {
                        Order = 4,
                        LowerValue = 150,
                        UpperValue = 200,
                        BackgroundColor = "#FFA1FFC3"
                    },
                    new ProfileRule
                    {
                        Order = 5,
                        LowerValue = 200,
                        UpperValue = 250,
                        BackgroundColor = "#FF1A9C3B"
                    },
                    new ProfileRule
                    {
                        Order = 6,
                        LowerValue = 250,
                        UpperValue = 100000,
                        IsMax = true,
                        BackgroundColor = "#6901FF01"
                    }
                }
            };
        }

        /// <summary>
        /// Synchronous reader used by the colour lookups and SaveAsync. Unlike GetAsync, it never
        /// creates the file. It returns an empty list when the file is missing or blank.
        /// </summary>
        public List<Profile> GetProfiles()
        {
            var list = new List<Profile>();

            if (File.Exists(_filePath))
            {
                var content = File.ReadAllText(_filePath);

                if (!string.IsNullOrWhiteSpace(content))
                {
                    list = JsonSerializer.Deserialize<List<Profile>>(content);
                }
            }


            foreach (var p in list)
            {
                foreach (var r in p.Rules)
                {
                    r.SetParent(p);
                }
            }

            return list;
        }
    }
}

using System;
using System.IO;
using System.Text.Json;
using WinFormsTurbulence_test;

// Manages loading and saving of application settings.
public static class SettingsService
{
    // Persisted configuration instance built from disk
    public static TurbulenceConfig Config { get; private set; } = new TurbulenceConfig();

    // Live working settings (session-only, from legacy/dev usage)
    private static TurbulenceSettings _liveWorking;
    private static bool _useLiveWorking = false; // session-only, true after legacy fallback
    // Current effective aircraft key (what SimConnect last reported)
    private static string? _currentAircraftKey;

    // Fired whenever the effective TurbulenceSettings change
    public static event Action SettingsChanged;

    /// <summary>
    /// In live mode this returns the session copy, otherwise the stored profile instance itself, so
    /// mutating the result changes the profile without saving it.
    /// </summary>
    public static TurbulenceSettings Current
    {
        // This getter can write to disk, because EnsureAndGetDefault saves when Default is
        // missing.
        get
        {
            // If using live working settings for legacy aircraft...
            if (_useLiveWorking && _liveWorking != null)
                return _liveWorking;

            // Otherwise, map from JSON only for the active profile
            if (Config.Profiles.TryGetValue(Config.ActiveProfile, out var profile)) return profile;

            // If not found (should NEVER happen), force Default as a last resort
            return EnsureAndGetDefault();
        }
    }

    /// <summary>
    /// A missing file keeps the in-memory Config, and an unreadable or invalid file is replaced by
    /// fresh defaults that are not saved here, after it is logged and copied to settings.json.bad.
    /// </summary>
    public static void Load()
    {
        AppDataService.EnsureAppDataDir();
        if (File.Exists(AppDataService.SettingsFilePath))
        {
            try
            {
                string json = File.ReadAllText(AppDataService.SettingsFilePath);
                // Reading is case-insensitive, while Save writes the property names unchanged.
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                // A JSON null literal deserializes to null, hence the fallback.
                Config = JsonSerializer.Deserialize<TurbulenceConfig>(json, opts) ?? new TurbulenceConfig();
            }
            catch (Exception ex)
            {
                // Kept as settings.json.bad, because the next Save replaces settings.json. A file that
                // cannot be read may not copy either, and then Load goes on with the defaults alone.
                LoggingService.DebugAddLog($"[Settings] settings.json could not be read, kept as settings.json.bad: {ex.Message}");
                try { File.Copy(AppDataService.SettingsFilePath, AppDataService.SettingsFilePath + ".bad", true); }
                catch (Exception) { }
                Config = new TurbulenceConfig();
            }
        }

        // Guarantee a Default profile exists
        EnsureAndGetDefault();

        // Set default ActiveProfile to "Default" if missing (as a defensive fallback)
        if (string.IsNullOrEmpty(Config.ActiveProfile) || !Config.Profiles.ContainsKey(Config.ActiveProfile))
            Config.ActiveProfile = "Default";

        // Always use mapped profile for 'Current' after load
        _useLiveWorking = false;

        RaiseSettingsChanged();
    }

    /// <summary>
    /// Saves only when Default was missing. Returns the stored instance, so callers that need an
    /// independent copy Clone it.
    /// </summary>
    private static TurbulenceSettings EnsureAndGetDefault()
    {
        // If Default doesn't exist, auto-create and persist it
        if (!Config.Profiles.TryGetValue("Default", out var defaultProfile))
        {
            defaultProfile = new TurbulenceSettings();
            Config.Profiles["Default"] = defaultProfile;
            if (string.IsNullOrEmpty(Config.ActiveProfile))
                Config.ActiveProfile = "Default";
            Save();
        }
        return defaultProfile;
    }

    /// <summary>
    /// Copies only the three percentages. A property added to TurbulenceSettings must be added
    /// here, or copies reset it to its initializer.
    /// </summary>
    private static TurbulenceSettings Clone(TurbulenceSettings s)
    {
        return new TurbulenceSettings
        {
            CloudMasterIntensityPercent = s.CloudMasterIntensityPercent,
            CatMasterIntensityPercent = s.CatMasterIntensityPercent,
            LlwsMasterIntensityPercent = s.LlwsMasterIntensityPercent,
        };
    }

    private static void RaiseSettingsChanged()
    {
        SettingsChanged?.Invoke();
    }

    public static void Save()
    {
        AppDataService.EnsureAppDataDir();
        string json = JsonSerializer.Serialize(Config, new JsonSerializerOptions { WriteIndented = true });

        // Atomic write: write to temp, then replace
        string tempPath = AppDataService.SettingsFilePath + ".tmp";
        File.WriteAllText(tempPath, json);
        // File.Move without the overwrite flag throws when the target exists, hence the Delete
        // first.
        if (File.Exists(AppDataService.SettingsFilePath))
            File.Delete(AppDataService.SettingsFilePath);
        File.Move(tempPath, AppDataService.SettingsFilePath);
    }

    // Update currently active settings. If live working (legacy/unmapped), updates that only.
    public static void Update(Action<TurbulenceSettings> mutate)
    {
        // Live-mode edits stay in memory and are never saved.
        if (_useLiveWorking)
        {
            if (_liveWorking == null)
                _liveWorking = Clone(EnsureAndGetDefault());
            mutate(_liveWorking);
            RaiseSettingsChanged();
            return;
        }

        // An active name that no longer exists falls back to Default.
        if (!Config.Profiles.TryGetValue(Config.ActiveProfile, out var profile))
        {
            profile = EnsureAndGetDefault();
            Config.ActiveProfile = "Default";
        }
        mutate(profile);
        Config.Profiles[Config.ActiveProfile] = profile;
        Save();
        RaiseSettingsChanged();
    }

    // Switch to an existing profile, or create a new one if missing
    public static void SwitchProfile(string profileName, bool createIfMissing = false)
    {
        if (createIfMissing && !Config.Profiles.ContainsKey(profileName))
            Config.Profiles[profileName] = new TurbulenceSettings();

        // An unknown name without createIfMissing is ignored: nothing is saved and no event is
        // raised.
        if (!Config.Profiles.ContainsKey(profileName))
            return;

        Config.ActiveProfile = profileName;
        _useLiveWorking = false;
        Save();
        RaiseSettingsChanged();
    }

    // Ensure a profile by name exists and is selectable in the UI
    public static void EnsureProfileExists(string name)
    {
        // In memory only, with no save and no event, until the next Save.
        if (!Config.Profiles.ContainsKey(name))
            Config.Profiles[name] = new TurbulenceSettings();
    }

    // Manual mapping support (persisted)
    public static void MapAircraftToProfile(string aircraftKey, string profileName)
    {
        // Overwrites any earlier mapping and does not check that the profile exists.
        Config.AircraftProfileMap[aircraftKey] = profileName;
        Save();
    }

    public static bool TryGetProfileForAircraft(string aircraftKey, out string profileName)
    {
        return Config.AircraftProfileMap.TryGetValue(aircraftKey, out profileName);
    }

    // Central function to build the mapping key from SimConnect values.
    public static string BuildMappingKey(string title, string model, string type, string tail)
    {
        // Keys built under one mode do not match map entries built under another. Null becomes
        // empty because Dictionary rejects null keys.
        switch (Config.MappingMode)
        {
            case MappingKeyMode.Model:
                return model ?? string.Empty;
            case MappingKeyMode.Type:
                return type ?? string.Empty;
            case MappingKeyMode.Registration:
                return tail ?? string.Empty;
            case MappingKeyMode.Title:
            default:
                return title ?? string.Empty;
        }
    }

    // Called with current title/model/type/tail
    public static void OnAircraftContextChanged(string title, string model, string type, string tail)
    {
        // Build the key according to MappingMode
        string key = BuildMappingKey(title, model, type, tail);

        _currentAircraftKey = key;

        // A mapping whose profile was removed is treated as unmapped.
        if (Config.AircraftProfileMap.TryGetValue(key, out var mapped) &&
            Config.Profiles.ContainsKey(mapped))
        {
            _useLiveWorking = false;

            // A name differing only in case does not switch profiles.
            if (!string.Equals(Config.ActiveProfile, mapped, StringComparison.OrdinalIgnoreCase))
                SwitchProfile(mapped, createIfMissing: true);
            else
                RaiseSettingsChanged();
        }
        else
        {
            // Each unmapped aircraft gets a fresh copy of Default, discarding earlier live edits.
            // ActiveProfile is unchanged and nothing is saved.
            _liveWorking = Clone(EnsureAndGetDefault());
            _useLiveWorking = true;
            RaiseSettingsChanged();
        }
    }

    // Save current editor settings into the profile for current aircraft, optionally switching active profile.
    // Returns the resolved profile name.
    public static string SaveActiveSettingsToAircraft(string title, string model, string type, string tail, bool switchActive)
    {
        // Use the central key function
        string key = BuildMappingKey(title, model, type, tail);

        // Any existing profile with this name, including Default, is overwritten.
        string profileName = key; // profile name is currently the mapped key
        // Snapshot taken first, because Current changes source once ActiveProfile is reassigned.
        var curr = Clone(Current);
        Config.Profiles[profileName] = Clone(curr);
        Config.AircraftProfileMap[key] = profileName;
        if (switchActive)
        {
            Config.ActiveProfile = profileName;
            _useLiveWorking = false;
        }

        // Refreshes whichever source Current reads, so it shows the same values after saving.
        if (_useLiveWorking)
            _liveWorking = Clone(curr);
        else
            Config.Profiles[Config.ActiveProfile] = Clone(curr);

        Save();
        RaiseSettingsChanged();
        return profileName;
    }

    public static void SaveCurrentIntoDefault()
    {
        // When Current is the live copy, this makes live edits persistent.
        Config.Profiles["Default"] = Clone(Current);
        if (string.IsNullOrEmpty(Config.ActiveProfile))
            Config.ActiveProfile = "Default";
        Save();
        RaiseSettingsChanged();
    }

    // Display name of the active profile
    public static string GetActiveProfileDisplayName()
    {
        // The fallback applies to display only, and Config is left unchanged.
        var name = string.IsNullOrWhiteSpace(Config.ActiveProfile) ? "Default" : Config.ActiveProfile;
        if (_useLiveWorking && _liveWorking != null)
            return name + " (Live/Unmapped)";
        return name;
    }
}

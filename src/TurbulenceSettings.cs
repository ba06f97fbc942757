/*
 * Holds each profile's three intensity percentages, plus the config saved as JSON that names the
 * active profile, maps aircraft keys to profile names and picks which aircraft value forms the
 * key.
 */
using System.Collections.Generic;

public sealed class TurbulenceSettings
{
    public int CloudMasterIntensityPercent { get; set; } = 50;
    public int CatMasterIntensityPercent { get; set; } = 50;
    public int LlwsMasterIntensityPercent { get; set; } = 50;
}

public sealed class TurbulenceConfig
{
    /// <summary>
    /// Load resets this to Default when it is empty or missing from Profiles.
    /// </summary>
    public string ActiveProfile { get; set; } = "Default";
    public Dictionary<string, TurbulenceSettings> Profiles { get; set; } =
        new() { ["Default"] = new TurbulenceSettings() };
    public Dictionary<string, string> AircraftProfileMap { get; set; } = new();
    public bool AutoSwitchProfiles { get; set; } = true;

    // How aircraft/profile mapping is performed
    public MappingKeyMode MappingMode { get; set; }
}

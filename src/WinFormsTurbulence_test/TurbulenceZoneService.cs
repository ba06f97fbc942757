/*
 * Downloads turbulence advisories from three aviation weather feeds, turns each into a polygon
 * with a flight-level band, a severity and a hazard label, and answers whether an aircraft
 * position lies inside any of them. All three refreshes write into one shared zone list. The
 * AIRMET refresh replaces that list outright, while the international and US SIGMET refreshes each
 * swap out only the zones they added last time. So running the AIRMET refresh after them drops the
 * SIGMET zones until those refresh again. Lookups scan the list with a flight-level check followed
 * by a ray-casting polygon test, and each refresh reports counts through optional callbacks and
 * logs failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace WinFormsTurbulence_test
{
    public class TurbulenceZoneService
    {
        /// <summary>
        /// Status callbacks get a readable count after a successful refresh and are never called
        /// when a refresh fails; this one counts TURB-HI plus TURB-LO only.
        /// </summary>
        public Action<string>? OnZoneUpdateStatus;
        public Action<string>? OnIntZoneUpdateStatus;

        /// <summary>
        /// The US SIGMET callback also fires with a zero count when that feed returns an empty
        /// body.
        /// </summary>
        public Action<string>? OnSIGZoneUpdateStatus;
        public Action<string>? OnLLWSZoneUpdateStatus;

        /// <summary>
        /// Read once at type load; when the variable is unset, the public aviation weather service
        /// is used.
        /// </summary>
        private static readonly string WeatherBaseUrl = Environment.GetEnvironmentVariable("TURBULENCE_WEATHER_URL") ?? "https://aviationweather.gov";

        /// <summary>
        /// One client instance is shared by all three refreshes of this service.
        /// </summary>
        private readonly HttpClient _httpClient = new();
        /// <summary>
        /// The live list that lookups scan: AIRMET zones first, then whatever SIGMET zones were
        /// added since the last AIRMET refresh.
        /// </summary>
        private List<TurbulenceZone> _zones = new();
        // The zones each SIGMET refresh last added, replaced by its next refresh.
        private List<TurbulenceZone> _intZones = new();
        /// <summary>
        /// Same role as _intZones, for the US SIGMET refresh, so the two SIGMET feeds never remove
        /// each other's zones.
        /// </summary>
        private List<TurbulenceZone> _usSigmetZones = new();
        /// <summary>
        /// UTC time of the latest successful refresh of any feed; it stays MinValue until one
        /// succeeds.
        /// </summary>
        private DateTime _lastUpdated = DateTime.MinValue;

        /// <summary>
        /// Fetch TURB‑LO, TURB‑HI and LLWS zones from aviationweather.gov.
        /// </summary>
        public async Task RefreshZonesAsync()
        {
            // Fields are written only after the whole response has parsed, so any exception,
            // including one from a malformed coordinate, leaves the previous zones in place.
            try
            {
                var url = $"{WeatherBaseUrl}/api/data/gairmet?type=tango&format=json";
                var json = await _httpClient.GetStringAsync(url);

                using var doc = JsonDocument.Parse(json);
                var tmp = new List<TurbulenceZone>();

                // The root must be a JSON array; any other root throws here, and the catch below
                // logs it.
                foreach (var item in doc.RootElement.EnumerateArray())
                {
                    // only TURB-HI, TURB-LO, or LLWS
                    if (!item.TryGetProperty("hazard", out var hazEl) ||
                        hazEl.ValueKind != JsonValueKind.String)
                        continue;

                    // Uppercasing makes the hazard filter and later comparisons ignore case. A
                    // null string becomes empty and is skipped.
                    var haz = hazEl.GetString()?.ToUpperInvariant() ?? "";
                    if (haz != "TURB-HI" && haz != "TURB-LO" && haz != "LLWS")
                        continue;

                    // parse polygon
                    if (!item.TryGetProperty("coords", out var coordsEl)
                        || coordsEl.ValueKind != JsonValueKind.Array)
                        continue;

                    var poly = new List<(double Lat, double Lon)>();
                    foreach (var pt in coordsEl.EnumerateArray())
                    {
                        if (pt.TryGetProperty("lat", out var latEl) &&
                            pt.TryGetProperty("lon", out var lonEl))
                        {
                            // Coordinates may come as numbers or numeric strings. Strings are
                            // parsed with the invariant culture, so a decimal point reads
                            // correctly under any system locale. A non-numeric string throws and
                            // abandons the whole refresh, while a point lacking lat or lon is
                            // simply dropped.
                            double lat = latEl.ValueKind == JsonValueKind.String
                                ? double.Parse(latEl.GetString() ?? "0", CultureInfo.InvariantCulture)
                                : latEl.GetDouble();
                            double lon = lonEl.ValueKind == JsonValueKind.String
                                ? double.Parse(lonEl.GetString() ?? "0", CultureInfo.InvariantCulture)
                                : lonEl.GetDouble();
                            poly.Add((lat, lon));
                        }
                    }
                    // Fewer than three usable points cannot enclose an area, so the item is
                    // skipped.
                    if (poly.Count < 3) continue;

                    // parse altitudes
                    int min = 0, max = 60;
                    // Defaults are surface to FL060. Base and top are in feet, and integer
                    // division by 100 turns them into flight levels, so 12000 and 12050 both
                    // become FL120. SFC maps to 0, and any other unparsable string keeps the
                    // default.
                    if (haz != "LLWS")
                    {
                        if (item.TryGetProperty("base", out var baseEl))
                        {
                            if (baseEl.ValueKind == JsonValueKind.Number)
                                min = baseEl.GetInt32() / 100;
                            else if (baseEl.ValueKind == JsonValueKind.String)
                            {
                                var s = baseEl.GetString()?.ToUpper() ?? "";
                                if (s == "SFC") min = 0;
                                else if (int.TryParse(s, out var fl)) min = fl / 100;
                            }
                        }
                        if (item.TryGetProperty("top", out var topEl))
                        {
                            if (topEl.ValueKind == JsonValueKind.Number)
                                max = topEl.GetInt32() / 100;
                            else if (topEl.ValueKind == JsonValueKind.String
                                     && int.TryParse(topEl.GetString(), out var fl))
                                max = fl / 100;
                        }
                    }
                    else
                    {
                        // LLWS always low-level warning
                        min = 0; max = 60;
                    }

                    // severity
                    string sev = "MOD";
                    // A non-blank severity string is uppercased and kept; a missing, non-string or
                    // blank value leaves MOD.
                    if (haz != "LLWS" &&
                        item.TryGetProperty("severity", out var sevEl) &&
                        sevEl.ValueKind == JsonValueKind.String)
                    {
                        var s = sevEl.GetString()?.ToUpper();
                        if (!string.IsNullOrWhiteSpace(s)) sev = s;
                    }
                    // LLWS items always get this label and the fixed surface-to-FL060 band,
                    // whatever the item itself says.
                    if (haz == "LLWS") sev = "LLWS";

                    tmp.Add(new TurbulenceZone
                    {
                        Polygon = poly,
                        MinFlightLevel = min,
                        MaxFlightLevel = max,
                        Severity = sev,
                        Hazard = haz
                    });
                }

                // set zones
                _zones = tmp;
                // Replacing the list drops any SIGMET zones the other refreshes had added, while
                // their tracking lists still hold them. The next SIGMET refresh then removes
                // nothing and simply adds its fresh set.
                _lastUpdated = DateTime.UtcNow;

                // counts
                var lowCount = tmp.Count(z => z.Hazard.Equals("LLWS", StringComparison.OrdinalIgnoreCase));
                var hiCount = tmp.Count(z => z.Hazard.Equals("TURB-HI", StringComparison.OrdinalIgnoreCase));
                var loCount = tmp.Count(z => z.Hazard.Equals("TURB-LO", StringComparison.OrdinalIgnoreCase));
                // Only TURB-HI and TURB-LO go into the AIRMET status count; LLWS is reported
                // separately, though all three kinds stay in the zone list.
                var sgCount = hiCount + loCount;

                LoggingService.DebugAddLog($"[TurbulenceZoneService] Loaded {tmp.Count} turbulence zones (including LLWS)."); 
                OnZoneUpdateStatus?.Invoke($"Turbulence AIRMET Zones: {sgCount}");
                OnLLWSZoneUpdateStatus?.Invoke($"LLWS Zones: {lowCount}");
            }
            catch (Exception ex)
            {
                // Failure leaves _zones and _lastUpdated untouched and fires no status callback.
                LoggingService.DebugAddLog($"[Zone Error] Failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Parses international SIGMETs the same way with these differences: no hazard filter, a
        /// default top of FL600, severity taken from the qualifier field, the hazard kept as sent,
        /// and the raw bulletin text stored.
        /// </summary>
        public async Task RefreshInternationalZonesAsync()
        {
            try
            {
                var isigmetUrl = $"{WeatherBaseUrl}/api/data/isigmet?format=json&hazard=turb";
                string json = await _httpClient.GetStringAsync(isigmetUrl);

                using var doc = JsonDocument.Parse(json);

                // Temporary list to build proposed zones
                var proposedZones = new List<TurbulenceZone>();

                foreach (var item in doc.RootElement.EnumerateArray())
                {
                    // Items without a coords array are skipped.
                    if (!item.TryGetProperty("coords", out var coordsElement) || coordsElement.ValueKind != JsonValueKind.Array)
                        continue;

                    var polygon = new List<(double Lat, double Lon)>();
                    foreach (var point in coordsElement.EnumerateArray())
                    {
                        if (point.TryGetProperty("lat", out var latEl) &&
                            point.TryGetProperty("lon", out var lonEl))
                        {
                            double lat = latEl.ValueKind == JsonValueKind.String ? double.Parse(latEl.GetString() ?? "0", CultureInfo.InvariantCulture) : latEl.GetDouble();
                            double lon = lonEl.ValueKind == JsonValueKind.String ? double.Parse(lonEl.GetString() ?? "0", CultureInfo.InvariantCulture) : lonEl.GetDouble();

                            polygon.Add((lat, lon));
                        }
                    }

                    if (polygon.Count >= 3)
                    {
                        int minAlt = 0;
                        // With no top given, the zone spans surface to FL600.
                        int maxAlt = 600;
                        string severity = "MOD"; // Because not all sigmets send out severity. Planes would turn off if a SIGMET was IN the turbulence.
                        string hazard = "TURB"; // Because not all sigmets send out hazards. Planes would turn off if a SIGMET was IN the turbulence.
                        string rawSigmet = "";

                        // Base altitude
                        if (item.TryGetProperty("base", out var baseVal))
                        {
                            // A numeric base of 25000 gives FL250 and a numeric string parses the
                            // same way. Anything else, such as SFC, keeps 0.
                            if (baseVal.ValueKind == JsonValueKind.Number)
                                minAlt = baseVal.GetInt32() / 100;
                            else if (baseVal.ValueKind == JsonValueKind.String && int.TryParse(baseVal.GetString(), out int baseInt))
                                minAlt = baseInt / 100;
                        }

                        // Top altitude
                        if (item.TryGetProperty("top", out var topVal))
                        {
                            if (topVal.ValueKind == JsonValueKind.Number)
                                maxAlt = topVal.GetInt32() / 100;
                            else if (topVal.ValueKind == JsonValueKind.String && int.TryParse(topVal.GetString(), out int topInt))
                                maxAlt = topInt / 100;
                        }

                        // Qualifier
                        if (item.TryGetProperty("qualifier", out var qualVal) && qualVal.ValueKind == JsonValueKind.String)
                            severity = qualVal.GetString()?.ToUpper() ?? "MOD";

                        // Hazard
                        if (item.TryGetProperty("hazard", out var hazardVal) && hazardVal.ValueKind == JsonValueKind.String)
                            hazard = hazardVal.GetString() ?? "TURB";

                        // Raw SIGMET string
                        if (item.TryGetProperty("rawSigmet", out var rawVal) && rawVal.ValueKind == JsonValueKind.String)
                            rawSigmet = rawVal.GetString() ?? "";

                        proposedZones.Add(new TurbulenceZone
                        {
                            Polygon = polygon,
                            MinFlightLevel = minAlt,
                            MaxFlightLevel = maxAlt,
                            RawSigmet = rawSigmet,
                            Severity = severity,
                            Hazard = hazard
                        });
                    }
                }

                // Add to the existing zones, in place of those this refresh added before.
                _zones.RemoveAll(_intZones.Contains);
                // The new set is stored so that the next refresh removes exactly these zones. The
                // RemoveAll above matches through List.Contains, so it relies on whatever equality
                // TurbulenceZone defines.
                _intZones = proposedZones;
                _zones.AddRange(proposedZones);
                _lastUpdated = DateTime.UtcNow; // Use the same last updated for whether zones expire or not. It involves both SIGMETS and AIRMETS.

                    
                LoggingService.DebugAddLog($"[TurbulenceZoneService] Loaded {proposedZones.Count} international SIGMET zones.");
                OnIntZoneUpdateStatus?.Invoke($"International Turbulence Zones: {proposedZones.Count}");

            }
            catch (Exception ex)
            {
                LoggingService.DebugAddLog($"[Zone Error] International zones failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Parses US SIGMETs: altitudes come from altitudeLo1 and altitudeHi1, severity is numeric,
        /// the hazard always stays TURB, and the raw text comes from rawAirSigmet.
        /// </summary>
        public async Task RefreshUSSigmetZonesAsync()
        {
            try
            {
                var airSigmetUrl = $"{WeatherBaseUrl}/api/data/airsigmet?format=json&hazard=turb"; // https://aviationweather.gov/data/api/#/isigmet
                string json = await _httpClient.GetStringAsync(airSigmetUrl);

                // An empty or [] body reports zero and returns before touching any field. The US
                // zones loaded earlier stay in the live list, and _lastUpdated is not changed.
                if (string.IsNullOrWhiteSpace(json) || json.Trim() == "[]")
                {
                    OnSIGZoneUpdateStatus?.Invoke("US Turb SIGMET Zones: 0");
                    return;
                }


                


                using var doc = JsonDocument.Parse(json);

                var proposedZones = new List<TurbulenceZone>();


                foreach (var item in doc.RootElement.EnumerateArray())
                {
                    if (item.TryGetProperty("coords", out var coords) && coords.ValueKind == JsonValueKind.Array)
                    {
                        var polygon = new List<(double Lat, double Lon)>();
                        foreach (var point in coords.EnumerateArray())
                        {
                            if (point.TryGetProperty("lat", out var latEl) &&
                                point.TryGetProperty("lon", out var lonEl))
                            {
                                double lat = latEl.ValueKind == JsonValueKind.String
                                           ? double.Parse(latEl.GetString() ?? "0", CultureInfo.InvariantCulture)
                                           : latEl.GetDouble();
                                double lon = lonEl.ValueKind == JsonValueKind.String
                                           ? double.Parse(lonEl.GetString() ?? "0", CultureInfo.InvariantCulture)
                                           : lonEl.GetDouble();

                                polygon.Add((lat, lon));
                            }
                        }


                        if (polygon.Count >= 3)
                        {
                            int minAlt = 0;
                            int maxAlt = 600;
                            string severity = "MOD"; // Because not all sigmets send out severity. Planes would turn off if a SIGMET was IN the turbulence.
                            string hazard = "TURB"; // Because not all sigmets send out hazards. Planes would turn off if a SIGMET was IN the turbulence.
                            string rawSigmet = "";

                            // Feet become flight levels as in the other feeds, so altitudeHi1 of
                            // 39000 gives FL390. Missing values leave the zone at surface to
                            // FL600.
                            if (item.TryGetProperty("altitudeLo1", out var loAlt))
                            {
                                if (loAlt.ValueKind == JsonValueKind.Number)
                                    minAlt = loAlt.GetInt32() / 100;
                                else if (loAlt.ValueKind == JsonValueKind.String && int.TryParse(loAlt.GetString(), out int loInt))
                                    minAlt = loInt / 100;
                            }

                            if (item.TryGetProperty("altitudeHi1", out var hiAlt))
                            {
                                if (hiAlt.ValueKind == JsonValueKind.Number)
                                    maxAlt = hiAlt.GetInt32() / 100;
                                else if (hiAlt.ValueKind == JsonValueKind.String && int.TryParse(hiAlt.GetString(), out int hiInt))
                                    maxAlt = hiInt / 100;
                            }

                            // Severity (custom logic)
                            if (item.TryGetProperty("severity", out var sevVal) &&
                                sevVal.ValueKind == JsonValueKind.Number)
                            {
                                // Only a numeric 5 maps to SEV. Any other number, such as 3, gives
                                // MOD, and a missing or string severity also keeps MOD.
                                int severityValue = sevVal.GetInt32();
                                severity = severityValue == 5 ? "SEV" : "MOD";
                            }

                            // Raw AIRSIGMET string
                            if (item.TryGetProperty("rawAirSigmet", out var rawVal) && rawVal.ValueKind == JsonValueKind.String)
                                rawSigmet = rawVal.GetString() ?? "";


                            proposedZones.Add(new TurbulenceZone
                            {
                                Polygon = polygon,
                                MinFlightLevel = minAlt,
                                MaxFlightLevel = maxAlt,
                                RawSigmet = rawSigmet,
                                Severity = severity,
                                Hazard = hazard
                            });
                        }
                    }
                }

                // Same swap as in the international refresh, but against this feed's own tracking
                // list.
                _zones.RemoveAll(_usSigmetZones.Contains);
                _usSigmetZones = proposedZones;
                _zones.AddRange(proposedZones);
                _lastUpdated = DateTime.UtcNow;
                LoggingService.DebugAddLog($"[TurbulenceZoneService] Loaded {proposedZones.Count} US turbulence SIGMET zones.");
                OnSIGZoneUpdateStatus?.Invoke($"US Turb SIGMET Zones: {proposedZones.Count}");
            }
            catch (JsonException jsonEx)
            {
                // Parse errors are logged apart from network and other failures; in both cases the
                // zones stay unchanged.
                LoggingService.DebugAddLog($"[Zone Error] Failed to parse US SIGMET turbulence - logging guessed values: {jsonEx.Message}");
            }
            catch (Exception ex)
            {
                LoggingService.DebugAddLog($"[Zone Error] US SIGMET turbulence failed: {ex.Message}");
            }
        }
        /// <summary>
        /// Returns true if the aircraft is inside any zone, and outputs the matched zone.
        /// </summary>
        public bool IsAircraftInTurbulence(double lat, double lon, double altitudeFeet, out TurbulenceZone? matchingZone)
        {
            // Dividing by 100.0 keeps the fraction, so 35050 ft becomes FL350.5. Both bounds are
            // inclusive, so an aircraft at exactly the top level still counts as inside.
            double aircraftFL = altitudeFeet / 100.0; // convert feet to FL

            // Returns the first match in list order. AIRMET zones always come before SIGMET zones
            // in the list, so they win over any overlapping SIGMET.
            foreach (var zone in _zones)
            {
                if (aircraftFL >= zone.MinFlightLevel &&
                    aircraftFL <= zone.MaxFlightLevel &&
                    IsPointInsidePolygon(lat, lon, zone.Polygon))
                {
                    matchingZone = zone;
                    return true;
                }
            }

            matchingZone = null;
            return false;
        }

        // Ray-casting algorithm to determine if point is in polygon
        private bool IsPointInsidePolygon(double lat, double lon, List<(double Lat, double Lon)> polygon)
        {
            int pointCount = polygon.Count;
            bool inside = false;

            // j trails i by one and starts at the last vertex, so every edge is tested once,
            // including the closing edge from the last point back to the first. Latitude serves as
            // y and longitude as x.
            for (int i = 0, j = pointCount - 1; i < pointCount; j = i++)
            {
                var (yi, xi) = polygon[i];
                var (yj, xj) = polygon[j];

                // An edge counts only if it straddles the point's latitude. Its longitude at that
                // latitude is then interpolated, and the edge is crossed when the point lies west
                // of it. Example: for the edge (0,10) to (10,10) and the point (5,5), the
                // latitudes straddle 5, the crossing longitude is 10, and 5 < 10, so the parity
                // flips.
                bool intersect = ((yi > lat) != (yj > lat)) &&
                                 (lon < (xj - xi) * (lat - yi) / (yj - yi + 0.0000001) + xi);

                if (intersect)
                    inside = !inside;
            }

            // An odd number of crossings means inside; a point lying exactly on an edge may come
            // out either way.
            return inside;
        }
        

        /// <summary>
        /// All three refreshes share this one timestamp.
        /// </summary>
        public DateTime GetLastUpdatedUtc() => _lastUpdated;

        /// <summary>
        /// Optionally, expose zones for visual overlay or debugging.
        /// </summary>
        public List<TurbulenceZone> GetZones() => _zones;
    }
}

/*
 * Talks to a licence server over HTTP and keeps one licence on disk. ActivateAsync and
 * DeactivateAsync post the key, user id and a hardware id built from two WMI queries. They read
 * the reply first as JSON through TryParseLicenseOk and, when that finds no success field, as a
 * bare word. SaveLicenseAsync writes the key and user id as JSON to the path AppDataService gives,
 * and LoadStoredLicense reads them back. Both use JsonOpts, so the saved property names match on
 * the way back in.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace WinFormsTurbulence_test
{
    public static partial class LicenseService
    {
        /// <summary>
        /// The environment variable, when set, replaces the built-in base address, and the activate
        /// and deactivate paths are appended to whichever one is used.
        /// </summary>
        private static readonly string BaseApiUrl = Environment.GetEnvironmentVariable("TURBULENCE_LICENSE_URL") ?? "https://api.licensing.example/api";
        private static string ActivateUrl => $"{BaseApiUrl}/activate";
        private static string DeactivateUrl => $"{BaseApiUrl}/deactivate";
        /// <summary>
        /// One client serves all requests. A reply slower than 15 seconds cancels the request, and
        /// ActivateAsync lets that surface to its caller as an exception.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(15)
        };

        /// <summary>
        /// Null properties are skipped when writing, so a null key or user id is left out of the
        /// saved file.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>
        /// Computed once during type initialisation, so every request sends the same value.
        /// </summary>
        private static readonly string Hwid = GetHardwareId();

        public static async Task<bool> ActivateAsync(string licenseKey, string userId)
        {
            var payload = new
            {
                licensekey = licenseKey,
                hwid = Hwid,
                userid = userId
            };

            using var resp = await Client.PostAsJsonAsync(ActivateUrl, payload, JsonOpts);
            var body = await resp.Content.ReadAsStringAsync();

            // A non-success status means failure, whatever the body says.
            if (!resp.IsSuccessStatusCode)
                return false;

            if (TryParseLicenseOk(body, out var ok))
                return ok;

            // Reached when the body is not JSON or holds no recognised success field. Only a body
            // that trims to VALID, in any case, counts here. For example, {"ok":false} also gives
            // false.
            return IsLegacyValid(body);
        }

        public static async Task<bool> DeactivateAsync(string licenseKey, string userId)
        {
            var payload = new
            {
                licensekey = licenseKey,
                hwid = Hwid,
                userid = userId
            };

            // Unlike activation, any exception here, including a timeout or no network, is turned
            // into false.
            try
            {
                using var resp = await Client.PostAsJsonAsync(DeactivateUrl, payload, JsonOpts);
                var body = await resp.Content.ReadAsStringAsync();

                if (!resp.IsSuccessStatusCode)
                    return false;

                if (TryParseLicenseOk(body, out var ok))
                    return ok;

                // Plain-text fallback: the body must trim to DEACTIVATED, ignoring case.
                return body.Trim().Equals("DEACTIVATED", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        public static async Task SaveLicenseAsync(string licenseKey, string userId)
        {
            AppDataService.EnsureAppDataDir();
            var payload = new PersistedLicense { Key = licenseKey, UserId = userId };
            var json = JsonSerializer.Serialize(payload, JsonOpts);
            using var writer = new System.IO.StreamWriter(AppDataService.LicenseFilePath, false, Encoding.UTF8);
            await writer.WriteAsync(json);
        }

        public static (string key, string UserId)? LoadStoredLicense()
        {
            if (!System.IO.File.Exists(AppDataService.LicenseFilePath))
                return null;

            try
            {
                var raw = System.IO.File.ReadAllText(AppDataService.LicenseFilePath, Encoding.UTF8);
                var trimmed = raw.TrimStart();
                // Only a JSON object is read; any other content gives null.
                if (trimmed.StartsWith("{"))
                {
                    var parsed = JsonSerializer.Deserialize<PersistedLicense>(raw, JsonOpts);
                    if (!string.IsNullOrWhiteSpace(parsed?.Key) && !string.IsNullOrWhiteSpace(parsed?.UserId))
                        return (parsed.Key, parsed.UserId);
                    // Fall back to a key-only entry if fields are missing.
                    var asDict = JsonSerializer.Deserialize<Dictionary<string, string>>(raw, JsonOpts);
                    // Any non-string value in the object makes this dictionary deserialisation
                    // throw, which the catch below turns into null.
                    if (asDict != null && asDict.TryGetValue("key", out var keyOnly))
                        return (keyOnly, "");
                }
            }
            catch { /* Empty or invalid file. */ }

            return null;
        }

        public static string GetHardwareId()
        {
            string cpuId = GetCpuId();
            string diskId = GetPrimaryDiskSerial();

            string combined = $"{cpuId}-{diskId}";

            // With neither WMI query returning a row the id is UNKNOWN-UNKNOWN. Uppercasing makes
            // the id the same whatever letter case WMI reports.
            return combined.ToUpperInvariant();
        }

        private static string GetCpuId()
        {
            using var search = new ManagementObjectSearcher(
                "SELECT ProcessorId FROM Win32_Processor"
            );

            // Only the first processor is used; with none found the result is "UNKNOWN".
            foreach (ManagementObject cpu in search.Get())
            {
                return cpu["ProcessorId"]?.ToString() ?? "UNKNOWN";
            }

            return "UNKNOWN";
        }

        private static string GetPrimaryDiskSerial()
        {
            // The serial comes from the C: logical volume. It is UNKNOWN when no such drive is
            // found or the drive reports no serial.
            using var search = new ManagementObjectSearcher(
                "SELECT * FROM Win32_LogicalDisk WHERE DeviceID = 'C:'"
            );

            foreach (ManagementObject disk in search.Get())
            {
                return disk["VolumeSerialNumber"]?.ToString() ?? "UNKNOWN";
            }

            return "UNKNOWN";
        }

        /// <summary>
        /// Returns true only after setting ok to true, so a false result means no success marker
        /// was found, not an explicit refusal. Fields are checked in the order ok, status, result,
        /// message, and the first match wins. For example, {"status":"Activated"} matches the
        /// case-insensitive status list. Both endpoints share that list, so a deactivated status
        /// also counts as success for activation.
        /// </summary>
        private static bool TryParseLicenseOk(string responseBody, out bool ok)
        {
            ok = false;
            try
            {
                // A body that is not valid JSON, or whose root is not an object, throws here or in
                // TryGetProperty and ends in the catch.
                using var doc = JsonDocument.Parse(responseBody);
                var root = doc.RootElement;

                if (root.TryGetProperty("ok", out var okEl) && okEl.ValueKind == JsonValueKind.True)
                {
                    ok = true;
                    return true;
                }

                if (root.TryGetProperty("status", out var statusEl) && statusEl.ValueKind == JsonValueKind.String)
                {
                    var st = statusEl.GetString() ?? "";
                    if (st.Equals("valid", StringComparison.OrdinalIgnoreCase) ||
                        st.Equals("activated", StringComparison.OrdinalIgnoreCase) ||
                        st.Equals("deactivated", StringComparison.OrdinalIgnoreCase) ||
                        st.Equals("ok", StringComparison.OrdinalIgnoreCase))
                    {
                        ok = true;
                        return true;
                    }
                }

                if (root.TryGetProperty("result", out var resultEl) && resultEl.ValueKind == JsonValueKind.String)
                {
                    var r = resultEl.GetString() ?? "";
                    if (r.Equals("VALID", StringComparison.OrdinalIgnoreCase) ||
                        r.Equals("DEACTIVATED", StringComparison.OrdinalIgnoreCase))
                    {
                        ok = true;
                        return true;
                    }
                }

                if (root.TryGetProperty("message", out var msgEl) && msgEl.ValueKind == JsonValueKind.String)
                {
                    var m = msgEl.GetString() ?? "";
                    // The message field accepts VALID with surrounding whitespace, but DEACTIVATED
                    // only as an exact match, ignoring case.
                    if (IsLegacyValid(m) || m.Equals("DEACTIVATED", StringComparison.OrdinalIgnoreCase))
                    {
                        ok = true;
                        return true;
                    }
                }
            }
            catch { /* Not structured JSON; optional plain VALID. */ }

            return false;
        }

        private static bool IsLegacyValid(string s) =>
            s.Trim().Equals("VALID", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Shape of the saved file. The attributes fix the names key and userid, which the
        /// dictionary fallback in LoadStoredLicense also relies on.
        /// </summary>
        private class PersistedLicense
        {
            [JsonPropertyName("key")]
            public string? Key { get; set; }

            [JsonPropertyName("userid")]
            public string? UserId { get; set; }
        }
    }
}

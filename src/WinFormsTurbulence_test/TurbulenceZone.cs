/*
 * Data holder for one turbulence zone: a latitude/longitude outline, a flight-level band, the raw
 * source text, and severity and hazard labels, with severity defaulting to MOD.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace WinFormsTurbulence_test
{
    public class TurbulenceZone
    {

        public List<(double Lat, double Lon)> Polygon { get; set; } = new();

        public int MinFlightLevel { get; set; }

        public int MaxFlightLevel { get; set; }

        public string RawSigmet { get; set; } = string.Empty;


        public string Severity { get; set; } = "MOD"; // Default value

        public string Hazard { get; set; } = "";      // Default value
    }
}

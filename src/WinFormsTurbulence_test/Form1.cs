/*
 * Main window that keeps the turbulence zone feeds loaded and checks the simulator's user aircraft
 * against them. On load it reads settings, starts simTimer, loads the three feeds in order and
 * only then starts zoneTimer, which reloads them once they are past ZoneMaxAge. Every second
 * simTimer either connects to SimConnect or pumps its messages, so all SimConnect handlers run on
 * the UI thread and set labels directly. Each aircraft report refreshes the labels, may switch
 * profile, and logs entering or leaving a zone.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using MSFSTurbulenceInjector;
using WinFormsTurbulence_test.Services;

namespace WinFormsTurbulence_test
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// zoneTimer ticks every minute but reloads only past this age: with a last update 29
        /// minutes ago a tick returns at once, and with one 31 minutes ago it reloads.
        /// </summary>
        private static readonly TimeSpan ZoneMaxAge = TimeSpan.FromMinutes(30);

        private readonly TurbulenceZoneService _zoneService = new TurbulenceZoneService();

        private enum Definitions { UserAircraft }
        private enum Requests { UserAircraft }

        /// <summary>
        /// Filled by SimConnect in the order the datums are added in Connect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        private struct AircraftData
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Title;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string AtcModel;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string AtcType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string AtcId;
            public double Latitude;
            public double Longitude;
            public double AltitudeFeet;
        }

        private SimConnect? _simConnect;
        private TurbulenceZone? _currentZone;

        /// <summary>
        /// The aircraft SimConnect last reported, in the order SettingsService.BuildMappingKey takes.
        /// </summary>
        public (string Title, string Model, string Type, string Tail) LatestIdentity { get; private set; } = ("", "", "", "");

        public Form1()
        {
            InitializeComponent();
            _zoneService.OnZoneUpdateStatus = s => lblZones.Text = s;
            _zoneService.OnIntZoneUpdateStatus = s => lblIntZones.Text = s;
            _zoneService.OnSIGZoneUpdateStatus = s => lblSigZones.Text = s;
            _zoneService.OnLLWSZoneUpdateStatus = s => lblLlwsZones.Text = s;
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            SettingsService.Load();
            lblProfile.Text = SettingsService.GetActiveProfileDisplayName();
            SettingsService.SettingsChanged += SettingsService_SettingsChanged;
            simTimer.Start();

            // Awaiting lets the window show while the feeds load; zoneTimer starts only
            // afterwards, so its first age check sees the fresh load.
            await LoadZonesAsync();
            zoneTimer.Start();
            await UpdaterService.CheckForUpdateAsync(showNoUpdateMessage: false);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // SettingsChanged is a static event, so without this the closed form would stay
            // subscribed and would still be called.
            SettingsService.SettingsChanged -= SettingsService_SettingsChanged;
            _simConnect?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// BeginInvoke needs a window handle, so a change raised before the handle exists, or after
        /// it is destroyed, is dropped rather than throwing.
        /// </summary>
        private void SettingsService_SettingsChanged()
        {
            // Marshal to UI thread if needed
            if (IsHandleCreated)
                BeginInvoke(new Action(() => lblProfile.Text = SettingsService.GetActiveProfileDisplayName()));
        }

        /// <summary>
        /// Only the first call replaces the whole zone list; each of the other two replaces only the
        /// zones it added before.
        /// </summary>
        private async Task LoadZonesAsync()
        {
            await _zoneService.RefreshZonesAsync();
            await _zoneService.RefreshInternationalZonesAsync();
            await _zoneService.RefreshUSSigmetZonesAsync();
        }

        private async void zoneTimer_Tick(object sender, EventArgs e)
        {
            if (DateTime.UtcNow - _zoneService.GetLastUpdatedUtc() <= ZoneMaxAge)
                return;

            // Stopped while loading, so a slow load is not started again on the next tick.
            zoneTimer.Stop();
            await LoadZonesAsync();
            zoneTimer.Start();
        }

        /// <summary>
        /// Polls SimConnect instead of hooking window messages, connecting again while it is not
        /// connected.
        /// </summary>
        private void simTimer_Tick(object sender, EventArgs e)
        {
            // A failed Connect leaves _simConnect null, so the next tick one second later tries
            // again; once connected, ReceiveMessage dispatches pending messages to the handlers
            // below on this thread.
            if (_simConnect == null)
                Connect();
            else
                _simConnect.ReceiveMessage();
        }

        private void Connect()
        {
            try
            {
                // No window handle or wait handle is passed, so messages arrive only when simTimer
                // calls ReceiveMessage.
                _simConnect = new SimConnect("MSFS Turbulence Injector", IntPtr.Zero, 0, null, 0);
            }
            catch (COMException)
            {
                lblConnection.Text = "SimConnect: not connected";
                return;
            }

            _simConnect.OnRecvOpen += SimConnect_OnRecvOpen;
            _simConnect.OnRecvQuit += SimConnect_OnRecvQuit;
            _simConnect.OnRecvSimobjectData += SimConnect_OnRecvSimobjectData;

            // Datums must be added in the order of AircraftData's fields, STRING256 for its
            // 256-character strings and FLOAT64 for its doubles; adding, removing or reordering
            // one on only one side shifts every later value.
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, 0);
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "ATC MODEL", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, 0);
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "ATC TYPE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, 0);
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "ATC ID", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, 0);
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "PLANE LATITUDE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, 0);
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "PLANE LONGITUDE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, 0);
            _simConnect.AddToDataDefinition(Definitions.UserAircraft, "PLANE ALTITUDE", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, 0);
            _simConnect.RegisterDataDefineStruct<AircraftData>(Definitions.UserAircraft);
            // SIMCONNECT_PERIOD.SECOND asks for the user aircraft once a second, the same rate at
            // which simTimer pumps messages.
            _simConnect.RequestDataOnSimObject(Requests.UserAircraft, Definitions.UserAircraft, SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
        }

        private void SimConnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            lblConnection.Text = "SimConnect: connected";
        }

        private void SimConnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            // Clearing the field makes the next simTimer tick reconnect, so the window waits for
            // the simulator to start again.
            _simConnect?.Dispose();
            _simConnect = null;
            lblConnection.Text = "SimConnect: not connected";
        }

        private void SimConnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            if (data.dwRequestID != (uint)Requests.UserAircraft)
                return;

            // The definition is registered as one AircraftData struct, so the first element holds
            // the whole record.
            var aircraft = (AircraftData)data.dwData[0];
            var identity = (aircraft.Title, aircraft.AtcModel, aircraft.AtcType, aircraft.AtcId);
            lblAircraft.Text = "Aircraft: " + aircraft.Title;

            // Only on a change: each call for an unmapped aircraft starts a fresh live copy of Default.
            if (identity != LatestIdentity)
            {
                // LatestIdentity starts as four empty strings, so a first report with all four
                // empty counts as no change and switches no profile.
                LatestIdentity = identity;
                if (SettingsService.Config.AutoSwitchProfiles)
                    SettingsService.OnAircraftContextChanged(aircraft.Title, aircraft.AtcModel, aircraft.AtcType, aircraft.AtcId);
            }

            _zoneService.IsAircraftInTurbulence(aircraft.Latitude, aircraft.Longitude, aircraft.AltitudeFeet, out var zone);
            if (zone != _currentZone)
            {
                // A move from one zone straight into another logs only the entry. Leaving is
                // logged only when zone is null, and then _currentZone cannot be null, since the
                // two differ.
                LoggingService.DebugAddLog(zone != null
                    ? $"[Turbulence] Entered {Describe(zone)}"
                    : $"[Turbulence] Left {Describe(_currentZone!)}");
                _currentZone = zone;
            }
            lblTurbulence.Text = zone != null ? "In zone: " + Describe(zone) : "In zone: none";
        }

        /// <summary>
        /// Flight levels are padded to three digits, so 60 and 180 give FL060-FL180, and a TURB SEV
        /// zone from 280 to 410 reads TURB SEV FL280-FL410.
        /// </summary>
        private static string Describe(TurbulenceZone zone) =>
            $"{zone.Hazard} {zone.Severity} FL{zone.MinFlightLevel:000}-FL{zone.MaxFlightLevel:000}";

        /// <summary>
        /// Modeless, so aircraft reports keep updating while settings are open; passing this sets
        /// that Owner.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            // SettingsForm reads the aircraft identity from its Owner.
            new SettingsForm().Show(this);
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            using var prompt = new LicensePromptForm();
            prompt.ShowDialog(this);
            // The prompt is modal and is disposed when this method ends; a deactivated licence
            // then closes the main window.
            if (prompt.IsDeactivated)
                Close();
        }

        private async void btnCheckUpdates_Click(object sender, EventArgs e)
        {
            await UpdaterService.CheckForUpdateInteractiveAsync();
        }
    }
}

using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using MSFSTurbulenceInjector;
using WinFormsTurbulence_test.Services;

namespace WinFormsTurbulence_test
{
    public partial class Form1 : Form
    {
        private static readonly TimeSpan ZoneMaxAge = TimeSpan.FromMinutes(30);

        private readonly TurbulenceZoneService _zoneService = new TurbulenceZoneService();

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

            await LoadZonesAsync();
            zoneTimer.Start();
            await UpdaterService.CheckForUpdateAsync(showNoUpdateMessage: false);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SettingsService.SettingsChanged -= SettingsService_SettingsChanged;
            base.OnFormClosed(e);
        }

        private void SettingsService_SettingsChanged()
        {
            // Marshal to UI thread if needed
            if (IsHandleCreated)
                BeginInvoke(new Action(() => lblProfile.Text = SettingsService.GetActiveProfileDisplayName()));
        }

        /// <summary>
        /// Only the first call replaces the zone list; the other two add to it.
        /// </summary>
        private async Task LoadZonesAsync()
        {
            await _zoneService.RefreshZonesAsync();
            await _zoneService.RefreshInternationalZonesAsync();
            await _zoneService.RefreshUSSigmentZonesAsync();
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

        private void btnSettings_Click(object sender, EventArgs e)
        {
            // SettingsForm reads the aircraft identity from its Owner.
            new SettingsForm().Show(this);
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            using var prompt = new LicensePromptForm();
            prompt.ShowDialog(this);
            if (prompt.IsDeactivated)
                Close();
        }

        private async void btnCheckUpdates_Click(object sender, EventArgs e)
        {
            await UpdaterService.CheckForUpdateInteractiveAsync();
        }
    }
}

/*
 * Lets the user set three 0–100% master intensities (in-cloud, CAT, LLWS) with sliders that write
 * each change straight into SettingsService, and save them as the default or as a profile for the
 * current aircraft. The sliders are loaded from SettingsService.Current on Load and again on
 * Shown. After Shown, the form listens to SettingsService.SettingsChanged and re-reads the values
 * on the UI thread. The _rebind flag marks those updates made from code so the slider handlers do
 * not write them back, and the subscription is removed when the form closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WinFormsTurbulence_test;

namespace MSFSTurbulenceInjector
{
    public partial class SettingsForm : Form
    {

        /// <summary>
        /// True only while RebindFromCurrent copies settings into the sliders. Setting Value from
        /// code raises ValueChanged, so the handlers check this flag to avoid writing those values
        /// back into SettingsService.
        /// </summary>
        private bool _rebind = false;

        public SettingsForm() {
            InitializeComponent();
            this.Load += SettingsForm_Load;
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            var cloudPage = new CloudTurbulencePage();
            cloudPage.Dock = DockStyle.Fill;

            var catPage = new CATTurbulencePage();
            catPage.Dock = DockStyle.Fill;

            var llwsPage = new LLWSTurbulencePage();
            llwsPage.Dock = DockStyle.Fill;
            var s = SettingsService.Current;
            // Cloud
            tbCloudMasterIntensity.Minimum = 0;
            tbCloudMasterIntensity.Maximum = 100;
            // Minimum and Maximum are set before Value because a TrackBar rejects a Value outside
            // its range, so a stored percent outside 0–100 would throw here. Value is assigned
            // before the handlers are attached, so loading it does not call
            // SettingsService.Update.
            tbCloudMasterIntensity.Value = s.CloudMasterIntensityPercent;
            lblCloudIntensityValue.Text = $"{tbCloudMasterIntensity.Value}%";
            tbCloudMasterIntensity.Scroll += tbCloudMasterIntensity_Scroll;
            tbCloudMasterIntensity.ValueChanged += tbCloudMasterIntensity_Scroll;

            // CAT
            tbCATMasterIntensity.Minimum = 0;
            tbCATMasterIntensity.Maximum = 100;
            tbCATMasterIntensity.Value = s.CatMasterIntensityPercent;
            lblCATIntensityValue.Text = $"{tbCATMasterIntensity.Value}%";
            tbCATMasterIntensity.Scroll += tbCATMasterIntensity_Scroll;
            tbCATMasterIntensity.ValueChanged += tbCATMasterIntensity_Scroll;

            // LLWS
            tbLLWSMasterIntensity.Minimum = 0;
            tbLLWSMasterIntensity.Maximum = 100;
            tbLLWSMasterIntensity.Value = s.LlwsMasterIntensityPercent;
            lblLLWSIntensityValue.Text = $"{tbLLWSMasterIntensity.Value}%";
            tbLLWSMasterIntensity.Scroll += tbLLWSMasterIntensity_Scroll;
            tbLLWSMasterIntensity.ValueChanged += tbLLWSMasterIntensity_Scroll;

        }

        // ===== Event Handlers (slider Scroll and ValueChanged) =====

        private void tbCloudMasterIntensity_Scroll(object? sender, EventArgs e)
        {
            // Values set by RebindFromCurrent stop here and are not saved again.
            if (_rebind) return;
            int v = tbCloudMasterIntensity.Value;
            lblCloudIntensityValue.Text = $"{v}%";
        
            SettingsService.Update(s => s.CloudMasterIntensityPercent = v);
            // This multiplier is used only in the log message: 0% gives 0.50×, 50% gives 1.00× and
            // 100% gives 1.50×.
            double k = 0.5 + v / 100.0;

            LoggingService.DebugAddLog($"UI: Cloud intensity changed → {v}% (k={k:0.00}×)");
        }


        private void tbCATMasterIntensity_Scroll(object? sender, EventArgs e)
        {
            if (_rebind) return;
            int v = tbCATMasterIntensity.Value;
            lblCATIntensityValue.Text = $"{v}%";
            SettingsService.Update(s => s.CatMasterIntensityPercent = v);
            double k = 0.5 + v / 100.0;
            LoggingService.DebugAddLog($"UI: CAT intensity → {v}% (k={k:0.00}×)");
        }

        private void tbLLWSMasterIntensity_Scroll(object? sender, EventArgs e)
        {
            if (_rebind) return;
            int v = tbLLWSMasterIntensity.Value;
            lblLLWSIntensityValue.Text = $"{v}%";
            SettingsService.Update(s => s.LlwsMasterIntensityPercent = v);
            double k = 0.5 + v / 100.0;
            LoggingService.DebugAddLog($"UI: LLWS intensity → {v}% (k={k:0.00}×)");
        }




        private void tabPage3_Click(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        //for aircraft specific profile saving: uses latest identity from form (on owner/parent) and calls different method from settingsservice (save active-->aircraft/profile)
        private async void btnSaveThisAircraft_Click(object sender, EventArgs e) {
            // Owner is a Form1 only when this form was shown with the main form as its owner;
            // otherwise the method shows an error and saves nothing.
            var owner = this.Owner as Form1;
            if (owner == null) {
                MessageBox.Show("Main form not set as owner.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Get latest identity from main form
            var (title, model, type, tail) = owner.LatestIdentity;

            // Save current active settings to aircraft profile and map it
            string id = SettingsService.SaveActiveSettingsToAircraft(
                title, model, type, tail, switchActive: true);

            MessageBox.Show($"Saved current sliders into profile '{id}' and mapped to \"{title}\".",
                            "Aircraft Mapping Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }



        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // The subscription is added here and removed in OnFormClosed, so the static event
            // stops calling into this form once it is closed. The rebind that follows picks up any
            // change made between Load and Shown.
            SettingsService.SettingsChanged += SettingsService_SettingsChanged;
            RebindFromCurrent(); // initialize sliders from current values
        }

        protected override void OnFormClosed(FormClosedEventArgs e) {
            SettingsService.SettingsChanged -= SettingsService_SettingsChanged;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// This may be raised off the UI thread, so the rebind is queued with BeginInvoke. Before
        /// the window handle exists the notification is dropped, and OnShown covers that case by
        /// rebinding itself.
        /// </summary>
        private void SettingsService_SettingsChanged() {
            // Marshal to UI thread if needed
            if (IsHandleCreated)
                BeginInvoke(new Action(RebindFromCurrent));
        }

        private void RebindFromCurrent() {
            // The flag is set before the sliders are touched, so the ValueChanged handlers they
            // raise return early instead of calling SettingsService.Update again.
            _rebind = true;
            var s = SettingsService.Current;

            // Cloud
            tbCloudMasterIntensity.Value = s.CloudMasterIntensityPercent;
            lblCloudIntensityValue.Text = $"{s.CloudMasterIntensityPercent}%";

            // CAT
            tbCATMasterIntensity.Value = s.CatMasterIntensityPercent;
            lblCATIntensityValue.Text = $"{s.CatMasterIntensityPercent}%";

            // LLWS
            tbLLWSMasterIntensity.Value = s.LlwsMasterIntensityPercent;
            lblLLWSIntensityValue.Text = $"{s.LlwsMasterIntensityPercent}%";

            _rebind = false;
        }


        private void btnSaveAsDefault_Click(object sender, EventArgs e) {
            // The handlers have already written every slider change into the current settings, so
            // this call only copies them into the default set.
            SettingsService.SaveCurrentIntoDefault();
            MessageBox.Show("Saved current sliders into Default.", "Default Updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


    }
}

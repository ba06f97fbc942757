/*
 * Implements a license dialog that collects an email or user ID and a license key, prefills both
 * from the stored license on load, and calls LicenseService to activate or deactivate. Activation
 * requires both fields to be non-blank, then awaits ActivateAsync and, on success,
 * SaveLicenseAsync. Deactivation fills blank fields from storage, awaits DeactivateAsync, then
 * deletes the file at AppDataService.LicenseFilePath. Both handlers disable the buttons and show a
 * wait cursor until their finally block. On success both set DialogResult.OK and close the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WinFormsTurbulence_test
{
    public class LicensePromptForm : Form
    {
        /// <summary>
        /// Both inputs are trimmed, so a key pasted with surrounding spaces is sent and saved
        /// without them.
        /// </summary>
        public string EnteredKey => textBoxLicenseKey.Text.Trim();
        public string EnteredUserId => textBoxUserId.Text.Trim();
        /// <summary>
        /// Set only after a successful deactivation; since both success paths return
        /// DialogResult.OK, this flag is what tells them apart.
        /// </summary>
        public bool IsDeactivated { get; private set; }

        private System.ComponentModel.IContainer components;
        private TextBox textBoxLicenseKey;
        private Button btnActivate;
        private Label label1;
        private Button btnDeactivate;
        private TextBox textBoxUserId;
        private Label label2;

        public LicensePromptForm()
        {
            InitializeComponent();
            // Pressing Enter in either text box runs activation.
            this.AcceptButton = btnActivate;
        }

        private void LicensePromptForm_Load(object sender, EventArgs e)
        {
            // Prefill from stored license if present
            var stored = LicenseService.LoadStoredLicense();
            if (stored != null)
            {
                var (key, userId) = stored.Value;
                // Prefills only when both stored parts are non-null; a blank stored value leaves
                // its box as it was rather than clearing it.
                if (key != null && userId != null)
                {
                    if (!string.IsNullOrWhiteSpace(key))
                        textBoxLicenseKey.Text = key;
                    if (!string.IsNullOrWhiteSpace(userId))
                        textBoxUserId.Text = userId;
                }
            }
        }

        /// <summary>
        /// Runs as an async void event handler; validation failures return before the try, so the
        /// buttons are never disabled for them.
        /// </summary>
        private async void btnActivate_Click(object sender, EventArgs e)
        {
            string key = this.EnteredKey;
            string userId = this.EnteredUserId;

            if (string.IsNullOrWhiteSpace(key))
            {
                MessageBox.Show("Please enter a license key.", "Missing Key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrWhiteSpace(userId))
            {
                MessageBox.Show("Please enter a User ID.", "Missing User ID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Disabling both buttons stops a second activation or a deactivation from starting
                // while the awaits are pending.
                btnActivate.Enabled = false;
                btnDeactivate.Enabled = false;
                this.UseWaitCursor = true;

                bool ok = await LicenseService.ActivateAsync(key, userId);
                if (!ok)
                {
                    MessageBox.Show("Invalid or expired license key. Please try again.", "License Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returning inside the try still runs the finally, so the buttons come back
                    // for another attempt.
                    return;
                }

                // Save for next runs
                await LicenseService.SaveLicenseAsync(key, userId);

                MessageBox.Show("License activated successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            finally
            {
                this.UseWaitCursor = false;
                btnActivate.Enabled = true;
                btnDeactivate.Enabled = true;
            }
        }

        private async void btnDeactivate_Click(object sender, EventArgs e)
        {
            // If fields are blank, try to use stored values
            string key = this.EnteredKey;
            string userId = this.EnteredUserId;
            // Each blank field is filled on its own from storage; for example, a typed key with an
            // empty email is sent as the typed key plus the stored email.
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(userId))
            {
                var stored = LicenseService.LoadStoredLicense();
                if (stored != null)
                {
                    var (k, u) = stored.Value;
                    if (k != null && u != null)
                    {
                        if (string.IsNullOrWhiteSpace(key)) key = k;
                        if (string.IsNullOrWhiteSpace(userId)) userId = u;
                    }
                }
            }

            // Only the key is required; the user ID may still be blank and is then passed as an
            // empty string.
            if (string.IsNullOrWhiteSpace(key))
            {
                MessageBox.Show("No license key available to deactivate.", "Deactivation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                btnActivate.Enabled = false;
                btnDeactivate.Enabled = false;
                this.UseWaitCursor = true;

                var success = await LicenseService.DeactivateAsync(key, userId ?? "");
                if (!success)
                {
                    MessageBox.Show("Deactivation failed. Please try again.", "License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Remove stored license
                try
                {
                    // A failed delete is swallowed, so the dialog still reports deactivation even
                    // if the file remains.
                    if (System.IO.File.Exists(AppDataService.LicenseFilePath))
                        System.IO.File.Delete(AppDataService.LicenseFilePath);
                }
                catch { /* ignore */ }

                this.IsDeactivated = true;
                MessageBox.Show("License deactivated.", "License", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            finally
            {
                this.UseWaitCursor = false;
                btnActivate.Enabled = true;
                btnDeactivate.Enabled = true;
            }
        }

        /// <summary>
        /// This is the handler wired to Click; it forwards to the async handler without awaiting
        /// it.
        /// </summary>
        private void btnActivate_Click_1(object? sender, EventArgs e)
        {
            btnActivate_Click(sender, e);
        }

        #region Designer Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The email box sits above the key box but has TabIndex 4, while the key box has 0. As a
        /// result, focus starts in the key box and Tab moves to Activate next.
        /// </summary>
        private void InitializeComponent()
        {
            textBoxLicenseKey = new TextBox();
            btnActivate = new Button();
            label1 = new Label();
            btnDeactivate = new Button();
            label2 = new Label();
            textBoxUserId = new TextBox();

            SuspendLayout();

            // textBoxLicenseKey
            textBoxLicenseKey.Location = new Point(155, 67);
            textBoxLicenseKey.Margin = new Padding(2);
            textBoxLicenseKey.Name = "textBoxLicenseKey";
            textBoxLicenseKey.Size = new Size(376, 27);
            textBoxLicenseKey.TabIndex = 0;

            // btnActivate
            btnActivate.AutoSize = true;
            btnActivate.Location = new Point(144, 133);
            btnActivate.Margin = new Padding(2);
            btnActivate.Name = "btnActivate";
            btnActivate.Size = new Size(90, 27);
            btnActivate.TabIndex = 1;
            btnActivate.Text = "Activate";
            btnActivate.UseVisualStyleBackColor = true;
            btnActivate.Click += btnActivate_Click_1;

            // label1
            label1.AutoSize = true;
            label1.Location = new Point(44, 74);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(85, 20);
            label1.TabIndex = 2;
            label1.Text = "License Key";

            // btnDeactivate
            btnDeactivate.AutoSize = true;
            btnDeactivate.Location = new Point(305, 133);
            btnDeactivate.Margin = new Padding(2);
            btnDeactivate.Name = "btnDeactivate";
            btnDeactivate.Size = new Size(90, 27);
            btnDeactivate.TabIndex = 3;
            btnDeactivate.Text = "Deactivate";
            btnDeactivate.UseVisualStyleBackColor = true;
            btnDeactivate.Click += btnDeactivate_Click;

            // textBoxUserId (User ID / Email)
            textBoxUserId.Location = new Point(155, 22);
            textBoxUserId.Margin = new Padding(2);
            textBoxUserId.Name = "textBoxUserId";
            textBoxUserId.Size = new Size(376, 27);
            textBoxUserId.TabIndex = 4;

            // label2 (User ID)
            label2.AutoSize = true;
            label2.Location = new Point(44, 29);
            label2.Margin = new Padding(2, 0, 2, 0);
            label2.Name = "label2";
            label2.Size = new Size(49, 20);
            label2.TabIndex = 5;
            label2.Text = "Email:";

            // LicensePromptForm
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(548, 180);
            Controls.Add(label2);
            Controls.Add(textBoxUserId);
            Controls.Add(btnDeactivate);
            Controls.Add(label1);
            Controls.Add(btnActivate);
            Controls.Add(textBoxLicenseKey);
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LicensePromptForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "License Activation";
            Load += LicensePromptForm_Load;

            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}

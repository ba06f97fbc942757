namespace WinFormsTurbulence_test
{
    partial class Form1
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblProfile = new Label();
            lblZones = new Label();
            lblIntZones = new Label();
            lblSigZones = new Label();
            lblLlwsZones = new Label();
            btnSettings = new Button();
            btnLicense = new Button();
            btnCheckUpdates = new Button();
            zoneTimer = new System.Windows.Forms.Timer(components);
            lblConnection = new Label();
            lblAircraft = new Label();
            lblTurbulence = new Label();
            simTimer = new System.Windows.Forms.Timer(components);
            SuspendLayout();
            // 
            // lblProfile
            // 
            lblProfile.AutoSize = true;
            lblProfile.Location = new Point(34, 20);
            lblProfile.Name = "lblProfile";
            lblProfile.Size = new Size(57, 20);
            lblProfile.TabIndex = 0;
            lblProfile.Text = "Profile:";
            // 
            // lblZones
            // 
            lblZones.AutoSize = true;
            lblZones.Location = new Point(34, 55);
            lblZones.Name = "lblZones";
            lblZones.Size = new Size(177, 20);
            lblZones.TabIndex = 1;
            lblZones.Text = "Turbulence AIRMET Zones:";
            // 
            // lblIntZones
            // 
            lblIntZones.AutoSize = true;
            lblIntZones.Location = new Point(34, 80);
            lblIntZones.Name = "lblIntZones";
            lblIntZones.Size = new Size(210, 20);
            lblIntZones.TabIndex = 2;
            lblIntZones.Text = "International Turbulence Zones:";
            // 
            // lblSigZones
            // 
            lblSigZones.AutoSize = true;
            lblSigZones.Location = new Point(34, 105);
            lblSigZones.Name = "lblSigZones";
            lblSigZones.Size = new Size(167, 20);
            lblSigZones.TabIndex = 3;
            lblSigZones.Text = "US Turb SIGMET Zones:";
            // 
            // lblLlwsZones
            // 
            lblLlwsZones.AutoSize = true;
            lblLlwsZones.Location = new Point(34, 130);
            lblLlwsZones.Name = "lblLlwsZones";
            lblLlwsZones.Size = new Size(86, 20);
            lblLlwsZones.TabIndex = 4;
            lblLlwsZones.Text = "LLWS Zones:";
            // 
            // btnSettings
            // 
            btnSettings.AutoSize = true;
            btnSettings.Location = new Point(34, 170);
            btnSettings.Name = "btnSettings";
            btnSettings.Size = new Size(129, 29);
            btnSettings.TabIndex = 5;
            btnSettings.Text = "Settings";
            btnSettings.UseVisualStyleBackColor = true;
            btnSettings.Click += btnSettings_Click;
            // 
            // btnLicense
            // 
            btnLicense.AutoSize = true;
            btnLicense.Location = new Point(179, 170);
            btnLicense.Name = "btnLicense";
            btnLicense.Size = new Size(129, 29);
            btnLicense.TabIndex = 6;
            btnLicense.Text = "License";
            btnLicense.UseVisualStyleBackColor = true;
            btnLicense.Click += btnLicense_Click;
            // 
            // btnCheckUpdates
            // 
            btnCheckUpdates.AutoSize = true;
            btnCheckUpdates.Location = new Point(324, 170);
            btnCheckUpdates.Name = "btnCheckUpdates";
            btnCheckUpdates.Size = new Size(160, 29);
            btnCheckUpdates.TabIndex = 7;
            btnCheckUpdates.Text = "Check for Updates";
            btnCheckUpdates.UseVisualStyleBackColor = true;
            btnCheckUpdates.Click += btnCheckUpdates_Click;
            // 
            // zoneTimer
            // 
            zoneTimer.Interval = 60000;
            zoneTimer.Tick += zoneTimer_Tick;
            // 
            // lblConnection
            // 
            lblConnection.AutoSize = true;
            lblConnection.Location = new Point(34, 215);
            lblConnection.Name = "lblConnection";
            lblConnection.Size = new Size(200, 20);
            lblConnection.TabIndex = 8;
            lblConnection.Text = "SimConnect: not connected";
            // 
            // lblAircraft
            // 
            lblAircraft.AutoSize = true;
            lblAircraft.Location = new Point(34, 240);
            lblAircraft.Name = "lblAircraft";
            lblAircraft.Size = new Size(62, 20);
            lblAircraft.TabIndex = 9;
            lblAircraft.Text = "Aircraft:";
            // 
            // lblTurbulence
            // 
            lblTurbulence.AutoSize = true;
            lblTurbulence.Location = new Point(34, 265);
            lblTurbulence.Name = "lblTurbulence";
            lblTurbulence.Size = new Size(64, 20);
            lblTurbulence.TabIndex = 10;
            lblTurbulence.Text = "In zone:";
            // 
            // simTimer
            // 
            simTimer.Interval = 1000;
            simTimer.Tick += simTimer_Tick;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(520, 300);
            Controls.Add(lblTurbulence);
            Controls.Add(lblAircraft);
            Controls.Add(lblConnection);
            Controls.Add(btnCheckUpdates);
            Controls.Add(btnLicense);
            Controls.Add(btnSettings);
            Controls.Add(lblLlwsZones);
            Controls.Add(lblSigZones);
            Controls.Add(lblIntZones);
            Controls.Add(lblZones);
            Controls.Add(lblProfile);
            Name = "Form1";
            Text = "MSFS Turbulence Injector";
            Load += Form1_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lblProfile;
        private Label lblZones;
        private Label lblIntZones;
        private Label lblSigZones;
        private Label lblLlwsZones;
        private Button btnSettings;
        private Button btnLicense;
        private Button btnCheckUpdates;
        private System.Windows.Forms.Timer zoneTimer;
        private Label lblConnection;
        private Label lblAircraft;
        private Label lblTurbulence;
        private System.Windows.Forms.Timer simTimer;
    }
}

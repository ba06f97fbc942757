namespace MSFSTurbulenceInjector
{
    partial class SettingsForm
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
            label1 = new Label();
            tbCloudMasterIntensity = new TrackBar();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            tbCATMasterIntensity = new TrackBar();
            tbLLWSMasterIntensity = new TrackBar();
            label5 = new Label();
            label6 = new Label();
            lblCloudIntensityValue = new Label();
            lblCATIntensityValue = new Label();
            lblLLWSIntensityValue = new Label();
            btnSaveThisAircraft = new Button();
            btnSaveAsDefault = new Button();
            ((System.ComponentModel.ISupportInitialize)tbCloudMasterIntensity).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tbCATMasterIntensity).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tbLLWSMasterIntensity).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(34, 55);
            label1.Name = "label1";
            label1.Size = new Size(125, 20);
            label1.TabIndex = 0;
            label1.Text = "In-Cloud Intensity";
            label1.Click += label1_Click;
            // 
            // tbCloudMasterIntensity
            // 
            tbCloudMasterIntensity.Location = new Point(195, 55);
            tbCloudMasterIntensity.Maximum = 100;
            tbCloudMasterIntensity.Name = "tbCloudMasterIntensity";
            tbCloudMasterIntensity.Size = new Size(207, 56);
            tbCloudMasterIntensity.TabIndex = 1;
            tbCloudMasterIntensity.TickFrequency = 10;
            tbCloudMasterIntensity.Value = 50;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(268, 32);
            label2.Name = "label2";
            label2.Size = new Size(59, 20);
            label2.TabIndex = 2;
            label2.Text = "0-100%";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(34, 117);
            label3.Name = "label3";
            label3.Size = new Size(94, 20);
            label3.TabIndex = 3;
            label3.Text = "CAT Intensity";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(34, 179);
            label4.Name = "label4";
            label4.Size = new Size(103, 20);
            label4.TabIndex = 4;
            label4.Text = "LLWS Intensity";
            // 
            // tbCATMasterIntensity
            // 
            tbCATMasterIntensity.Location = new Point(195, 117);
            tbCATMasterIntensity.Maximum = 100;
            tbCATMasterIntensity.Name = "tbCATMasterIntensity";
            tbCATMasterIntensity.Size = new Size(207, 56);
            tbCATMasterIntensity.TabIndex = 5;
            tbCATMasterIntensity.TickFrequency = 10;
            tbCATMasterIntensity.Value = 50;
            // 
            // tbLLWSMasterIntensity
            // 
            tbLLWSMasterIntensity.Location = new Point(195, 179);
            tbLLWSMasterIntensity.Maximum = 100;
            tbLLWSMasterIntensity.Name = "tbLLWSMasterIntensity";
            tbLLWSMasterIntensity.Size = new Size(207, 56);
            tbLLWSMasterIntensity.TabIndex = 6;
            tbLLWSMasterIntensity.TickFrequency = 10;
            tbLLWSMasterIntensity.Value = 50;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(268, 91);
            label5.Name = "label5";
            label5.Size = new Size(59, 20);
            label5.TabIndex = 7;
            label5.Text = "0-100%";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(268, 150);
            label6.Name = "label6";
            label6.Size = new Size(59, 20);
            label6.TabIndex = 8;
            label6.Text = "0-100%";
            // 
            // lblCloudIntensityValue
            // 
            lblCloudIntensityValue.AutoSize = true;
            lblCloudIntensityValue.Location = new Point(449, 55);
            lblCloudIntensityValue.Name = "lblCloudIntensityValue";
            lblCloudIntensityValue.Size = new Size(125, 20);
            lblCloudIntensityValue.TabIndex = 9;
            lblCloudIntensityValue.Text = "In-Cloud Intensity";
            // 
            // lblCATIntensityValue
            // 
            lblCATIntensityValue.AutoSize = true;
            lblCATIntensityValue.Location = new Point(449, 117);
            lblCATIntensityValue.Name = "lblCATIntensityValue";
            lblCATIntensityValue.Size = new Size(125, 20);
            lblCATIntensityValue.TabIndex = 10;
            lblCATIntensityValue.Text = "In-Cloud Intensity";
            // 
            // lblLLWSIntensityValue
            // 
            lblLLWSIntensityValue.AutoSize = true;
            lblLLWSIntensityValue.Location = new Point(449, 179);
            lblLLWSIntensityValue.Name = "lblLLWSIntensityValue";
            lblLLWSIntensityValue.Size = new Size(125, 20);
            lblLLWSIntensityValue.TabIndex = 11;
            lblLLWSIntensityValue.Text = "In-Cloud Intensity";
            // 
            // btnSaveThisAircraft
            // 
            btnSaveThisAircraft.AutoSize = true;
            btnSaveThisAircraft.Location = new Point(195, 241);
            btnSaveThisAircraft.Name = "btnSaveThisAircraft";
            btnSaveThisAircraft.Size = new Size(217, 29);
            btnSaveThisAircraft.TabIndex = 12;
            btnSaveThisAircraft.Text = "Save Aircraft Specific Profile";
            btnSaveThisAircraft.UseVisualStyleBackColor = true;
            btnSaveThisAircraft.Click += btnSaveThisAircraft_Click;
            // 
            // btnSaveAsDefault
            // 
            btnSaveAsDefault.AutoSize = true;
            btnSaveAsDefault.Location = new Point(34, 241);
            btnSaveAsDefault.Name = "btnSaveAsDefault";
            btnSaveAsDefault.Size = new Size(129, 29);
            btnSaveAsDefault.TabIndex = 13;
            btnSaveAsDefault.Text = "Save as Default";
            btnSaveAsDefault.UseVisualStyleBackColor = true;
            btnSaveAsDefault.Click += btnSaveAsDefault_Click;
            // 
            // SettingsForm
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(600, 294);
            Controls.Add(btnSaveAsDefault);
            Controls.Add(btnSaveThisAircraft);
            Controls.Add(lblLLWSIntensityValue);
            Controls.Add(lblCATIntensityValue);
            Controls.Add(lblCloudIntensityValue);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(tbLLWSMasterIntensity);
            Controls.Add(tbCATMasterIntensity);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(tbCloudMasterIntensity);
            Controls.Add(label1);
            Name = "SettingsForm";
            Text = "SettingsForm";
            Load += SettingsForm_Load;
            ((System.ComponentModel.ISupportInitialize)tbCloudMasterIntensity).EndInit();
            ((System.ComponentModel.ISupportInitialize)tbCATMasterIntensity).EndInit();
            ((System.ComponentModel.ISupportInitialize)tbLLWSMasterIntensity).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private TrackBar tbCloudMasterIntensity;
        private Label label2;
        private Label label3;
        private Label label4;
        private TrackBar tbCATMasterIntensity;
        private TrackBar tbLLWSMasterIntensity;
        private Label label5;
        private Label label6;
        private Label lblCloudIntensityValue;
        private Label lblCATIntensityValue;
        private Label lblLLWSIntensityValue;
        private Button btnSaveThisAircraft;
        private Button btnSaveAsDefault;

    }
}

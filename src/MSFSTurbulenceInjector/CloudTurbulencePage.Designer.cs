namespace MSFSTurbulenceInjector
{
    partial class CloudTurbulencePage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            trackBar1 = new System.Windows.Forms.TrackBar();
            trackBar2 = new System.Windows.Forms.TrackBar();
            trackBar3 = new System.Windows.Forms.TrackBar();
            label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)trackBar1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBar2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBar3).BeginInit();
            SuspendLayout();
            // 
            // trackBar1
            // 
            trackBar1.Location = new System.Drawing.Point(214, 80);
            trackBar1.Name = "trackBar1";
            trackBar1.Size = new System.Drawing.Size(235, 56);
            trackBar1.TabIndex = 0;
            // 
            // trackBar2
            // 
            trackBar2.Location = new System.Drawing.Point(214, 173);
            trackBar2.Name = "trackBar2";
            trackBar2.Size = new System.Drawing.Size(235, 56);
            trackBar2.TabIndex = 1;
            // 
            // trackBar3
            // 
            trackBar3.Location = new System.Drawing.Point(214, 250);
            trackBar3.Name = "trackBar3";
            trackBar3.Size = new System.Drawing.Size(235, 56);
            trackBar3.TabIndex = 2;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(56, 80);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(50, 20);
            label1.TabIndex = 3;
            label1.Text = "label1";
            label1.Click += label1_Click;
            // 
            // CloudTurbulencePage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(label1);
            Controls.Add(trackBar3);
            Controls.Add(trackBar2);
            Controls.Add(trackBar1);
            Name = "CloudTurbulencePage";
            Size = new System.Drawing.Size(689, 416);
            Load += CloudTurbulencePage_Load;
            ((System.ComponentModel.ISupportInitialize)trackBar1).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBar2).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBar3).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.TrackBar trackBar2;
        private System.Windows.Forms.TrackBar trackBar3;
        private System.Windows.Forms.Label label1;
    }
}

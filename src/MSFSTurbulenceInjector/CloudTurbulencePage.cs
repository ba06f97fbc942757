/*
 * Shows three track bars and a label placed by the designer; its Load and label-click handlers are
 * wired up but have empty bodies.
 */
using System;

namespace MSFSTurbulenceInjector
{
    public partial class CloudTurbulencePage : System.Windows.Forms.UserControl
    {
        public CloudTurbulencePage()
        {
            InitializeComponent();
        }

        private void CloudTurbulencePage_Load(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }
    }
}

/*
 * A user control with no child controls; its designer sets only font autoscaling.
 */
namespace MSFSTurbulenceInjector
{
    public partial class CATTurbulencePage : System.Windows.Forms.UserControl
    {
        public CATTurbulencePage()
        {
            InitializeComponent();
        }
    }
}

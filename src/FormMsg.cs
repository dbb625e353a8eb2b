using System.Windows.Forms;

namespace DorsaDex
{
    /// <summary>
    /// Shown over Excel while the sound level meter is polled; labelCountdown counts the seconds.
    /// </summary>
    public partial class FormMsg : Form
    {
        public FormMsg()
        {
            InitializeComponent();
        }
    }
}

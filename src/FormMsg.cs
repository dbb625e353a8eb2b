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

        /// <summary>
        /// The caller refreshes the form while it keeps the UI thread busy, so the labels are
        /// painted at once too.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            foreach (Control control in Controls)
                control.Update();
        }
    }
}

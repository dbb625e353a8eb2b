using System.Windows.Forms;

namespace DorsaDex
{
    /// <summary>
    /// Asks the user to start the transfer on the FS device. Abbrechen ends the dialog with Cancel;
    /// the ribbon's DataReceivedHandler ends it with OK when the device starts sending.
    /// </summary>
    public partial class FSWaitForData : Form
    {
        public FSWaitForData()
        {
            InitializeComponent();
        }

        public string ModelName
        {
            get { return labelModelName.Text; }
            set { labelModelName.Text = value; }
        }

        public string SerialNumber
        {
            get { return labelSerialNumber.Text; }
            set { labelSerialNumber.Text = value; }
        }

        public string PortNumber
        {
            get { return labelPortNumber.Text; }
            set { labelPortNumber.Text = value; }
        }
    }
}

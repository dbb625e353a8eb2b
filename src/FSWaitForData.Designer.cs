namespace DorsaDex
{
    partial class FSWaitForData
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelModel = new System.Windows.Forms.Label();
            this.labelModelName = new System.Windows.Forms.Label();
            this.labelSerial = new System.Windows.Forms.Label();
            this.labelSerialNumber = new System.Windows.Forms.Label();
            this.labelPort = new System.Windows.Forms.Label();
            this.labelPortNumber = new System.Windows.Forms.Label();
            this.labelStart = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelModel
            // 
            this.labelModel.AutoSize = true;
            this.labelModel.Location = new System.Drawing.Point(12, 15);
            this.labelModel.Name = "labelModel";
            this.labelModel.Text = "Messgerät:";
            // 
            // labelModelName
            // 
            this.labelModelName.AutoSize = true;
            this.labelModelName.Location = new System.Drawing.Point(120, 15);
            this.labelModelName.Name = "labelModelName";
            // 
            // labelSerial
            // 
            this.labelSerial.AutoSize = true;
            this.labelSerial.Location = new System.Drawing.Point(12, 40);
            this.labelSerial.Name = "labelSerial";
            this.labelSerial.Text = "Seriennummer:";
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.AutoSize = true;
            this.labelSerialNumber.Location = new System.Drawing.Point(120, 40);
            this.labelSerialNumber.Name = "labelSerialNumber";
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(12, 65);
            this.labelPort.Name = "labelPort";
            this.labelPort.Text = "Schnittstelle:";
            // 
            // labelPortNumber
            // 
            this.labelPortNumber.AutoSize = true;
            this.labelPortNumber.Location = new System.Drawing.Point(120, 65);
            this.labelPortNumber.Name = "labelPortNumber";
            // 
            // labelStart
            // 
            this.labelStart.AutoSize = true;
            this.labelStart.Location = new System.Drawing.Point(12, 100);
            this.labelStart.Name = "labelStart";
            this.labelStart.Text = "Bitte die Datenübertragung am Messgerät starten.";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(227, 135);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 25);
            this.buttonCancel.Text = "Abbrechen";
            // 
            // FSWaitForData
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(330, 172);
            this.Controls.Add(this.labelModel);
            this.Controls.Add(this.labelModelName);
            this.Controls.Add(this.labelSerial);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.labelPortNumber);
            this.Controls.Add(this.labelStart);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FSWaitForData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Messdaten-Import";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelModel;
        private System.Windows.Forms.Label labelModelName;
        private System.Windows.Forms.Label labelSerial;
        private System.Windows.Forms.Label labelSerialNumber;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.Label labelPortNumber;
        private System.Windows.Forms.Label labelStart;
        private System.Windows.Forms.Button buttonCancel;
    }
}

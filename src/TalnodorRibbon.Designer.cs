namespace DorsaDex
{
    partial class TalnodorRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;

        public TalnodorRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.TalnodorTab = this.Factory.CreateRibbonTab();
            this.DevicesForce = this.Factory.CreateRibbonGroup();
            this.buttonFL = this.Factory.CreateRibbonButton();
            this.buttonFS = this.Factory.CreateRibbonButton();
            this.DevicesTorque = this.Factory.CreateRibbonGroup();
            this.buttonDA = this.Factory.CreateRibbonButton();
            this.buttonDB = this.Factory.CreateRibbonButton();
            this.DevicesLayer = this.Factory.CreateRibbonGroup();
            this.buttonTN = this.Factory.CreateRibbonButton();
            this.DevicesHardness = this.Factory.CreateRibbonGroup();
            this.buttonHN = this.Factory.CreateRibbonButton();
            this.buttonHK = this.Factory.CreateRibbonButton();
            this.DevicesSoundLevel = this.Factory.CreateRibbonGroup();
            this.buttonSW = this.Factory.CreateRibbonButton();
            this.TalnodorTab.SuspendLayout();
            this.DevicesForce.SuspendLayout();
            this.DevicesTorque.SuspendLayout();
            this.DevicesLayer.SuspendLayout();
            this.DevicesHardness.SuspendLayout();
            this.DevicesSoundLevel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TalnodorTab
            // 
            this.TalnodorTab.Groups.Add(this.DevicesForce);
            this.TalnodorTab.Groups.Add(this.DevicesTorque);
            this.TalnodorTab.Groups.Add(this.DevicesLayer);
            this.TalnodorTab.Groups.Add(this.DevicesHardness);
            this.TalnodorTab.Groups.Add(this.DevicesSoundLevel);
            this.TalnodorTab.Label = "AFI 2.0";
            this.TalnodorTab.Name = "TalnodorTab";
            // 
            // DevicesForce
            // 
            this.DevicesForce.Items.Add(this.buttonFL);
            this.DevicesForce.Items.Add(this.buttonFS);
            this.DevicesForce.Label = "Kraftmessgeräte";
            this.DevicesForce.Name = "DevicesForce";
            // 
            // buttonFL
            // 
            this.buttonFL.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonFL.Description = "Daten von Messgerät einlesen";
            this.buttonFL.Image = global::DorsaDex.Properties.Resources.FL;
            this.buttonFL.Label = "FL";
            this.buttonFL.Name = "buttonFL";
            this.buttonFL.ScreenTip = "Daten von Messgerät lesen";
            this.buttonFL.ShowImage = true;
            this.buttonFL.SuperTip = "Daten von einem FL-Kraftmessgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonFL.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonFL_Click);
            // 
            // buttonFS
            // 
            this.buttonFS.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonFS.Description = "Daten von Messgerät einlesen";
            this.buttonFS.Image = global::DorsaDex.Properties.Resources.FS;
            this.buttonFS.Label = "FS";
            this.buttonFS.Name = "buttonFS";
            this.buttonFS.ScreenTip = "Daten von Messgerät lesen";
            this.buttonFS.ShowImage = true;
            this.buttonFS.SuperTip = "Daten von einem FS-Kraftmessgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonFS.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonFS_Click);
            // 
            // DevicesTorque
            // 
            this.DevicesTorque.Items.Add(this.buttonDA);
            this.DevicesTorque.Items.Add(this.buttonDB);
            this.DevicesTorque.Label = "Drehmomentmessgeräte";
            this.DevicesTorque.Name = "DevicesTorque";
            // 
            // buttonDA
            // 
            this.buttonDA.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonDA.Image = global::DorsaDex.Properties.Resources.DA;
            this.buttonDA.Label = "DA";
            this.buttonDA.Name = "buttonDA";
            this.buttonDA.ScreenTip = "Daten von Messgerät lesen";
            this.buttonDA.ShowImage = true;
            this.buttonDA.SuperTip = "Daten von einem DA-Drehmomentmessgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonDA.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonDA_Click);
            // 
            // buttonDB
            // 
            this.buttonDB.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonDB.Image = global::DorsaDex.Properties.Resources.DB;
            this.buttonDB.Label = "DB";
            this.buttonDB.Name = "buttonDB";
            this.buttonDB.ScreenTip = "Daten von Messgerät lesen";
            this.buttonDB.ShowImage = true;
            this.buttonDB.SuperTip = "Daten von einem DB-Drehmomentmessgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonDB.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonDB_Click);
            // 
            // DevicesLayer
            // 
            this.DevicesLayer.Items.Add(this.buttonTN);
            this.DevicesLayer.Label = "Schichtdickenmessgeräte";
            this.DevicesLayer.Name = "DevicesLayer";
            // 
            // buttonTN
            // 
            this.buttonTN.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonTN.Image = global::DorsaDex.Properties.Resources.TN;
            this.buttonTN.Label = "TN";
            this.buttonTN.Name = "buttonTN";
            this.buttonTN.ScreenTip = "Daten von Messgerät lesen";
            this.buttonTN.ShowImage = true;
            this.buttonTN.SuperTip = "Daten von einem TN-Schichtdickenmessgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonTN.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonTN_Click);
            // 
            // DevicesHardness
            // 
            this.DevicesHardness.Items.Add(this.buttonHN);
            this.DevicesHardness.Items.Add(this.buttonHK);
            this.DevicesHardness.Label = "Härtemessgeräte";
            this.DevicesHardness.Name = "DevicesHardness";
            // 
            // buttonHN
            // 
            this.buttonHN.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonHN.Description = "Daten von Messgerät einlesen";
            this.buttonHN.Image = global::DorsaDex.Properties.Resources.HN_D;
            this.buttonHN.Label = "HN";
            this.buttonHN.Name = "buttonHN";
            this.buttonHN.ScreenTip = "Daten von Messgerät lesen";
            this.buttonHN.ShowImage = true;
            this.buttonHN.SuperTip = "Daten von einem HN-Härteprüfgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonHN.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonHN_D_Click);
            // 
            // buttonHK
            // 
            this.buttonHK.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonHK.Image = global::DorsaDex.Properties.Resources.HK_D;
            this.buttonHK.Label = "HK";
            this.buttonHK.Name = "buttonHK";
            this.buttonHK.ScreenTip = "Daten von Messgerät lesen";
            this.buttonHK.ShowImage = true;
            this.buttonHK.SuperTip = "Daten von einem HK-Härteprüfgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonHK.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonHK_Click);
            // 
            // DevicesSoundLevel
            // 
            this.DevicesSoundLevel.Items.Add(this.buttonSW);
            this.DevicesSoundLevel.Label = "Schallpegelmessgeräte";
            this.DevicesSoundLevel.Name = "DevicesSoundLevel";
            // 
            // buttonSW
            // 
            this.buttonSW.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonSW.Image = global::DorsaDex.Properties.Resources.SW;
            this.buttonSW.Label = "SW";
            this.buttonSW.Name = "buttonSW";
            this.buttonSW.ScreenTip = "Daten von Messgerät lesen";
            this.buttonSW.ShowImage = true;
            this.buttonSW.SuperTip = "Daten von einem SW-Schallpegelmessgerät  in eine neue EXCEL-Tabelle einlesen.";
            this.buttonSW.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonSU_Click);
            // 
            // TalnodorRibbon
            // 
            this.Name = "TalnodorRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.TalnodorTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.TalnodorRibbon_Load);
            this.TalnodorTab.ResumeLayout(false);
            this.TalnodorTab.PerformLayout();
            this.DevicesForce.ResumeLayout(false);
            this.DevicesForce.PerformLayout();
            this.DevicesTorque.ResumeLayout(false);
            this.DevicesTorque.PerformLayout();
            this.DevicesLayer.ResumeLayout(false);
            this.DevicesLayer.PerformLayout();
            this.DevicesHardness.ResumeLayout(false);
            this.DevicesHardness.PerformLayout();
            this.DevicesSoundLevel.ResumeLayout(false);
            this.DevicesSoundLevel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab TalnodorTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup DevicesForce;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup DevicesTorque;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup DevicesHardness;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup DevicesLayer;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup DevicesSoundLevel;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonFL;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonFS;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonDA;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonDB;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonTN;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonHN;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonHK;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonSW;
    }
}

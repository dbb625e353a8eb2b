// Stand-in for the VSTO runtime (Microsoft.Office.Tools) and Office's shared types
// (Microsoft.Office.Core). They belong to the add-in's host and are not rebuilt: this keeps only
// the members that the add-in and the host window call.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Ribbon tabs, groups and buttons here only hold their settings and lists, and a button's
    /// Click and a ribbon's Load are raised through the internal OnClick and OnLoad.
    /// </summary>
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        protected internal virtual Ribbon.IRibbonExtension[] CreateRibbonObjects() => new Ribbon.IRibbonExtension[0];
    }
}

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        public Ribbon.RibbonFactory GetRibbonFactory() => new Ribbon.RibbonFactory();
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface IRibbonExtension { }

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : System.EventArgs
    {
        internal RibbonControlEventArgs() { }
    }

    public class RibbonUIEventArgs : System.EventArgs
    {
        internal RibbonUIEventArgs() { }
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
    }

    public abstract class RibbonComponent : Component
    {
        public string Name { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonBase : RibbonComponent, IRibbonExtension
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string RibbonType { get; set; }
        public event RibbonUIEventHandler Load;

        internal void OnLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }

    public class RibbonTab : RibbonComponent
    {
        public string Label { get; set; }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent
    {
        public string Label { get; set; }
        public IList<RibbonButton> Items { get; } = new List<RibbonButton>();
    }

    public class RibbonButton : RibbonComponent
    {
        public Core.RibbonControlSize ControlSize { get; set; }
        public string Description { get; set; }
        public Image Image { get; set; }
        public string Label { get; set; }
        public string ScreenTip { get; set; }
        public bool ShowImage { get; set; }
        public string SuperTip { get; set; }
        public event RibbonControlEventHandler Click;

        internal void OnClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }
}

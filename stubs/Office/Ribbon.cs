// Stand-in for Microsoft.Office.Tools.Ribbon (VSTO's ribbon designer types): tabs, groups, buttons and the ribbon
// base class. PerformClick and PerformLoad are the host's: like the VSTO runtime they log (Console.Error) what a
// handler throws instead of letting it reach Office.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;
using OfficeStandIn;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : System.EventArgs
    {
        internal RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : System.EventArgs { }

    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonPosition
    {
        public string OfficeId { get; private set; }
        public RibbonPosition AfterOfficeId(string officeId) => new RibbonPosition { OfficeId = officeId };
    }

    public abstract class RibbonControl : Component
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonTab : RibbonControl
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public RibbonPosition Position { get; set; }
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public RibbonPosition Position { get; set; }
    }

    public class RibbonSeparator : RibbonControl { }

    public class RibbonButton : RibbonControl
    {
        public bool ShowLabel { get; set; } = true;
        public bool ShowImage { get; set; }
        public string SuperTip { get; set; }
        public string Description { get; set; }
        public Image Image { get; set; }
        public RibbonControlSize ControlSize { get; set; }
        public event RibbonControlEventHandler Click;

        /// <summary>The user clicks the button (only when it is visible and enabled, as in Office).</summary>
        public void PerformClick()
        {
            if (Visible && Enabled) OfficeApplication.Raise(Name + ".Click", () => Click?.Invoke(this, new RibbonControlEventArgs(this)));
        }
    }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        public RibbonPosition RibbonPosition { get; } = new RibbonPosition();
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
    }

    public abstract class RibbonBase : Component
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public event RibbonUIEventHandler Load;
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }

        /// <summary>Every button of the ribbon, tab by tab and group by group.</summary>
        public IEnumerable<RibbonButton> Buttons => Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>();

        /// <summary>Office has loaded the ribbon's UI.</summary>
        public void PerformLoad() => OfficeApplication.Raise(Name + ".Load", () => Load?.Invoke(this, new RibbonUIEventArgs()));
    }

    public abstract class RibbonCollectionBase
    {
        readonly RibbonFactory factory;
        protected RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }
        protected T GetRibbon<T>() where T : RibbonBase => factory.Ribbons.OfType<T>().FirstOrDefault();
    }
}

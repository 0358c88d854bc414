/*
 * Layout node wrapping a DockedWindow, which its visibility, sizing rule and XML output come from.
 */
namespace Xceed.DockingWindows {
  class DockLayoutDockedWindow : DockLayoutControl {
    public DockLayoutDockedWindow(DockLayoutManager dockLayoutManager,
      DockedWindow dockedWindow)
      : base(dockLayoutManager, dockedWindow) {
    }

    public new DockedWindow Control {
      get {
        // The cast holds because the constructor only accepts a DockedWindow, though the base
        // setter is not limited to one.
        return (DockedWindow)base.Control;
      }
      set {
        // The base setter runs only when a different control is assigned.
        if( value != base.Control ) {
          base.Control = value;
        }
      }
    }

    public override bool Visible {
      get {
        // The node counts as visible only while its window's ContainsVisibleToolWindows check
        // passes.
        return this.Control.ContainsVisibleToolWindows();
      }
    }

    protected override void LaidOut(System.Drawing.Rectangle bounds,
      DockLayoutContext layoutContext) {
      base.LaidOut(bounds, layoutContext);
    }

    public override bool IsFixedSize() {
      // With no parent group there is nothing to compare against, so the size stays flexible.
      if( this.ParentGroup == null ) {
        return false;
      }

      if (this.ParentGroup.ContainsClientHost(true) ) {
        return true;
      }
      return false;
    }

    public override void SaveXml(System.Xml.XmlWriter writer) {
      this.Control.SaveXml(writer);
    }
  }
}

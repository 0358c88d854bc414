/*
 * Layout node for the client host control: it always reports a non-fixed size and saves itself as
 * an empty ClientHost element.
 */
namespace Xceed.DockingWindows {
  class DockLayoutClientHost : DockLayoutControl {
    public DockLayoutClientHost(DockLayoutManager dockLayoutManager,
      System.Windows.Forms.Control clientHost)
      : base(dockLayoutManager, clientHost) {
    }

    public override bool IsFixedSize() {
      return false;
    }

    public override void SaveXml(System.Xml.XmlWriter writer) {
      writer.WriteElementString("ClientHost", string.Empty);
    }
  }
}

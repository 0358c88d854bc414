/*
 * Base for object-table entries; Type lets selection recognize pens, brushes and fonts, and Load
 * reads nothing unless a subclass overrides it.
 */
using System;

namespace Xceed.Pdf.Utils.WMF {

/// <exclude/>
internal class Object {

  protected ObjectType _type;

  internal Object() {
    _type = ObjectType.Default;
  }

  internal ObjectType Type {
    get {
      return _type;
    }
  }

  internal virtual void Load(InputStream stream) {
  }
}
}

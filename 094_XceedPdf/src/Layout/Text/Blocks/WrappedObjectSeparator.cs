/*
 * A separator of the WrappedObject subtype that records an X position, an actual width and an
 * indent to apply after the wrapped object.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class WrappedObjectSeparator : Separator
  {
    internal WrappedObjectSeparator()
    {
      _subtype = SeparatorType.WrappedObject;
    }

    internal float X
    {
      get;
      set;
    }

    internal float ActualWidth
    {
      get;
      set;
    }

    internal float IndentAfterWrappedObject
    {
      get;
      set;
    }
  }
}

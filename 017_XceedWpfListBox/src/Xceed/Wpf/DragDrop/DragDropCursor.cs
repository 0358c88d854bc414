/*
 * Cursor choices stored as a byte. None is 0, the standard shapes run from 1 to 10, and Custom is
 * 11.
 */
namespace Xceed.Wpf.DragDrop
{
  public enum DragDropCursor : byte
  {
    Arrow = 1,
    Eraser = 2,
    Hand = 3,
    Help = 4,
    IBeam = 5,
    No = 6,
    None = 0,
    SizeNS = 7,
    SizeWE = 8,
    Stylus = 9,
    Wait = 10,
    Custom = 11
  }
}

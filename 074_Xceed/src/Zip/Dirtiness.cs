/*
 * Two-state marker stored as a ushort: Clean is 0 and Dirty is 1.
 */
namespace Xceed.Zip
{
  internal enum Dirtiness : ushort
  {
    Clean = 0,
    Dirty = 1
  }
}

/*
 * Listing method choices: standard, machine format or automatic selection.
 */
namespace Xceed.Ftp
{
  public enum ListingMethod
  {
    Standard,
    MachineFormat,
    Automatic
  }
}

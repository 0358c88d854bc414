/*
 * Internal representation type options, Default first at zero.
 */
namespace Xceed.Ftp
{
  internal enum RepresentationTypeOption
  {
    Default,
    NonPrint,
    TelnetFormatEffectors,
    CarriageControl
  }
}

/*
 * Choice between default, SSCN-only or CPSV-only secure FXP negotiation.
 */
namespace Xceed.Ftp
{
  public enum FxpSecureClientNegotiation
  {
    Default,
    UseSSCNOnly,
    UseCPSVOnly
  }
}

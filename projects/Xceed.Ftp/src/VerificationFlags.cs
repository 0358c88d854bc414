using System;

namespace Xceed.Ftp
{
  /// <summary>
  /// Certificate checks to leave out when verifying the server's certificate. Each flag that is set
  /// removes the matching VerificationStatus error (same bit) from the ones that make a
  /// certificate invalid.
  /// </summary>
  [Flags]
  public enum VerificationFlags : int
  {
    None = 0x00000000,
    IgnoreExpired = 0x00000001,
    IgnoreInvalidNesting = 0x00000002,
    IgnoreRevoked = 0x00000004,
    IgnoreInvalidSignature = 0x00000008,
    IgnoreInvalidPurpose = 0x00000010,
    IgnoreUntrustedRoot = 0x00000020,
    IgnoreRevocationFailure = 0x00000040,
    IgnoreCyclic = 0x00000080,
    IgnoreInvalidExtension = 0x00000100,
    IgnoreInvalidPolicyConstraints = 0x00000200,
    IgnoreInvalidBasicConstraints = 0x00000400,
    IgnoreNoCNMatch = 0x00000800,
    IgnorePartialChain = 0x00010000,
    IgnoreRevocationServerOffline = 0x01000000,
    IgnoreInvalidChain = 0x02000000,
    IgnoreAll = 0x03010FFF
  }
}

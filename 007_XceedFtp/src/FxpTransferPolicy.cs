/*
 * Flags take implicit values 0 to 3, so AcceptAllTransfers equals AcceptIncomingTransfers |
 * AcceptOutgoingTransfers.
 */
using System;

namespace Xceed.Ftp
{
  [Flags]
  public enum FxpTransferPolicy
  {
    NoTransferAllowed,
    AcceptIncomingTransfers,
    AcceptOutgoingTransfers,
    AcceptAllTransfers
  }
}

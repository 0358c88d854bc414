/*
 * Certificate store locations numbered 0 to 8, marked obsolete as an error so that any use fails
 * to compile.
 */
using System;

namespace Xceed.Ftp
{
  [Obsolete( "The CertificateStore class is obsolete. Use the X509Store class from the .NET Framework instead.", true )]
  public enum CertificateStoreLocation
  {
    CurrentService = 0,
    CurrentUser = 1,
    CurrentUserGroupPolicy = 2,
    LocalMachine = 3,
    LocalMachineEnterprise = 4,
    LocalMachineGroupPolicy = 5,
    Services = 6,
    Unknown = 7,
    Users = 8
  }
}

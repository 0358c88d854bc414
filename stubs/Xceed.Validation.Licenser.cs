// Stand-in for Xceed.Validation.Licenser: the validation library is not in this repository, and
// the grid only hands it the grid's licence key (081 Licenser.cs). Like every licence of this code
// base, it accepts no key.
using System;
using System.ComponentModel;

namespace Xceed.Validation
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      get { return string.Empty; }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        throw new LicenseException( typeof( Licenser ), null, "The license key used to license Xceed.Validation is invalid." );
      }
    }
  }
}

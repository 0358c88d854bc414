/*
 * Checks that Licenser.LicenseKey refuses a sample key and an empty one with LicenseException and
 * refuses null with ArgumentNullException.
 */
using System;
using System.ComponentModel;

using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// The licence check refuses keys.
  /// </summary>
  public class LicenserTests
  {
    [Fact]
    public void LicenseKeyIsRefused()
    {
      // This is read first so the last assertion can show that none of the refused sets changed
      // the stored key.
      string before = Licenser.LicenseKey;

      LicenseException refused = Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "PDN40-ABCDE-FGHIJ-KLMN" );

      Assert.Equal( typeof( Licenser ), refused.LicensedType );
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = string.Empty );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
      // A refused key is not kept.
      Assert.Equal( before, Licenser.LicenseKey );
    }
  }
}

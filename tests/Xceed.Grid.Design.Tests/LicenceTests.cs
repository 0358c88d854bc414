using System;
using System.ComponentModel;
using Xunit;

namespace Xceed.Grid.Design.Tests
{
  public class LicenceTests
  {
    /// <summary>
    /// The designers open the grid through its design-time path (GridControlDesigner unlocks the
    /// grid and editors); a key given in code is still refused.
    /// </summary>
    [Fact]
    public void LicenseKeyIsRefused()
    {
      GC.KeepAlive( new GridControlDesigner() );

      Assert.Throws<LicenseException>( () => Xceed.Grid.Licenser.LicenseKey = "not-a-key" );
    }
  }
}

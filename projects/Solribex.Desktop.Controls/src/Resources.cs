using System.Drawing;

namespace Solribex.Desktop.Controls.Properties
{
  /// <summary>The grid header buttons' images: the art is not in the repository, so each is a blank placeholder.</summary>
  public static class Resources
  {
    public static Bitmap filter
    {
      get { return new Bitmap( 16, 16 ); }
    }

    public static Bitmap filterSelected
    {
      get { return new Bitmap( 16, 16 ); }
    }

    public static Bitmap plus
    {
      get { return new Bitmap( 16, 16 ); }
    }
  }
}

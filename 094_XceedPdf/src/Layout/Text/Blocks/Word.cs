/*
 * A word unit whose content lives in a brick collection that starts empty.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class Word : Unit
  {
    private BrickCollection _bricks;

    internal Word()
    {
      _type = UnitType.Word;
      _bricks = new BrickCollection();
    }



    #region Internal Properties

    internal BrickCollection Bricks
    {
      get
      {
        return _bricks;
      }
    }

    #endregion
  }
}

/*
 * A separator of the Tab subtype that also carries an integer Id and an absolute-tab flag, both
 * plain settable values.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class TabSeparator : Separator
  {
    internal TabSeparator()
    {
      _subtype = SeparatorType.Tab;
    }



    #region Internal Properties

    internal int Id
    {
      get;
      set;
    }

    internal bool IsAbsoluteTab
    {
      get;
      set;
    }

    #endregion
  }
}

/*
 * Pairs a shared string's text with its id.
 */
namespace Xceed.Workbooks.NET
{
  class StringItem
  {
    internal StringItem( string text, int id )
    {
      Text = text;
      Id = id;
    }

    internal int Id { get; set; }

    internal string Text { get; set; }
  }
}

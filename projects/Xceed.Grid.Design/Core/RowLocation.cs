namespace Xceed.Grid.Design
{
  /// <summary>
  /// The designer's names of the sections a row stands in (Row.Location), as values of the
  /// grid's RowLocation. Inner header/footer rows (spacers inside a group) are never reported by
  /// the grid; they keep values of their own.
  /// </summary>
  internal static class RowLocation
  {
    public const Xceed.Grid.RowLocation FixedHeader = Xceed.Grid.RowLocation.FixedHeader;
    public const Xceed.Grid.RowLocation FixedFooter = Xceed.Grid.RowLocation.FixedFooter;
    public const Xceed.Grid.RowLocation Header = Xceed.Grid.RowLocation.Header;
    public const Xceed.Grid.RowLocation Footer = Xceed.Grid.RowLocation.Footer;
    public const Xceed.Grid.RowLocation TopMargin = Xceed.Grid.RowLocation.TopMargin;
    public const Xceed.Grid.RowLocation BottomMargin = Xceed.Grid.RowLocation.BottomMargin;

    public const Xceed.Grid.RowLocation GroupHeader = Xceed.Grid.RowLocation.Header;
    public const Xceed.Grid.RowLocation GroupFooter = Xceed.Grid.RowLocation.Footer;
    public const Xceed.Grid.RowLocation HeaderRows = Xceed.Grid.RowLocation.Header;
    public const Xceed.Grid.RowLocation FooterRows = Xceed.Grid.RowLocation.Footer;
    public const Xceed.Grid.RowLocation FixedHeaderRows = Xceed.Grid.RowLocation.FixedHeader;
    public const Xceed.Grid.RowLocation FixedFooterRows = Xceed.Grid.RowLocation.FixedFooter;
    public const Xceed.Grid.RowLocation DataRow = Xceed.Grid.RowLocation.Data;
    public const Xceed.Grid.RowLocation NoLocation = Xceed.Grid.RowLocation.None;
    public const Xceed.Grid.RowLocation InnerTopHeaderRows = ( Xceed.Grid.RowLocation )( -1 );
    public const Xceed.Grid.RowLocation InnerBottomFooterRows = ( Xceed.Grid.RowLocation )( -2 );
  }
}

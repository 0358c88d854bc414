/*
 * Holds a workbook theme's color scheme name and its twelve scheme colors, read from and written
 * back into a theme XML document. Read finds the first clrScheme element in the main namespace,
 * takes its name, and maps each named child (dk1, lt1, dk2, lt2, the six accents and the two
 * hyperlink colors) to a ThemeColorType. For each child it keeps the srgbClr value or, failing
 * that, the lastClr recorded on sysClr. Write finds the same element, sets the name and replaces
 * each child's content with a single srgbClr holding the current color, so system colors come back
 * out as fixed RGB values. Colors is only created by Read, so Write needs a prior Read of a
 * document that had a clrScheme.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class Theme : WorkbookElement
  {
    #region Constructors

    internal Theme( Workbook workbook )
      : base( workbook )
    {
    }

    #endregion Constructors

    #region Public Properties

    public WorkbookThemeColors Colors
    {
      get;
      private set;
    }

    public string Name
    {
      get;
      set;
    }

    #endregion Public Properties

    #region Internal Methods

    internal void Read( XDocument themeDoc )
    {
      if( themeDoc == null )
        throw new ArgumentNullException( "themeDoc" );

      // Descendants searches the whole tree, so the scheme is found at any depth. Without one,
      // Name and Colors keep their previous values.
      XElement clrScheme = Enumerable.FirstOrDefault<XElement>( themeDoc.Root.Descendants( XName.Get( "clrScheme", Workbook.MainNamespace.NamespaceName ) ) );
      if( clrScheme != null )
      {
        // The name attribute must be present; if it is missing, Attribute returns null and reading
        // Value throws.
        this.Name = clrScheme.Attribute( "name" ).Value;

        // A new collection is made on every read because WorkbookThemeColors.Add throws on a
        // duplicate type, so re-reading into the old one would fail.
        this.Colors = new WorkbookThemeColors();

        this.ReadThemeColor( clrScheme, "dk1", ThemeColorType.Text1 );
        this.ReadThemeColor( clrScheme, "lt1", ThemeColorType.Background1 );
        this.ReadThemeColor( clrScheme, "dk2", ThemeColorType.Text2 );
        this.ReadThemeColor( clrScheme, "lt2", ThemeColorType.Background2 );
        this.ReadThemeColor( clrScheme, "accent1", ThemeColorType.Accent1 );
        this.ReadThemeColor( clrScheme, "accent2", ThemeColorType.Accent2 );
        this.ReadThemeColor( clrScheme, "accent3", ThemeColorType.Accent3 );
        this.ReadThemeColor( clrScheme, "accent4", ThemeColorType.Accent4 );
        this.ReadThemeColor( clrScheme, "accent5", ThemeColorType.Accent5 );
        this.ReadThemeColor( clrScheme, "accent6", ThemeColorType.Accent6 );
        this.ReadThemeColor( clrScheme, "hlink", ThemeColorType.Hyperlink );
        this.ReadThemeColor( clrScheme, "folHlink", ThemeColorType.FollowedHyperlink );
      }
    }

    internal void Write( XDocument themeDoc )
    {
      if( themeDoc == null )
        throw new ArgumentNullException( "themeDoc" );

      XElement clrScheme = Enumerable.FirstOrDefault<XElement>( themeDoc.Root.Descendants( XName.Get( "clrScheme", Workbook.MainNamespace.NamespaceName ) ) );
      if( clrScheme != null )
      {
        // SetAttributeValue removes the attribute when Name is null.
        clrScheme.SetAttributeValue( "name", this.Name );

        this.WriteThemeColor( clrScheme, "dk1", ThemeColorType.Text1 );
        this.WriteThemeColor( clrScheme, "lt1", ThemeColorType.Background1 );
        this.WriteThemeColor( clrScheme, "dk2", ThemeColorType.Text2 );
        this.WriteThemeColor( clrScheme, "lt2", ThemeColorType.Background2 );
        this.WriteThemeColor( clrScheme, "accent1", ThemeColorType.Accent1 );
        this.WriteThemeColor( clrScheme, "accent2", ThemeColorType.Accent2 );
        this.WriteThemeColor( clrScheme, "accent3", ThemeColorType.Accent3 );
        this.WriteThemeColor( clrScheme, "accent4", ThemeColorType.Accent4 );
        this.WriteThemeColor( clrScheme, "accent5", ThemeColorType.Accent5 );
        this.WriteThemeColor( clrScheme, "accent6", ThemeColorType.Accent6 );
        this.WriteThemeColor( clrScheme, "hlink", ThemeColorType.Hyperlink );
        this.WriteThemeColor( clrScheme, "folHlink", ThemeColorType.FollowedHyperlink );
      }
    }
    #endregion Internal Methods

    #region Private Methods
    /// <summary>
    /// A missing child element, or one with neither srgbClr nor sysClr, leaves that type out of
    /// Colors, so the indexer will later throw for it.
    /// </summary>
    private void ReadThemeColor( XElement clrScheme, string elementName, ThemeColorType themeColorType )
    {
      if( clrScheme == null )
        throw new ArgumentNullException( "clrScheme" );

      if( String.IsNullOrEmpty( elementName ) )
        throw new ArgumentNullException( "elementName" );

      XElement themeColorElements = clrScheme.Element( XName.Get( elementName, Workbook.MainNamespace.NamespaceName ) );
      if( themeColorElements != null )
      {
        // srgbClr takes priority over sysClr; its val attribute goes to ColorHelper.ToColor.
        XElement srgbClr = themeColorElements.Element( XName.Get( "srgbClr", Workbook.MainNamespace.NamespaceName ) );
        if( srgbClr != null )
        {
          this.Colors.Add( themeColorType, ColorHelper.ToColor( srgbClr.Attribute( "val" ).Value ) );
          return;
        }

        XElement sysClr = themeColorElements.Element( XName.Get( "sysClr", Workbook.MainNamespace.NamespaceName ) );
        if( sysClr != null )
          this.Colors.Add( themeColorType, ColorHelper.ToColor( sysClr.Attribute( "lastClr" ).Value ) );
      }
    }

    private void WriteThemeColor( XElement clrScheme, string elementName, ThemeColorType themeColorType )
    {
      if( clrScheme == null )
        throw new ArgumentNullException( "clrScheme" );

      if( String.IsNullOrEmpty( elementName ) )
        throw new ArgumentNullException( "elementName" );

      XElement themeColorElements = clrScheme.Element( XName.Get( elementName, Workbook.MainNamespace.NamespaceName ) );
      if( themeColorElements != null )
      {
        // RemoveAll drops the child's attributes and any earlier color element, including a
        // sysClr, before the srgbClr is added.
        themeColorElements.RemoveAll();

        // The indexer throws InvalidDataException if this type was not read into Colors.
        XElement srgbClr = new XElement( XName.Get( "srgbClr", Workbook.MainNamespace.NamespaceName ), new XAttribute( "val", ColorHelper.ToHex( this.Colors[ themeColorType ].Color, false ) ) );
        themeColorElements.Add( srgbClr );
      }
    }
    #endregion Private Methods
  }
}

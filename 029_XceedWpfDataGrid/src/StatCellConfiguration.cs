/*
 * Holds the settings for one statistic cell: which result property it shows, how its value is
 * formatted and with which culture, plus a label and where that label goes. Every setting is a
 * dependency property on a Freezable, so it can be bound, styled and cloned. Changes to the four
 * string and culture settings are also raised through INotifyPropertyChanged. The result property
 * name and the format settings can be written to and read back from XML, which lets these settings
 * be saved and restored apart from the label and export settings.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Xceed.Wpf.DataGrid
{
  public class StatCellConfiguration : Freezable, INotifyPropertyChanged, IXmlSerializable
  {
    /// <summary>
    /// The change callback raises PropertyChanged so that listeners using INotifyPropertyChanged,
    /// rather than dependency property notifications, see the update. ResultPropertyName,
    /// StringFormat and StringFormatCulture follow the same pattern.
    /// </summary>
    public static readonly DependencyProperty ExportFieldNameProperty =
      DependencyProperty.Register( "ExportFieldName", typeof( string ), typeof( StatCellConfiguration ), new PropertyMetadata( new PropertyChangedCallback( OnExportFieldNameChanged ) ) );

    public string ExportFieldName
    {
      get
      {
        return ( string )this.GetValue( StatCellConfiguration.ExportFieldNameProperty );
      }
      set
      {
        this.SetValue( StatCellConfiguration.ExportFieldNameProperty, value );
      }
    }

    private static void OnExportFieldNameChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( StatCellConfiguration )sender ).OnPropertyChanged( "ExportFieldName" );
    }

    /// <summary>
    /// StatCellConfigurationCollection keys its items by this value and rejects an item whose name
    /// is null or already present when it is added.
    /// </summary>
    public static readonly DependencyProperty ResultPropertyNameProperty =
      DependencyProperty.Register( "ResultPropertyName", typeof( string ), typeof( StatCellConfiguration ), new PropertyMetadata( new PropertyChangedCallback( OnResultPropertyNameChanged ) ) );

    public string ResultPropertyName
    {
      get
      {
        return ( string )this.GetValue( StatCellConfiguration.ResultPropertyNameProperty );
      }
      set
      {
        this.SetValue( StatCellConfiguration.ResultPropertyNameProperty, value );
      }
    }

    private static void OnResultPropertyNameChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( StatCellConfiguration )sender ).OnPropertyChanged( "ResultPropertyName" );
    }

    public static readonly DependencyProperty StringFormatProperty =
      DependencyProperty.Register( "StringFormat", typeof( string ), typeof( StatCellConfiguration ), new PropertyMetadata( new PropertyChangedCallback( OnStringFormatChanged ) ) );

    public string StringFormat
    {
      get
      {
        return ( string )this.GetValue( StatCellConfiguration.StringFormatProperty );
      }
      set
      {
        this.SetValue( StatCellConfiguration.StringFormatProperty, value );
      }
    }

    private static void OnStringFormatChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( StatCellConfiguration )sender ).OnPropertyChanged( "StringFormat" );
    }

    public static readonly DependencyProperty StringFormatCultureProperty =
      DependencyProperty.Register( "StringFormatCulture", typeof( CultureInfo ), typeof( StatCellConfiguration ), new PropertyMetadata( new PropertyChangedCallback( OnStringFormatCultureChanged ) ) );

    public CultureInfo StringFormatCulture
    {
      get
      {
        return ( CultureInfo )this.GetValue( StatCellConfiguration.StringFormatCultureProperty );
      }
      set
      {
        this.SetValue( StatCellConfiguration.StringFormatCultureProperty, value );
      }
    }

    private static void OnStringFormatCultureChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( StatCellConfiguration )sender ).OnPropertyChanged( "StringFormatCulture" );
    }

    /// <summary>
    /// Label and LabelPlacement register no change callback, so changing them does not raise
    /// PropertyChanged. LabelPlacement defaults to Left.
    /// </summary>
    public static readonly DependencyProperty LabelProperty =
      DependencyProperty.Register( "Label", typeof( object ), typeof( StatCellConfiguration ), new PropertyMetadata( null ) );

    public object Label
    {
      get
      {
        return this.GetValue( StatCellConfiguration.LabelProperty );
      }
      set
      {
        this.SetValue( StatCellConfiguration.LabelProperty, value );
      }
    }

    public static readonly DependencyProperty LabelPlacementProperty =
      DependencyProperty.Register( "LabelPlacement", typeof( CellLabelPlacement ), typeof( StatCellConfiguration ), new PropertyMetadata( CellLabelPlacement.Left ) );

    public CellLabelPlacement LabelPlacement
    {
      get
      {
        return ( CellLabelPlacement )this.GetValue( StatCellConfiguration.LabelPlacementProperty );
      }
      set
      {
        this.SetValue( StatCellConfiguration.LabelPlacementProperty, value );
      }
    }

    /// <summary>
    /// Freezable calls this when cloning to get a blank instance, then copies the current property
    /// values into it.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new StatCellConfiguration();
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with the given name. When there are no subscribers, nothing happens.
    /// </summary>
    private void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion

    #region IXmlSerializable Members

    /// <summary>
    /// No schema is described for the serialized element.
    /// </summary>
    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Expects a wrapper element holding ResultPropertyName first, then an optional StringFormat
    /// and an optional StringFormatCulture, in that order. If StringFormatCulture comes before
    /// StringFormat, the StringFormat element is left unread and ReadEndElement throws.
    /// </summary>
    void IXmlSerializable.ReadXml( XmlReader reader )
    {
      // MoveToContent skips whitespace and comments, so ReadStartElement lands on the wrapper
      // element and consumes it.
      reader.MoveToContent();
      reader.ReadStartElement();

      this.ResultPropertyName = reader.ReadElementString( "ResultPropertyName" );

      if( reader.MoveToContent() == XmlNodeType.Element && reader.Name == "StringFormat" )
        this.StringFormat = reader.ReadElementString( "StringFormat" );

      if( reader.MoveToContent() == XmlNodeType.Element && reader.Name == "StringFormatCulture" )
        this.StringFormatCulture = new CultureInfo( reader.ReadElementString( "StringFormatCulture" ) );

      reader.ReadEndElement();
    }

    /// <summary>
    /// Writes only child elements, because the caller writes the wrapper element. ExportFieldName,
    /// Label and LabelPlacement are not written, and ReadXml does not read them.
    /// </summary>
    void IXmlSerializable.WriteXml( XmlWriter writer )
    {
      writer.WriteElementString( "ResultPropertyName", this.ResultPropertyName );

      // Null values are left out, so reading the XML back leaves those properties at their
      // defaults.
      if( this.StringFormat != null )
        writer.WriteElementString( "StringFormat", this.StringFormat );

      if( this.StringFormatCulture != null )
        writer.WriteElementString( "StringFormatCulture", this.StringFormatCulture.Name );
    }

    #endregion
  }
}

/*
 * Holds two view settings, ActiveTab and FirstSheet, whose defaults of -1 and 0 mean unset. Write
 * emits a workbookView element only when a setting differs from its default, and then only the
 * attributes that differ; WriteEmpty always emits a bare element. Read passes parsed attributes
 * through the setters, so out-of-range values throw.
 */
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class WorkbookView
  {
    private int m_activeTab;
    private int m_firstSheet;

    public int ActiveTab
    {
      get { return m_activeTab; }
      set
      {
        if( value < -1 )
          throw new System.Exception( "Value of the first sheet must be -1 or greater." );

        m_activeTab = value;
      }
    }
    public int FirstSheet
    {
      get { return m_firstSheet; }
      set
      {
        if( value < 0 )
          throw new System.Exception( "Value of the first sheet must be 0 or greater." );

        m_firstSheet = value;
      }
    }

    /// <summary>
    /// These defaults are what HasValues and Write compare against to decide what to omit.
    /// </summary>
    internal WorkbookView()
    {
      ActiveTab = -1;
      FirstSheet = 0;
    }

    internal void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( HasValues() == false )
        return;

      xmlWriter.WriteStartElement( "workbookView", Workbook.d.NamespaceName );

      if( ActiveTab != -1 )
        xmlWriter.WriteAttributeString( "activeTab", ActiveTab.ToString() );
      if( FirstSheet != 0 )
        xmlWriter.WriteAttributeString( "firstSheet", FirstSheet.ToString() );

      xmlWriter.WriteEndElement();
    }
    internal void WriteEmpty( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "workbookView", Workbook.d.NamespaceName );
      // All settings are default.
      xmlWriter.WriteEndElement();
    }

    internal void Read( XmlReader xmlReader )
    {
      string attribute = xmlReader.GetAttribute( "activeTab" );
      // int.Parse throws on non-numeric text, and an empty attribute is skipped like a missing
      // one.
      if( string.IsNullOrEmpty( attribute ) == false )
        ActiveTab = int.Parse( attribute );

      attribute = xmlReader.GetAttribute( "firstSheet" );
      if( string.IsNullOrEmpty( attribute ) == false )
        FirstSheet = int.Parse( attribute );
    }

    internal bool HasValues()
    {
      return ( ActiveTab != -1 )
          || ( FirstSheet != 0 );
    }
  }
}

/*
 * Plain data holder for one sub-section: several text fields, a thumbnail image and a reference to
 * a grid data row, all freely settable with no checks or defaults. In the shown code,
 * WelcomeListView reads only Title and Thumbnail to draw each tile, so those two should be set
 * before an instance is handed to it.
 */
using System.Drawing;

namespace Xceed.Grid.Samples
{
  public class SubSection
  {
    public SubSection()
    {
    }

    public string ID
    {
      get
      {
        return m_ID;
      }
      set
      {
        m_ID = value;
      }
    }

    public string Description
    {
      get
      {
        return m_description;
      }
      set
      {
        m_description = value;
      }
    }

    public string Description2
    {
      get
      {
        return m_description2;
      }
      set
      {
        m_description2 = value;
      }
    }
    
    /// <summary>
    /// Kept as plain text; this class neither loads nor resolves it, and neither do TypeName or
    /// MethodName below.
    /// </summary>
    public string Assembly
    {
      get
      {
        return m_assembly;
      }
      set
      {
        m_assembly = value;
      }
    }

    public string Title
    {
      get
      {
        return m_title;
      }
      set
      {
        m_title = value;
      }
    }

    public string TypeName
    {
      get
      {
        return m_typeName;
      }
      set
      {
        m_typeName = value;
      }
    }

    public string MethodName
    {
      get
      {
        return m_methodName;
      }
      set
      {
        m_methodName = value;
      }
    }

    public string ToolTip
    {
      get
      {
        return m_toolTip;
      }
      set
      {
        m_toolTip = value;
      }
    }

    /// <summary>
    /// WelcomeListView draws this image centred above the title in a tile sized from its
    /// ThumbnailSize, so it should be present before the item is painted there.
    /// </summary>
    public Bitmap Thumbnail
    {
      get
      {
        return m_thumbnail;
      }
      set
      {
        m_thumbnail = value;
      }
    }

    /// <summary>
    /// Stored as given; nothing here keeps it consistent with the text fields.
    /// </summary>
    public Xceed.Grid.DataRow DataRow
    {
      get
      {
        return m_dataRow;
      }
      set
      {
        m_dataRow = value;
      }
    }

    string m_ID;
    string m_toolTip;
    string m_methodName;
    string m_typeName;
    string m_description;
    string m_description2;
    string m_assembly;
    string m_title;
    Xceed.Grid.DataRow m_dataRow;
    Bitmap m_thumbnail;
  }
}

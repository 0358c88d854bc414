/*
 * Shared registry of style parts for one workbook's styles XML, kept as pairs: a Loaded list or
 * dictionary for what was read, and a ToSave dictionary filled while writing. In the ToSave
 * dictionaries for cell formats, fonts, fills and borders, each value is the entry's index,
 * assigned as the dictionary count at insertion by StyledWorksheetElement. The values therefore
 * run 0, 1, 2 in insertion order. Custom number formats are keyed by format string and cell styles
 * by name. Lookups use the key types' Equals and GetHashCode, so those types decide what counts as
 * the same font, fill, border set or format. Callers read and fill the collections directly
 * through the properties.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  class XmlStyles
  {
    private List<XFormat> m_cellXfsLoaded;
    private Dictionary<XFormat, int> m_cellXfsToSave;

    private Dictionary<string, NumFormat> m_numFmtsLoaded;
    private Dictionary<string, NumFormat> m_numFmtsToSave;

    private List<IReadonlyFont> m_fontsLoaded;
    private Dictionary<IReadonlyFont, int> m_fontsToSave;

    private List<IReadonlyFill> m_fillsLoaded;
    private Dictionary<IReadonlyFill, int> m_fillsToSave;

    private List<BorderCollection> m_bordersLoaded;
    private Dictionary<BorderCollection, int> m_bordersToSave;

    /// <summary>
    /// Cell style formats have no ToSave counterpart; when writing, GetXfId appends each new
    /// builtin cell style format to this list.
    /// </summary>
    private List<XFormat> m_cellStyleXfsLoaded;

    private Dictionary<string, string> m_cellStylesLoaded;
    /// <summary>
    /// Maps a builtin style name to its xfId, stored as a string.
    /// </summary>
    private Dictionary<string, string> m_cellStylesToSave;

    internal XmlStyles()
    {
      m_cellXfsLoaded = new List<XFormat>();
      m_cellXfsToSave = new Dictionary<XFormat, int>();

      m_numFmtsLoaded = new Dictionary<string, NumFormat>();
      m_numFmtsToSave = new Dictionary<string, NumFormat>();

      m_fontsLoaded = new List<IReadonlyFont>();
      m_fontsToSave = new Dictionary<IReadonlyFont, int>();

      m_fillsLoaded = new List<IReadonlyFill>();
      m_fillsToSave = new Dictionary<IReadonlyFill, int>();

      m_bordersLoaded = new List<BorderCollection>();
      m_bordersToSave = new Dictionary<BorderCollection, int>();

      m_cellStyleXfsLoaded = new List<XFormat>();

      m_cellStylesLoaded = new Dictionary<string, string>();
      m_cellStylesToSave = new Dictionary<string, string>();
    }

    internal List<BorderCollection> BordersLoaded
    {
      get
      {
        return m_bordersLoaded;
      }
    }

    internal Dictionary<BorderCollection, int> BordersToSave
    {
      get
      {
        return m_bordersToSave;
      }
    }

    internal List<XFormat> CellStyleXfsLoaded
    {
      get
      {
        return m_cellStyleXfsLoaded;
      }
    }

    internal Dictionary<string, string> CellStylesLoaded
    {
      get
      {
        return m_cellStylesLoaded;
      }
    }

    internal Dictionary<string, string> CellStylesToSave
    {
      get
      {
        return m_cellStylesToSave;
      }
    }

    internal List<XFormat> CellXfsLoaded
    {
      get
      {
        return m_cellXfsLoaded;
      }
    }

    internal Dictionary<XFormat, int> CellXfsToSave
    {
      get
      {
        return m_cellXfsToSave;
      }
    }

    internal List<IReadonlyFill> FillsLoaded
    {
      get
      {
        return m_fillsLoaded;
      }
    }

    internal Dictionary<IReadonlyFill, int> FillsToSave
    {
      get
      {
        return m_fillsToSave;
      }
    }

    internal List<IReadonlyFont> FontsLoaded
    {
      get
      {
        return m_fontsLoaded;
      }
    }

    internal Dictionary<IReadonlyFont, int> FontsToSave
    {
      get
      {
        return m_fontsToSave;
      }
    }

    internal Dictionary<string, NumFormat> NumFmtsLoaded
    {
      get
      {
        return m_numFmtsLoaded;
      }
    }

    internal Dictionary<string, NumFormat> NumFmtsToSave
    {
      get
      {
        return m_numFmtsToSave;
      }
    }
  }
}

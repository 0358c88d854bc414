/*
 * Holds helper collections for exporting. GridStyleDictionary maps each ExcelStyle to itself and
 * gives it an "xs" ID from the entry count when added. It blanks the ID when the entry is removed.
 * The three ArrayList subclasses only add indexers typed as Column, DataRow or DetailGrid.
 */
using System;
using System.Collections;
using System.Xml.Serialization;


namespace Xceed.Grid.Exporting
{
  internal class GridStyleDictionary : DictionaryBase
  {
    internal GridStyleDictionary( ExcelExporter excelExporter )
    {
      m_excelExporter = excelExporter;
    }

    public ExcelStyle this[ ExcelStyle value ]
    {
      // Returns null for a style that is not present, since the lookup yields no entry and the as
      // cast passes null through.
      get { return Dictionary[ value ] as ExcelStyle; }
    }

    public bool Contains( ExcelStyle style )
    {
      return Dictionary.Contains( style );
    }

    public System.Collections.ICollection Keys
    {
      get { return Dictionary.Keys; }
    }

    public System.Collections.ICollection Values
    {
      get { return Dictionary.Values; }
    }

    protected override void OnRemoveComplete( object key, object value )
    {
      ( ( ExcelStyle )value ).SetID( string.Empty );
      base.OnRemoveComplete( key, value );
    }

    protected override void OnClear()
    {
      base.OnClear();
      m_stylesToBeCleared = InnerHashtable.Values;
    }

    protected override void OnClearComplete()
    {
      foreach(object o in m_stylesToBeCleared)
      {
        ( ( ExcelStyle )o ).SetID( string.Empty );
      }

      m_stylesToBeCleared = null;
      base.OnClearComplete();
    }

    public string Add( ExcelStyle style )
    {
      // The style is both key and value, so Contains and the indexer look it up by the style
      // itself; a key already present makes the Hashtable throw.
      Dictionary.Add( style, style );

      return style.ID;
    }

    /// <summary>
    /// Count already includes the new entry, so the first style added gets xs1 and the second gets
    /// xs2.
    /// </summary>
    protected override void OnInsertComplete( object key, object value )
    {
      ( ( ExcelStyle )value ).SetID( "xs" + this.Count.ToString() );
      base.OnInsertComplete( key, value );
    }

    private System.Collections.ICollection m_stylesToBeCleared;
    ExcelExporter m_excelExporter;
  }

  internal class VisibleColumnList : ArrayList
  {
    public new Column this[int index]
    {
      get
      {
        // Items of another type come back as null rather than throwing.
        return base[ index ] as Column;
      }
      set
      {
        base[index] = value;
      }
    }
  }

  internal class VisibleDataRowList : ArrayList
  {
    public new DataRow this[int index]
    {
      get
      {
        return base[ index ] as DataRow;
      }
      set
      {
        base[index] = value;
      }
    }
  }

  internal class VisibleDetailGridList : ArrayList
  {
    public new DetailGrid this[int index]
    {
      get
      {
        return base[ index ] as DetailGrid;
      }
      set
      {
        base[index] = value;
      }
    }
  }
}

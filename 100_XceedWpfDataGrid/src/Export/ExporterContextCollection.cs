/*
 * Holds the child export contexts of one parent and sets each inserted or replaced item's
 * ParentContext to that parent, so children added through this collection point back to it.
 */
using System.Collections.ObjectModel;
using System;

namespace Xceed.Wpf.DataGrid.Export
{
  internal class ExporterContextCollection : Collection<ExportContext>
  {
    private ExportContext m_parentContext;

    public ExporterContextCollection( ExportContext parentContext )
    {
      if( parentContext == null )
      {
        throw new ArgumentNullException( "parentContext" );
      }

      m_parentContext = parentContext;
    }

    protected override void InsertItem( int index, ExportContext item )
    {
      base.InsertItem( index, item );
      item.ParentContext = m_parentContext;
    }

    protected override void SetItem( int index, ExportContext item )
    {
      base.SetItem( index, item );
      item.ParentContext = m_parentContext;
    }

    /// <summary>
    /// Scans linearly and returns the first child whose RelationName matches by ordinal comparison,
    /// or null when none does; later duplicates are never reached.
    /// </summary>
    public ExportContext this[ string relationName ]
    {
      get
      {
        foreach( var child in this )
        {
          if( child.RelationName == relationName )
          {
            return child;
          }
        }

        return null;
      }
    }
  }
}

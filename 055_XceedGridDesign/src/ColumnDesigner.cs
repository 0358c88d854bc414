/*
 * Designer for Column that swaps its FieldName and DataType properties for design-only surrogates
 * stored in ShadowProperties. PreFilterProperties installs the surrogates and seeds the shadow
 * values from the column. Edits made in the property grid then go through the private setters
 * here, which validate the input and push the change to the column through SetFieldName and
 * SetDataType. A change of DataType first checks that each insertion cell for the column can
 * convert its IdleValue to the new type. AssociatedComponents ties the column's viewer and editor
 * managers to it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Xceed.Grid.Design
{
  internal class ColumnDesigner : BaseColumnDesigner
  {
    private string FieldName
    {
      get
      {
        return ( string )this.ShadowProperties[ "FieldName" ];
      }

      set
      {
        // Null and blank names (empty or whitespace only) are rejected before either the column or
        // the shadow value changes.
        if( value == null )
          throw new ArgumentNullException( "FieldName" );

        if( value.Trim() == string.Empty )
          throw new ArgumentException( "A FieldName must be specified." );

        Column column = this.Component as Column;

        // When the component is not a Column, only the shadow value is updated.
        if( column != null )
        {
          column.SetFieldName( value );
        }

        this.ShadowProperties[ "FieldName" ] = value;
      }
    }

    private System.Type DataType
    {
      get
      {
        return ( System.Type )this.ShadowProperties[ "DataType" ];
      }

      set
      {
        Column column = ( Column )this.Component;
        string fieldName = column.FieldName;
        DetailGrid detailGrid = column.ParentGrid;

        // A column that is not yet in a grid has no insertion rows to check, so the type is
        // applied at once.
        if( detailGrid == null )
        {
          column.SetDataType( value );
          this.ShadowProperties[ "DataType" ] = value;
          return;
        }

        ArrayList insertionRows = new ArrayList( 4 );

        // Fixed header and footer rows belong to the GridControl and are searched only for the
        // top-level grid, whose ParentGrid is null; group templates are searched for every grid.
        if( detailGrid.ParentGrid == null )
        {
          GridControl gridControl = detailGrid.GridControl;
          insertionRows.AddRange( this.FindInsertionRows( gridControl.FixedHeaderRows ) );
          insertionRows.AddRange( this.FindInsertionRows( gridControl.FixedFooterRows ) );
        }

        insertionRows.AddRange( this.FindInsertionRows( detailGrid.HeaderRows ) );
        insertionRows.AddRange( this.FindInsertionRows( detailGrid.FooterRows ) );

        foreach( Group group in detailGrid.GroupTemplates )
        {
          insertionRows.AddRange( this.FindInsertionRows( group.HeaderRows ) );
          insertionRows.AddRange( this.FindInsertionRows( group.FooterRows ) );
        }

        int insertionRowCount = insertionRows.Count;

        try
        {
          for( int i = 0; i < insertionRowCount; i++ )
          {
            // The converted value is thrown away; only whether ChangeType throws matters.
            object idleValue = ( ( InsertionCell )( ( InsertionRow )insertionRows[ i ] ).Cells[ fieldName ] ).IdleValue;

            if( idleValue != null )
            {
              Xceed.Utils.XceedConvert.ChangeType( idleValue, value );
            }
          }

          // The shadow value is set only after every idle value has converted, so a failure leaves
          // both the shadow and the column's type unchanged.
          this.ShadowProperties[ "DataType" ] = value;
        }
        catch( Exception ex )
        {
          throw new GridException(
            "The column's DataType could not be changed since an InsertionCell belonging to the column contains an IdleValue that could not be converted to the chosen DataType.",
            ex );
        }

        // This runs after the try block, so the column changes only after the shadow value has
        // been accepted.
        column.SetDataType( value );
      }
    }

    private ArrayList FindInsertionRows( Xceed.Grid.Collections.RowList listToSearch )
    {
      ArrayList insertionRows = new ArrayList( 1 );

      foreach( Row row in listToSearch )
      {
        if( row is InsertionRow )
        {
          insertionRows.Add( row );
        }
      }

      return insertionRows;
    }

    /// <summary>
    /// Surrogates are created against ColumnDesigner, so the property grid reads and writes the
    /// private FieldName and DataType above. Hidden keeps them out of generated code, where
    /// ColumnSerializer emits an Initialize call instead.
    /// </summary>
    protected override void PreFilterProperties( IDictionary properties )
    {
      base.PreFilterProperties( properties );

      Attribute[] surrogateAttributes = new Attribute[]
      {
					        BrowsableAttribute.Yes,
					        ReadOnlyAttribute.No,
					        RefreshPropertiesAttribute.All,
					        DesignerSerializationVisibilityAttribute.Hidden,
					        MergablePropertyAttribute.No,
					        DesignOnlyAttribute.Yes
      };

      properties[ "FieldName" ] = TypeDescriptor.CreateProperty(
        typeof( ColumnDesigner ),
        ( PropertyDescriptor )properties[ "FieldName" ],
        surrogateAttributes );

      // DataTypeConverter restricts the DataType choices in the property grid to its fixed list of
      // types.
      surrogateAttributes = new Attribute[]
			{
				new TypeConverterAttribute( typeof( DataTypeConverter ) ),
				BrowsableAttribute.Yes,
				ReadOnlyAttribute.No,
				RefreshPropertiesAttribute.All,
				DesignerSerializationVisibilityAttribute.Hidden,
				DesignOnlyAttribute.Yes
			};

      properties[ "DataType" ] = TypeDescriptor.CreateProperty(
        typeof( ColumnDesigner ),
        ( PropertyDescriptor )properties[ "DataType" ],
        surrogateAttributes );

      // Shadow values are seeded from the column only when it already has a non-empty field name.
      Column column = this.Component as Column;
      if( ( column != null ) && ( !string.IsNullOrEmpty( column.FieldName ) ) )
      {
        this.ShadowProperties[ "FieldName" ] = column.FieldName;
        this.ShadowProperties[ "DataType" ] = column.DataType;
      }
    }

    /// <summary>
    /// The viewer and editor managers are returned only when they are set, so an empty list is
    /// possible.
    /// </summary>
    public override System.Collections.ICollection AssociatedComponents
    {
      get
      {
        System.Collections.ArrayList list = new ArrayList();
        Column column = ( Column )this.Component;

        if( column.CellViewerManager != null )
          list.Add( column.CellViewerManager );

        if( column.CellEditorManager != null )
          list.Add( column.CellEditorManager );

        return list;
      }
    }
  }
}

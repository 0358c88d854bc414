/*
 * Customizes the design-time collection editor for a WinComboBox's column list. When the editor
 * form is built, the base form's up and down buttons are removed and its list box is kept. New
 * columns come from one of two paths: without a data source on the drop-down grid, a free
 * "ColumnN" name is generated for a string column; with one, the user picks from the bound
 * properties not already used as column names. Saving rejects any two columns whose trimmed names
 * match. CreateInstance reads the list box captured by CreateCollectionForm, so the form must be
 * built first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Editors.Design
{
  public class ColumnsCollectionEditor : CollectionEditor
  {
    #region Members

    /// <summary>
    /// Form returned by CreateCollectionForm, repainted after each new column is created.
    /// </summary>
    CollectionForm m_form;
    /// <summary>
    /// The base form's item list, read by CreateInstance to learn which columns already exist.
    /// </summary>
    ListBox m_listBox;

    #endregion

    public ColumnsCollectionEditor( Type type )
      : base( type )
    {
    }

    protected override void DestroyInstance( object instance )
    {
      WinComboBox cb = this.Context.Instance as WinComboBox;
      ColumnInfo column = instance as ColumnInfo;

      int columnIndex = cb.Columns.IndexOf( column );

      base.DestroyInstance( instance );
    }

    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      return base.EditValue( context, provider, value );
    }

    protected override object[] GetItems( object editValue )
    {
      return base.GetItems( editValue );
    }

    protected override object SetItems( object editValue, object[] value )
    {
      object instance = this.Context.Instance;

      // CheckForDuplicateColumn
      for( int i = 0; i < value.Length; i++ )
      {
        ColumnInfo item1 = value[ i ] as ColumnInfo;

        // j stops at i, so each item is compared only with the items before it and each pair is
        // checked once.
        for( int j = 0; j < value.Length; j++ )
        {
          if( i == j )
            break;

          ColumnInfo item2 = value[ j ] as ColumnInfo;

          // Names are trimmed before comparing, so "Price" and "Price " count as duplicates, and
          // the committed collection is left unchanged.
          if( item2.Name.Trim() == item1.Name.Trim() )
            throw new InvalidOperationException( "Column names must be unique within the collection." + Environment.NewLine + item2.Name.Trim() );
        }
      }

      return base.SetItems( editValue, value );
    }

    protected override CollectionForm CreateCollectionForm()
    {
      m_form = base.CreateCollectionForm();

      // Walks backward so that removing a button does not shift the indexes of controls not yet
      // visited.
      for( int i = m_form.Controls.Count - 1; i >= 0; i-- )
      {
        Control control = m_form.Controls[ i ];

        if( control is Button )
        {
          // Buttons are found by the names the base form gives them. The reorder actions are
          // taken away.
          if( ( control.Name == "upButton" )
             || ( control.Name == "downButton" ) )
          {
            m_form.Controls.Remove( control );
          }
        }

        if( control is ListBox )
        {
          m_listBox = control as ListBox;
        }
      }

      return m_form;
    }

    protected override object CreateInstance( Type type )
    {
      WinComboBox cb = this.Context.Instance as WinComboBox;
      object dataSource = cb.DropDownControl.DataSource;

      // Each list box entry wraps a column, which is read back through its "Value" property to get
      // the columns currently shown in the form.
      ColumnInfo[] listBoxItems = new ColumnInfo[ m_listBox.Items.Count ];
      int listBoxIndex = 0;
      foreach( object obj in m_listBox.Items )
      {
        PropertyDescriptor descriptor = TypeDescriptor.GetProperties( obj )[ "Value" ];
        listBoxItems[ listBoxIndex ] = descriptor.GetValue( obj ) as ColumnInfo;
        listBoxIndex++;
      }

      ColumnInfo info = null;

      if( dataSource == null )
      {
        // Make a new column that is not bound to a real datasource
        info = new ColumnInfo( this.CalculateColumnUniqueName( listBoxItems ), typeof( string ) );
      }
      else
      {
        // Make a new ColumnInfo bound to a real datasource
        GridControl dbcb = cb.DropDownControl;

        // Uses the same data source and member as the drop-down grid, so the offered properties
        // match the rows it shows.
        CurrencyManager manager = dbcb.BindingContext[ dbcb.DataSource, dbcb.DataMember ] as CurrencyManager;
        if( manager == null )
        {
          throw new InvalidOperationException( "Impossible to bind the combobox to the specified data source and member." );
        }

        PropertyDescriptorCollection collection = manager.GetItemProperties();
        BoundColumnAdditionSelector selector = new BoundColumnAdditionSelector();
        selector.Clear();

        // Does not duplicate already added columns
        foreach( PropertyDescriptor descriptor in collection )
        {
          bool addDescriptor = false;

          // Despite its name, addDescriptor becomes true when a column already uses this
          // property's display name, which keeps that property out of the selector.
          for( int i = 0; ( i < listBoxItems.Length ) && !addDescriptor; i++ )
          {
            if( listBoxItems[ i ].Name == descriptor.DisplayName )
            {
              addDescriptor = true;
            }
          }

          if( !addDescriptor )
          {
            selector.Add( new PropertyDescriptorContainer( descriptor ) );
          }
        }

        // Cancelling, or confirming with nothing selected, leaves info null. Only the first
        // selected property is turned into a column.
        DialogResult result = selector.ShowDialog();
        if( result == DialogResult.OK )
        {
          ListBox.SelectedObjectCollection items = selector.SelectedItems;
          if( items.Count > 0 )
          {
            PropertyDescriptor descriptor = ( items[ 0 ] as PropertyDescriptorContainer ).Descriptor;
            info = new ColumnInfo( descriptor.DisplayName, descriptor.PropertyType );
          }
        }
      }

      m_form.Invalidate( true );

      return info;
    }

    /// <summary>
    /// Tries Column1 through ColumnN+1 for N items and returns the first name not in use. With N
    /// items at most N names are taken, so one candidate is always free. For example, with Column1
    /// and Column2 present, Column3 is returned.
    /// </summary>
    private string CalculateColumnUniqueName( ColumnInfo[] items )
    {
      int columnIndex = 0;

      while( columnIndex <= items.Length )
      {
        columnIndex++;

        string uniqueName = "Column" + columnIndex.ToString( System.Globalization.CultureInfo.InvariantCulture );

        bool uniqueColumnName = false;

        // Despite its name, uniqueColumnName is true when the candidate name is already taken.
        foreach( ColumnInfo info in items )
        {
          if( info.Name == uniqueName )
          {
            uniqueColumnName = true;
            break;
          }
        }

        if( !uniqueColumnName )
        {
          return uniqueName;
        }
      }

      System.Diagnostics.Debug.Fail( "Cannot find a unique column name." );
      return string.Empty;
    }
  }
}

/*
 * A design-time collection editor for a WinComboBox's columns, built on the standard
 * CollectionEditor. CreateCollectionForm runs first and strips the reorder buttons. It also keeps
 * the form's list box, which CreateInstance later reads to learn which columns already exist. A
 * new column is either an unbound string column with a generated name, or one picked from the
 * drop-down grid's bound data properties. SetItems rejects the edited collection when two column
 * names match after trimming.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Data;


namespace Xceed.Editors.Design
{
  public class ColumnsCollectionEditor : CollectionEditor
  {
    /// <summary>
    /// Set by CreateCollectionForm and repainted by CreateInstance after a column is added.
    /// </summary>
    private CollectionForm m_form = null;		
    /// <summary>
    /// Holds the form's item list; CreateInstance reads the current columns from it rather than
    /// from the control.
    /// </summary>
    private ListBox m_listBox = null;

    public ColumnsCollectionEditor( Type type ) : base( type )
    {
    }

    #region Protected methods

    protected override void DestroyInstance( object instance )
    {
      WinComboBox control = Context.Instance as WinComboBox;
      ColumnInfo column = instance as ColumnInfo;
      int columnIndex = control.Columns.IndexOf( column );
			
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

    /// <summary>
    /// Each column is compared only with the columns before it, because the inner loop stops when j
    /// reaches i. Names are compared after trimming, so "Name" and "Name " count as duplicates; the
    /// first clash throws before the base stores anything.
    /// </summary>
    protected override object SetItems( object editValue, object[] value )
    {
      object instance = Context.Instance;
			
      for( int i = 0; i < value.Length; i++ )
      {
        ColumnInfo column1 = value[ i ] as ColumnInfo;

        for( int j = 0; j < value.Length; j++ )
        {
          if( i == j )
            break;

          ColumnInfo column2 = value[ j ] as ColumnInfo;

          if( column2.Name.Trim() == column1.Name.Trim() )
            throw new InvalidOperationException( "Column names must be unique within the collection." +
              Environment.NewLine + column2.Name.Trim() );
        }
      }

      return base.SetItems( editValue, value );
    }


    #endregion

    #region Private methods

    protected override CollectionEditor.CollectionForm CreateCollectionForm()
    {
      m_form = base.CreateCollectionForm();

      // Walks backward so that removing a control does not shift the indexes still to be visited.
      for( int i = m_form.Controls.Count - 1; i >= 0; i-- )
      {
        Control childControl = m_form.Controls[ i ];
        if( childControl is Button )
        {
          // Removing the up and down buttons means users cannot reorder the columns.
          if( childControl.Name == "upButton" || childControl.Name == "downButton" )
          {
            m_form.Controls.Remove( childControl );
            continue;
          }
        }

        if( childControl is ListBox )
        {
          m_listBox = childControl as ListBox;
        }
      }

      return m_form;
    }

    /// <summary>
    /// Returns null when the bound selector is cancelled or nothing is chosen.
    /// </summary>
    protected override object CreateInstance( Type type )
    {
      WinComboBox control = Context.Instance as WinComboBox;
      object containerBinding = control.DropDownControl.DataSource;

      object[] columns = new object[ m_listBox.Items.Count ];
      int index = 0;
      // Each list entry wraps a column and exposes it through a "Value" property, so the column is
      // read through a property descriptor.
      foreach( object item in m_listBox.Items )
      {
        PropertyDescriptor descriptor = TypeDescriptor.GetProperties( item )[ "Value" ];
        ColumnInfo column = descriptor.GetValue( item ) as ColumnInfo;
        columns[ index ] = column;
        index++;
      }

      ColumnInfo addColumn = null;
			
      // With no data source on the drop-down grid, the column is unbound and typed as string.
      if( containerBinding == null )
      {
        addColumn = new ColumnInfo( CalculateColumnUniqueName( columns ), typeof( string ) );
      }
      else
      {
        Xceed.Grid.GridControl containerControl = control.DropDownControl;
        CurrencyManager cm = containerControl.BindingContext[ containerControl.DataSource, 
          containerControl.DataMember ] as CurrencyManager;
				
        if( cm == null )
          throw new InvalidOperationException( "Impossible to bind the combobox to the specified data source and member." );

        PropertyDescriptorCollection properties = cm.GetItemProperties();
        BoundColumnAdditionSelector comboSelector = new BoundColumnAdditionSelector();
        comboSelector.Clear();

        // Only properties whose DisplayName matches no existing column name are offered, so a
        // bound field cannot be added twice.
        foreach( PropertyDescriptor property in properties )
        {
          bool found = false;

          for( int i = 0; i < columns.Length && !found; i++ )
          {
            ColumnInfo column = columns[ i ] as ColumnInfo;
            if( column.Name == property.DisplayName )
              found = true;
          }
          if( !found )
            comboSelector.Add( new PropertyDescriptorContainer( property ) );
        }

        if( comboSelector.ShowDialog() == DialogResult.OK )
        {
          ListBox.SelectedObjectCollection selectedList = comboSelector.SelectedItems;
          if( selectedList.Count > 0 )
          {
            // Only the first selected property is used, even if several are selected.
            PropertyDescriptor newProperty = ( selectedList[ 0 ] as PropertyDescriptorContainer ).Descriptor;
            addColumn = new ColumnInfo( newProperty.DisplayName, newProperty.PropertyType );
          }
        }
      }

      // Repaints the form and its children so the list reflects the change.
      m_form.Invalidate( true );

      return addColumn;
    }

    /// <summary>
    /// The outer loop runs at most once, starting at 1. It tries "Column1", "Column2" and so on
    /// until a name no item uses is found. For example, with Column1 and Column2 present, the
    /// result is "Column3". An empty array returns "Column1".
    /// </summary>
    private string CalculateColumnUniqueName( object[] items )
    {
      int returnValue = 1;
      string name = "Column1";

      for( int i = 0; i < items.Length; i++ )
      {
        returnValue = i + returnValue;

        bool found = true;
        while( found )
        {
          name = "Column" + returnValue;
          found = false;
          foreach( object item in items )
          {
            if( ( item as ColumnInfo ).Name == name )
            {
              returnValue++;
              found = true;
              break;
            }
          }
        }
        break;
      }
      return name;
    }

    #endregion
  }
}

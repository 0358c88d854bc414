using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using Solribex.Controller;
using Solribex.Data;
using Solribex.Reflection;

namespace Solribex.Desktop.Controls.Converter
{
  /// <summary>
  /// A foreign key column's converter: Init loads the unit type's items into the scanner (key →
  /// item); Convert turns a model into the foreign item its key property names.
  /// </summary>
  public class ModelAssociationConverter : IValueConverter
  {
    public ModelAssociationConverter( PropertyInfoAndAttribute<ColumnAttribute> column, AssociationAttribute association, ModelInfo selectedModelInfo, string propertyName )
    {
      this.Column = column;
      this.PropertyAssociationAttribute = association;
      this.SelectedModelInfo = selectedModelInfo;
      this.PropertyName = propertyName;
      this.Scanner = new Dictionary<object, object>();
    }

    public PropertyInfoAndAttribute<ColumnAttribute> Column { get; private set; }

    public AssociationAttribute PropertyAssociationAttribute { get; private set; }

    public ModelInfo SelectedModelInfo { get; private set; }

    public string PropertyName { get; private set; }

    public Dictionary<object, object> Scanner { get; private set; }

    /// <summary>Loads the unit type's items (args: the model being shown, unused here).</summary>
    public void Init( object args )
    {
      // With no selected model info or no matching parent, the scanner is left empty and Convert
      // returns raw keys.
      ModelInfo unitInfo = ( this.SelectedModelInfo == null ) ? null : this.SelectedModelInfo.GetParentInfoByType( this.PropertyAssociationAttribute.UnitType );
      // Clear and refill happen under one lock on the scanner.
      lock( this.Scanner )
      {
        this.Scanner.Clear();
        if( unitInfo == null )
          return;
        foreach( object item in unitInfo.GetItemsProvider() )
        {
          object key = GetValue( item, this.PropertyAssociationAttribute.ForeignProperty );
          // Null keys are skipped; with duplicate keys the first item wins.
          if( key != null && !this.Scanner.ContainsKey( key ) )
            this.Scanner.Add( key, item );
        }
      }
    }

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      object key = GetValue( value, this.PropertyName );
      object item;
      // A key that is not in the scanner comes back unchanged; a missing key or property gives
      // null.
      return ( key != null && this.Scanner.TryGetValue( key, out item ) ) ? item : key;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Takes a foreign item and returns its ForeignProperty value, i.e. the key stored in the
      // model.
      return GetValue( value, this.PropertyAssociationAttribute.ForeignProperty );
    }

    /// <summary>The key of a foreign item ("Id").</summary>
    public static object GetKey( object item )
    {
      return GetValue( item, "Id" );
    }

    /// <summary>A property of a model or of the model an item wrapper holds.</summary>
    public static object GetValue( object item, string propertyName )
    {
      IBaseItemWrapper wrapper = item as IBaseItemWrapper;
      // A wrapper is read through its ModelInstance; a null model, a null name or an unknown
      // property gives null, not an exception.
      object model = ( wrapper != null ) ? wrapper.ModelInstance : item;
      PropertyInfo property = ( model == null || propertyName == null ) ? null : model.GetType().GetProperty( propertyName );
      return ( property == null ) ? null : property.GetValue( model, null );
    }
  }

  /// <summary>A foreign column child's cell: the property of the foreign item the row's key names.</summary>
  public class DataGridForeignColumnChildConverter : IValueConverter
  {
    private readonly string m_propertyName;
    private readonly AssociationAttribute m_association;
    private readonly Type m_foreignType;
    private readonly Dictionary<object, object> m_scanner;
    private readonly ModelInfo m_parent;

    public DataGridForeignColumnChildConverter( string propertyName, AssociationAttribute association, Type foreignType, Dictionary<object, object> scanner, ModelInfo parent )
    {
      m_propertyName = propertyName;
      m_association = association;
      m_foreignType = foreignType;
      m_scanner = scanner;
      m_parent = parent;
    }

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      object item;
      // A null or unknown key leaves the cell empty.
      if( value == null || !m_scanner.TryGetValue( value, out item ) )
        return null;
      return ModelAssociationConverter.GetValue( item, m_propertyName );
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }
}

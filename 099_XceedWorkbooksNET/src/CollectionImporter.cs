/*
 * Writes the items of any collection into a worksheet, starting at the destination cell from the
 * options. The element type, taken from the collection's runtime type, sets the initial column
 * count and decides whether a header row of property names is allowed. Null items, value types and
 * strings each take one cell. Other objects take one cell per property, read by reflection, when
 * UserObjectImportOptions are given, and become their ToString text otherwise. Subclasses change
 * how the element type and each item's value are found by overriding GetElementType and GetItem.
 */
#region NameSpaces

using System;
using System.Collections;
using System.Reflection;
using System.Linq;

#endregion NameSpaces

namespace Xceed.Workbooks.NET
{
  internal class CollectionImporter : BaseImporter
  {
    #region Members

    /// <summary>
    /// DictionaryImporter reads this field directly to get the generic arguments of the dictionary.
    /// </summary>
    internal ICollection m_collection;

    #endregion Members

    #region Constructor

    internal CollectionImporter( ICollection collection )
      : base()
    {
      this.m_collection = collection;
    }

    #endregion Constructor

    #region Private methods

    internal override int Import( Worksheet worksheet, ImportOptions options )
    {
      int rowId = options.DestinationRowId;
      int columnId = options.DestinationColumnId;

      Type elementType = this.GetElementType( );
      // This first value reflects the declared element type and only shapes the column count and
      // the header; it is recomputed for each item below from that item's runtime type.
      var isValueType = ( elementType.IsValueType || ( elementType == typeof( System.String ) ) );
      var userObjectOptions = options as UserObjectImportOptions;
      bool shouldFilterProperties = ( userObjectOptions != null ) && ( userObjectOptions.PropertyNames != null ) && ( userObjectOptions.PropertyNames.Length > 0 );
      var shouldShowPropertyNames = !isValueType && ( userObjectOptions != null ) && userObjectOptions.IsPropertyNamesShown;

      int nbRowSet = 0;

      // First, we set the initial column count in worksheet cells cache.
      if( !options.IsLinearDataVertical )
      {
        // In a horizontal layout, scalar elements take one column per item, while objects take one
        // column per filtered property name, or one per public property of the element type.
        worksheet.InitialColumnCount = isValueType
          ? ( !options.IsLinearDataVertical ? (System.UInt16)this.m_collection.Count : (System.UInt16)0 )
          : shouldFilterProperties ? (ushort)userObjectOptions.PropertyNames.Count( ) : (ushort)elementType.GetProperties( ).Count( );
      }

      #region Handle the insertion of property names

      if( shouldShowPropertyNames )
      {
        bool isHeaderSet = false;

        if( shouldFilterProperties )
        {
          foreach( string propName in userObjectOptions.PropertyNames )
          {
            worksheet.Cells[ rowId, columnId ].Value = propName;

            columnId++;
            isHeaderSet = true;
          }
        }
        else
        {
          // Properties are ordered by metadata token because GetProperties alone guarantees no
          // order; the value loop below uses the same ordering, so each header sits above its
          // values.
          foreach( PropertyInfo propertyInfo in elementType.GetProperties( ).OrderBy( x => x.MetadataToken ) )
          {
            worksheet.Cells[ rowId, columnId ].Value = propertyInfo.Name;

            columnId++;
            isHeaderSet = true;
          }
        }

        // The header row is skipped only when nothing was written, for example when the element
        // type has no public properties.
        if( isHeaderSet )
        {
          rowId++;
          columnId = options.DestinationColumnId;
        }
      }

      #endregion Handle the insertion of property names

      // We loop in the collection items to set their value in cells.
      foreach( object item in this.m_collection )
      {
        // A null element has no type and is stored as a null value.
        object element = this.GetItem( item );

        // Each item is classified by its own runtime type, so a collection of object can mix
        // scalars and objects.
        Type type = ( element != null ) ? element.GetType( ) : null;
        isValueType = ( element == null ) || ( type.IsValueType || ( type == typeof( System.String ) ) );

        if( isValueType )
        {
          worksheet.Cells[ rowId, columnId ].Value = element;

          // Scalars move one cell in the layout direction: down a column when the layout is
          // vertical, across a row when it is horizontal.
          if( options.IsLinearDataVertical )
            rowId++;
          else
            columnId++;

          nbRowSet++;
        }
        else
        {
          // Without user-object options, an object takes one cell holding its ToString text.
          if( userObjectOptions == null )
          {
            worksheet.Cells[ rowId, columnId ].Value = element.ToString();
            columnId++;
          }
          else if( shouldFilterProperties )
          {
            foreach( string propName in userObjectOptions.PropertyNames )
            {
              worksheet.Cells[ rowId, columnId ].Value = GetObjectValue( element, propName );
              columnId++;
            }
          }
          else
          {
            // Here properties come from the item's runtime type, which can differ from the element
            // type used for the header, for example when the item is a derived class.
            foreach( PropertyInfo propertyInfo in type.GetProperties( ).OrderBy( x => x.MetadataToken ) )
            {
              worksheet.Cells[ rowId, columnId ].Value = GetObjectValue( element, propertyInfo.Name );
              columnId++;
            }
          }

          // In a vertical layout the next object starts on a new row back at the destination
          // column. In a horizontal layout the row stays the same and columnId keeps growing, so
          // objects are laid side by side.
          if( options.IsLinearDataVertical )
          {
            rowId++;
            columnId = options.DestinationColumnId;
          }

          nbRowSet++;
        }
      }


      // The count is one per item however many cells it filled; the header row is not counted.
      return nbRowSet;
    }

    /// <summary>
    /// An array reports its element type and a generic collection its first type argument
    /// (List&lt;int&gt; gives int); anything else falls back to the collection type itself.
    /// </summary>
    internal virtual Type GetElementType( )
    {
      Type itemsType = this.m_collection.GetType( );
      if( itemsType.HasElementType )
        return itemsType.GetElementType( );
      else if( itemsType.IsGenericType )
        return itemsType.GetGenericArguments( )[ 0 ];
      else return itemsType;
    }

    internal virtual object GetItem( object item )
    {
      return item;
    }

    /// <summary>
    /// Looks up a public property by name on the item's runtime type, matching case exactly; a name
    /// that does not exist gives a null cell value instead of throwing.
    /// </summary>
    private static object GetObjectValue( object item, string propertyName )
    {
      PropertyInfo propertyInfo = item.GetType( ).GetProperty( propertyName );
      return ( propertyInfo == null ) ? null : propertyInfo.GetValue( item, null );
    }

    #endregion Private methods
  }
}

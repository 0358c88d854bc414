/*
 * Declares the importer contract and a helper that returns null, value types and strings unchanged
 * but converts any other object to its ToString text.
 */
using System;

namespace Xceed.Workbooks.NET
{
  internal abstract class BaseImporter
  {
    #region Public methods

    internal abstract int Import( Worksheet worksheet, ImportOptions options );

    internal static object GetDataToDisplay( object data )
    {
      if( data == null )
        return null;

      var type = data.GetType( );
      var isValueType = type.IsValueType || ( type == typeof( String ) );

      return isValueType ? data : data.ToString( );
    }

    #endregion Public methods
  }
}

/*
 * Imports the values of a generic dictionary and drops its keys by reusing CollectionImporter. The
 * element type becomes the dictionary's second type argument, and each enumerated entry is
 * unwrapped by reading its Value property through reflection. A non-generic dictionary throws
 * before any cell is written.
 */
#region NameSpaces

using System;
using System.Collections;

#endregion NameSpaces

namespace Xceed.Workbooks.NET
{
  internal class DictionaryImporter : CollectionImporter
  {
    #region Constructor

    internal DictionaryImporter( IDictionary dictionary )
      : base( dictionary )
    {
    }

    #endregion Constructor

    #region Internal methods
    internal override Type GetElementType( )
    {
      var args = this.m_collection.GetType( ).GetGenericArguments( );
      if( args.Length != 2 )
        throw new InvalidOperationException( "DictionaryImporter should import data from an IDictionary with 2 arguments." );

      return args[ 1 ];
    }

    internal override object GetItem( object item )
    {
      return item.GetType( ).GetProperty( "Value" ).GetValue( item, null );
    }

    #endregion Internal methods
  }
}

/*
 * Base exception for the SSH layer: constructors take a finished message or build one with
 * String.Format, serialization passes straight through to Exception, and ToString<T> joins any
 * sequence into one comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Xceed.SSH.Core
{

  [Serializable]
  public class SSHException : Exception
  {
    public SSHException()
    {
    }
    public SSHException( string message )
      : base( message )
    {
    }
    public SSHException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
    /// <summary>
    /// String.Format runs before the base constructor, so a placeholder with no matching argument,
    /// such as "{1}" with one argument, throws FormatException instead of creating the exception.
    /// </summary>
    public SSHException( string format, params object[] args )
      : base( String.Format( format, args ) )
    {
    }
    public SSHException( Exception innerException, string format, params object[] args )
      : base( String.Format( format, args ), innerException )
    {
    }
    protected SSHException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
      : base( info, context )
    {
    }

    public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
    {
      if( info == null )
      {
        throw new ArgumentNullException( "info" );
      }

      base.GetObjectData( info, context );

    }

    public static string ToString<T>( IEnumerable<T> list )
    {
      return ToString<T>( list, null );
    }

    public delegate string ToStringFormatter<T>( T obj );
    /// <summary>
    /// A null list gives an empty string and a null element without a formatter throws
    /// NullReferenceException; 1, 2, 3 yields "1, 2, 3", and because a separator is added only once
    /// text exists, items rendering as empty at the start add none.
    /// </summary>
    public static string ToString<T>( IEnumerable<T> list, ToStringFormatter<T> formatter )
    {
      if( list == null )
        return String.Empty;

      StringBuilder listBuilder = new StringBuilder();
      foreach( T obj in list )
      {
        if( listBuilder.Length > 0 )
          listBuilder.Append( ", " );

        string str_value;
        if( formatter != null )
          str_value = formatter( obj );
        else
          str_value = obj.ToString();

        listBuilder.Append( str_value );
      }

      return listBuilder.ToString();
    }

  }
}

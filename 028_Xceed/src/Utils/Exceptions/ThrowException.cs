/*
 * Static helpers that each build the named framework exception from their arguments and throw it.
 * The class cannot be instantiated, so callers use it only through these methods.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
  internal class ThrowException
  {
    private ThrowException()
    {
      // prevent instantiation
    }

    static public void ThrowArgumentException(string message, string paramName, Exception innerExcept)
    {
      throw new ArgumentException(message, paramName, innerExcept);
    }

    static public void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
    {
      throw new ArgumentOutOfRangeException( paramName, value, message );
    }

    static public void ThrowLicenseException( Type type, object instance, string message )
    {
      throw new LicenseException( type, instance, message );
    }
  }
}

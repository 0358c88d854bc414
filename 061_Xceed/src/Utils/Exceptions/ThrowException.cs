/*
 * Static helpers, with a private constructor, that each throw at once and never return: two build
 * the framework argument exceptions from their parameters, and ThrowLicenseException throws a
 * plain System.Exception carrying only the message.
 */
using System;


namespace Xceed.Utils.Exceptions
{
  class ThrowException
  {
    private ThrowException()
    {
    }

    public static void ThrowArgumentException( string message, string paramName, Exception innerExcept )
    {
      throw new ArgumentException( message, paramName, innerExcept );
    }

    public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
    {
      throw new ArgumentOutOfRangeException( paramName, value, message );
    }

    public static void ThrowLicenseException( Type type, object instance, string message )
    {
      throw new System.Exception( message );
    }

  }
}

/*
 * Tells whether an exception belongs to a fixed set of framework exception types, here called
 * public.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Reflection;

namespace Xceed.Utils.Exceptions
{
  internal class ExceptionFilter
  {
    public static bool IsPublicException( Exception exception )
    {
      // Each is test also matches subclasses, like ArgumentNullException; a null argument matches
      // nothing and yields false.
      return ( ( exception is ExecutionEngineException )
            || ( exception is LicenseException )
            || ( exception is OutOfMemoryException )
            || ( exception is SecurityException )
            || ( exception is UnauthorizedAccessException )
            || ( exception is ArgumentException )
            || ( exception is TargetInvocationException ) );
    }
  }
}

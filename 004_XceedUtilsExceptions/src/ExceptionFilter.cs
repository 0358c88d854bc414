/*
 * Reports whether an exception belongs to a fixed set of six types, including types derived from
 * them.
 */
namespace Xceed.Utils.Exceptions
{
  internal class ExceptionFilter
  {
    public static bool IsPublicException(System.Exception exception)
    {
      // Each is check also matches subclasses, so ArgumentNullException returns true, while a
      // plain IOException returns false.
      return ((exception is System.OutOfMemoryException) || (exception is System.Security.SecurityException) ||
        (exception is System.UnauthorizedAccessException) || (exception is System.IO.PathTooLongException) ||
        (exception is System.ArgumentException) || (exception is System.Reflection.TargetInvocationException));
    }
  }
}

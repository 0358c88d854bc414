/*
 * Tells whether an exception belongs to a fixed set of types, listed below, that are to be treated
 * as public. Subclasses also match through "is", so ArgumentNullException counts as an
 * ArgumentException.
 */
using System;
using System.IO;


namespace Xceed.Utils.Exceptions
{
	internal class ExceptionFilter
	{


		public static bool IsPublicException( Exception exception )
		{			
			if( ( exception is System.ComponentModel.LicenseException ) ||
				( exception is System.OutOfMemoryException ) ||
				( exception is System.Security.SecurityException ) ||
				( exception is System.UnauthorizedAccessException) ||
				( exception is PathTooLongException ) ||
				( exception is ArgumentException ) ||
				( exception is System.Reflection.TargetInvocationException ) )
			{
				return true;
			}

			return false;
		}
	}
}

/*
 * Writes formatted trace lines to an optional shared writer. The Conditional attribute drops calls
 * to WriteLine from builds without DEBUG, and the lock keeps lines from concurrent threads whole.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Xceed.Utils.Threading
{
	internal class Log
	{
		#region public static properties

		public static TextWriter TraceWriter
		{
			set
			{
				mg_textWriter = value;
			}
			get
			{
				return mg_textWriter;
			}
		}

		#endregion


		#region public static methods

		[Conditional( "DEBUG" )]
		public static void WriteLine( String format, params object[] arg0 )
		{
			if( mg_textWriter != null )
			{
				lock( mg_lock )
				{
					mg_textWriter.WriteLine( format, arg0 );
				}
			}

			String.Format( format, arg0 );
		}
		#endregion

		#region private static members

		private static TextWriter mg_textWriter = null;
		private static object mg_lock = new Object();
		#endregion

	}
}

using System;
using System.Linq;
using System.Reflection;

namespace Examples
{
  /// <summary>
  /// Starts the example of the library named first on the command line: a class of this
  /// assembly named "&lt;Library&gt;Example" with a static Run(string[]) method.
  /// </summary>
  public static class Program
  {
    public static int Main( string[] args )
    {
      var examples = typeof( Program ).Assembly.GetTypes()
        .Where( t => t.Name.EndsWith( "Example" ) && t.GetMethod( "Run", BindingFlags.Public | BindingFlags.Static ) != null )
        .ToDictionary( t => t.Name.Substring( 0, t.Name.Length - "Example".Length ).ToLowerInvariant() );

      Type example;
      if( args.Length == 0 || !examples.TryGetValue( args[ 0 ].ToLowerInvariant(), out example ) )
      {
        Console.Error.WriteLine( "usage: Examples.exe <library> <args>; libraries: " + string.Join( ", ", examples.Keys.OrderBy( k => k ) ) );
        return 2;
      }

      return ( int )example.GetMethod( "Run" ).Invoke( null, new object[] { args.Skip( 1 ).ToArray() } );
    }
  }
}

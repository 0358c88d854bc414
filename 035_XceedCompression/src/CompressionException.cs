using System;
using System.IO;

namespace Xceed.Compression
{
  //<summary>
  // This class represents the base type exception of all
  // the exceptions which could be thrown by the compression
  // library.
  //</summary>
  public class CompressionException : System.IO.IOException
  {
    public CompressionException( string message )
      : base( message )
    {
    }

    public CompressionException( string message, System.Exception inner )
      : base( message, inner )
    {
    }
  }
}

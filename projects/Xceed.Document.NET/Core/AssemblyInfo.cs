using System.Runtime.CompilerServices;

// 058 (Xceed.PDFCreator.NET) builds on the document's internals; the tests begin behind the licence check through Licenser.Unlock.
[assembly: InternalsVisibleTo( "Xceed.PDFCreator.NET" )]
[assembly: InternalsVisibleTo( "Xceed.Document.NET.Tests" )]

internal static class _XceedVersionInfo
{
  public const string BaseVersion = "1.8";
  public const string Version = "1.8.21063.12590";
}

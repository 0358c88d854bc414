// Tests begin behind the licence check by setting the internal licence through reflection.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Pdf.Tests" )]

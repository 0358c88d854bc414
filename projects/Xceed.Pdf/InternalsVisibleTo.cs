// Tests begin behind the licence check through the internal Licenser.Unlock().
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Pdf.Tests" )]

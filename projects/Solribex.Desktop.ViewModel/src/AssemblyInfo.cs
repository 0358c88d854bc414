using System.Runtime.CompilerServices;

// The tests run the grid's column order rule under Mono, where no WPF type loads.
[assembly: InternalsVisibleTo( "Solribex.Desktop.ViewModel.Tests" )]

// GenericFieldViewModel imports this namespace of the view-model library; nothing it calls is left in it.
namespace Solribex.Desktop.ViewModel.Helpers
{
}

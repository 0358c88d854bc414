// GenericFieldViewModel imports this namespace of the view-model library; nothing it calls is left in it.
namespace Solribex.Desktop.ViewModel.Helpers
{
}

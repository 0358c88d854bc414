// Namespaces the files import whose types of the full Toolkit none of them uses.
namespace Xceed.Wpf.Toolkit.Core.Input
{
}

namespace Xceed.Wpf.Toolkit.MvvmGalaSoft.Messaging
{
}

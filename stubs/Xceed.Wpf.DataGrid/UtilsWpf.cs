// Stand-in: namespaces 029 imports that hold none of the types it uses (each declared with an empty class).
namespace Xceed.Utils.Reflection { internal static class Namespace { } }
namespace Xceed.Utils.Debug { internal static class Namespace { } }
namespace Xceed.Utils.Threading { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.Markup { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.Converters { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.ValidationRules { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.MarkupExtensions { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.Atomic { internal static class Namespace { } }

namespace Xceed.Wpf.DataGrid.FilterControls { internal static class Namespace { } }

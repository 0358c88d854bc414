// Stand-in: the WPF helpers of Xceed.Utils that 029 calls (deferred states, timers, drag and drop).
using System;
using System.Windows;
using System.Windows.Threading;

namespace Xceed.Utils.Wpf
{


}

namespace Xceed.Utils.Reflection { internal static class Namespace { } }
namespace Xceed.Utils.Debug { internal static class Namespace { } }
namespace Xceed.Utils.Threading { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.Markup { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.Converters { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.ValidationRules { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.MarkupExtensions { internal static class Namespace { } }
namespace Xceed.Wpf.DataGrid.Atomic { internal static class Namespace { } }

namespace Xceed.Wpf.DataGrid.FilterControls { internal static class Namespace { } }

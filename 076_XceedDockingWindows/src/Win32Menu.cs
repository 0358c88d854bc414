using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xceed.Utils.Win32;

namespace Xceed.DockingWindows
{
}

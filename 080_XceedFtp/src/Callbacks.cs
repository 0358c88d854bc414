using Xceed.Ftp;
using Xceed.Utils;

using Xceed.FileSystem;

#pragma warning disable 67

namespace Xceed.Ftp
{
}

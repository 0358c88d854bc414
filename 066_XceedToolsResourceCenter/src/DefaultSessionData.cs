/*
 * Concrete session used as the static default instance; it inherits all DataGrid settings
 * unchanged.
 */
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter
{
  internal class DefaultSessionData : DGPSessionData
  {
    public DefaultSessionData()
    {
    }
  }
}

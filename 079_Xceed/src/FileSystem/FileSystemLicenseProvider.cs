/*
 * Gives the base license provider this product's identifier and one allowed version tag, (1, 0),
 * used for the registry lookup and for key validation.
 */
using Xceed.Utils.Licensing;

namespace Xceed.FileSystem
{
	internal class FileSystemLicenseProvider : XceedLicenseProvider
	{
		public override ProductId ProductId { get { return ProductId.FileSystemNETicense;} }

		public override XceedLicense.VersionTag[] AllowedVersions
		{
			get
			{
				XceedLicense.VersionTag[] ver = new XceedLicense.VersionTag[1];
				ver[0] = new XceedLicense.VersionTag( 1, 0 ); // eqv. 1.0.27.0
				return ver;
			}
		}
	}
}

/*
 * Holds process-wide licensing state for the grid and checks version-dependent features against
 * it. A key assigned through LicenseKey is turned into a license object by
 * GridLicense.CreateLicense. For a grid product with a major version above 2, the same key is also
 * forwarded to the validation and editors licensers. When no key was ever set, the first
 * verification builds a license from an empty key. Each Allow property compares the license's
 * major and minor version with a feature threshold, and VerifyLicense(FeatureID) maps a feature to
 * its property, throwing a license exception when the check fails. A flag set by Unlock bypasses
 * every check; all state lives in three static fields shared across the process.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Xceed.Grid;
namespace Xceed.Grid
{
    public static class Licenser
    {
        /// <summary>
        /// The setter rejects null. It replaces the current license and records the key only after
        /// license creation and forwarding have finished without throwing.
        /// </summary>
        public static string LicenseKey
        {
            get
            {
                return Licenser._licenseKey;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LicenseKey");
                }
                // If an earlier call left a license that reports IsFromRegistry, assigning a key
                // now throws, so the order of calls matters: the key has to be set before anything
                // creates the license that way.
                if (Licenser._license != null && Licenser._license.IsFromRegistry)
                {
                    Xceed.Utils.Exceptions.ThrowException.ThrowLicenseException(null, null, typeof(Licenser).FullName + ".LicenseKey must be set to a valid trial or registered license key before InitializeComponent is called. Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception.");
                }
                // If CreateLicense throws, both _license and _licenseKey keep their previous
                // values, because the key is stored last.
                Licenser._license = GridLicense.CreateLicense(value, typeof(Licenser));
                // Example: a grid key with VersionMajor 3 is also assigned to the validation and
                // editors licensers, while a major-2 key or another product's key is not.
                if (Licenser._license.Product == Xceed.Utils.Licensing.LicenseProduct.XceedGridNET && Licenser._license.VersionMajor > 2)
                {
                    Xceed.Validation.Licenser.LicenseKey = value;
                    Xceed.Editors.Licenser.LicenseKey = value;
                }
                Licenser._licenseKey = value;
            }
        }

        /// <summary>
        /// Sets the flag that makes both VerifyLicense overloads return at once and makes every
        /// Allow property and IsLicenseValid return true. The link demand limits direct callers to
        /// assemblies signed with the given strong-name key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2")]
        [StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2")]
        public static void Unlock()
        {
            Licenser.s_fullyUnlock = true;
        }

        /// <summary>
        /// Creates the license lazily from an empty key when none exists, so later checks have a
        /// license object to read versions from.
        /// </summary>
        internal static void VerifyLicense()
        {
            if (Licenser.s_fullyUnlock)
            {
                return;
            }
            if (Licenser._license == null)
            {
                Licenser._license = GridLicense.CreateLicense(string.Empty, typeof(Licenser));
            }
        }

        internal static void VerifyLicense(FeatureID featureId)
        {
            if (Licenser.s_fullyUnlock)
            {
                return;
            }
            // Makes sure a license exists. The null check that follows covers CreateLicense
            // returning null, in which case no feature is refused.
            Licenser.VerifyLicense();
            if (Licenser._license == null)
            {
                return;
            }
            // text stays null when the feature is allowed or has no check; otherwise it names the
            // feature and its minimum version, and a non-null value triggers the failure path
            // below.
            string text = null;
            switch (featureId)
            {
                case FeatureID.ShowUnlikedColumns:
                    if (!Licenser.AllowShowUnlikedColumns)
                    {
                        text = "GenerateFromType feature available in Xceed Grid for .NET v2.1 or higher";
                    }
                    break;
                case FeatureID.MasterDetail:
                    if (!Licenser.AllowMasterDetail)
                    {
                        text = "Master-Detail feature available in Xceed Grid for .NET v2.0 or higher";
                    }
                    break;
                case FeatureID.ErrorDescription:
                    if (!Licenser.AllowErrorDescription)
                    {
                        text = "ErrorDescription feature available in Xceed Grid for .NET v2.2 or higher";
                    }
                    break;
                case FeatureID.SingleClickEdit:
                    if (!Licenser.AllowSingleClickEdit)
                    {
                        text = "SingleClickEdit feature available in Xceed Grid for .NET v2.1 or higher";
                    }
                    break;
                case FeatureID.CellEditorManager:
                    if (!Licenser.AllowCellEditorManager)
                    {
                        text = "CellEditorManager feature available in Xceed Grid for .NET v3.0 or higher";
                    }
                    break;
                case FeatureID.CellViewerManager:
                    if (!Licenser.AllowCellViewerManager)
                    {
                        text = "CellViewerManager feature available in Xceed Grid for .NET v3.0 or higher";
                    }
                    break;
                case FeatureID.CellEditorDisplayConditions:
                    if (!Licenser.AllowCellEditorDisplayConditions)
                    {
                        text = "CellEditorDisplayConditions feature available in Xceed Grid for .NET v3.0 or higher";
                    }
                    break;
                // Accessibility and UIStyle leave text null, so this method never refuses them.
                case FeatureID.Accessibility:
                    break;
                case FeatureID.Reporting:
                    if (!Licenser.AllowReporting)
                    {
                        text = "Reporting feature available in Xceed Grid for .NET v3.0 or higher";
                    }
                    break;
                case FeatureID.FixedColumn:
                    if (!Licenser.AllowFixedColumn)
                    {
                        text = "Fixed columns feature available in Xceed Grid for .NET v3.1 or higher";
                    }
                    break;
                case FeatureID.ExcelExporter:
                    if (!Licenser.AllowExcelExport)
                    {
                        text = "Excel XML Spreadsheet exportation feature available in Xceed Grid for .NET v3.2 or higher";
                    }
                    break;
                case FeatureID.UIStyle:
                    break;
                case FeatureID.GradientMap:
                    if (!Licenser.AllowGradientMap)
                    {
                        text = "Gradient map feature available in Xceed Grid for .NET v3.5 or higher";
                    }
                    break;
                case FeatureID.CellsVirtualization:
                    if (!Licenser.AllowCellsVirtualization)
                    {
                        text = "Cells virtualization available in Xceed Grid for .NET v3.6 or higher";
                    }
                    break;
            }
            // The upgrade notice is passed the license version and product before the exception is
            // thrown. Example: a 3.1 license requesting ExcelExporter fails AllowExcelExport,
            // which needs 3.2, so the message starts "You are using a v3.1".
            if (text != null)
            {
                Licenser._license.DisplayFeatureRequireUpgrade(Licenser._license.VersionMajor, Licenser._license.VersionMinor, Licenser._license.Product, text);
                Xceed.Utils.Exceptions.ThrowException.ThrowLicenseException(null, null, string.Concat(new object[]
                {
                    "You are using a v",
                    Licenser._license.VersionMajor,
                    ".",
                    Licenser._license.VersionMinor,
                    " registered license key but are accessing the ",
                    text,
                    "."
                }));
            }
        }

        /// <summary>
        /// Null until a key is assigned or a VerifyLicense call has created a license.
        /// </summary>
        internal static Xceed.Utils.Licensing.XceedLicense License
        {
            get
            {
                return Licenser._license;
            }
        }

        /// <summary>
        /// All version gates share one shape: unlocked, or a license exists and either its major is
        /// above the threshold or it equals it with a minor at least the threshold. For this 2.2
        /// gate, 2.2 and 3.0 pass while 2.1 fails.
        /// </summary>
        internal static bool AllowErrorDescription
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 2 || (Licenser._license.VersionMajor == 2 && Licenser._license.VersionMinor >= 2)));
            }
        }

        /// <summary>
        /// Same 2.1 threshold as AllowSingleClickEdit and AllowAccessibility: 2.0 fails, 2.1
        /// passes.
        /// </summary>
        internal static bool AllowShowUnlikedColumns
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 2 || (Licenser._license.VersionMajor == 2 && Licenser._license.VersionMinor >= 1)));
            }
        }

        internal static bool AllowSingleClickEdit
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 2 || (Licenser._license.VersionMajor == 2 && Licenser._license.VersionMinor >= 1)));
            }
        }

        internal static bool AllowAccessibility
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 2 || (Licenser._license.VersionMajor == 2 && Licenser._license.VersionMinor >= 1)));
            }
        }

        /// <summary>
        /// Checks the major version only, so any 2.x or later license passes and 1.x fails;
        /// AllowUIStyle uses the same rule.
        /// </summary>
        internal static bool AllowMasterDetail
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && Licenser._license.VersionMajor >= 2);
            }
        }

        internal static bool AllowUIStyle
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && Licenser._license.VersionMajor >= 2);
            }
        }

        /// <summary>
        /// Any 3.x or later license passes, including 3.0; the viewer, display-conditions and
        /// reporting gates use the same rule.
        /// </summary>
        internal static bool AllowCellEditorManager
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && Licenser._license.VersionMajor >= 3);
            }
        }

        internal static bool AllowCellViewerManager
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && Licenser._license.VersionMajor >= 3);
            }
        }

        internal static bool AllowCellEditorDisplayConditions
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && Licenser._license.VersionMajor >= 3);
            }
        }

        internal static bool AllowReporting
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && Licenser._license.VersionMajor >= 3);
            }
        }

        /// <summary>
        /// 3.1 threshold: 3.0 fails, while 3.1 and 4.0 pass because a higher major skips the minor
        /// comparison.
        /// </summary>
        internal static bool AllowFixedColumn
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 3 || (Licenser._license.VersionMajor == 3 && Licenser._license.VersionMinor >= 1)));
            }
        }

        /// <summary>
        /// 3.2 threshold: a 3.1 license is refused Excel export.
        /// </summary>
        internal static bool AllowExcelExport
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 3 || (Licenser._license.VersionMajor == 3 && Licenser._license.VersionMinor >= 2)));
            }
        }

        /// <summary>
        /// 3.5 threshold: 3.4 fails, while 3.5 and 4.0 pass.
        /// </summary>
        internal static bool AllowGradientMap
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 3 || (Licenser._license.VersionMajor == 3 && Licenser._license.VersionMinor >= 5)));
            }
        }

        /// <summary>
        /// 3.6 threshold: 3.5 fails, while 3.6 and any 4.x pass.
        /// </summary>
        internal static bool AllowCellsVirtualization
        {
            get
            {
                return Licenser.s_fullyUnlock || (Licenser.IsLicenseValid() && (Licenser._license.VersionMajor > 3 || (Licenser._license.VersionMajor == 3 && Licenser._license.VersionMinor >= 6)));
            }
        }

        /// <summary>
        /// Returns true whenever a license object exists or the class is unlocked, without
        /// inspecting the license itself. Refusing a feature is left to the version comparisons in
        /// the Allow properties.
        /// </summary>
        internal static bool IsLicenseValid()
        {
            return Licenser.s_fullyUnlock || Licenser._license != null;
        }

        /// <summary>
        /// Shared license object; it is replaced on each LicenseKey assignment and created lazily
        /// by VerifyLicense when still null.
        /// </summary>
        private static Xceed.Utils.Licensing.XceedLicense _license = null;

        /// <summary>
        /// Last key accepted by the setter; it stays at its initial value when the license was
        /// created lazily.
        /// </summary>
        private static string _licenseKey = string.Empty;

        /// <summary>
        /// No member of this class sets it back to false once Unlock has run.
        /// </summary>
        private static bool s_fullyUnlock = false;
    }
}

/*
 * Internal string constants that keep version and design-assembly name values in one place.
 */
using System;
namespace Xceed.Editors
{
	internal class _XceedVersionInfo
	{
		#region Constant and Readonly Declarations

		/// <summary>
		/// Const values are inlined into calling code when it is compiled.
		/// </summary>
		public const string Version = "3.3.0";

		public const string DesignFullName = "Xceed.Editors.Design";
		public const string FrameworkVersion = "4.0.30319";
		#endregion Constant and Readonly Declarations
	}
}

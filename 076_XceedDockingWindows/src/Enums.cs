namespace Xceed.DockingWindows
{
	#region Internal Enumerations (2)

	/// <summary>
	/// The side that RightEdgeTabStrip is anchored to.
	/// </summary>
	internal enum AutoHidePosition
	{
		/// <summary>
		/// Same order as the first four DockPosition members, but a separate type with no Group
		/// value.
		/// </summary>
		Left,
		Top,
		Right,
		Bottom
	} 

	internal enum FeatureID
	{
		/// <summary>
		/// Each member is a single bit, so TabbedMDI | VS2005Style gives 0x0003.
		/// </summary>
		NoFeatureSpecified = 0x0000,
		TabbedMDI = 0x0001,
		VS2005Style = 0x0002
	} 

	#endregion Internal Enumerations
}

/// <summary>
/// Holds assembly version and strong-name constants as compile-time strings, with the build and
/// revision numbers kept in a shared class that the version string builds on.
/// </summary>
internal static class _XceedVersionInfo
{
	public const string BaseVersion			= "4.0";
	/// <summary>
	/// Concatenated at compile time with BuildRevision, this gives "4.0.25103.5784".
	/// </summary>
	public const string Version				= "4.0" + _XceedVersionInfoCommon.BuildRevision;
	public const string PublicKeyToken		= "ba83ff368b7563c6";
	public const string PublicKey			= "002400000480000094000000060200000024000052534131000400000100010" +
												"071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454" +
												"770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18B" +
												"EB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46E" +
												"F9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
};

internal static class _XceedVersionInfoCommon
{
	public const string Build				= "25103";
	public const string Revision			= "5784";
	/// <summary>
	/// Yields ".25103.5784", and the leading dot lets it be appended directly to a base version.
	/// </summary>
	public const string BuildRevision		= "." + Build + "." + Revision;
	/// <summary>
	/// Holds the same hex text as the PublicKey in the other class.
	/// </summary>
	public const string PublicKey			= "002400000480000094000000060200000024000052534131000400000100010" +
												"071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454" +
												"770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18B" +
												"EB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46E" +
												"F9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
};

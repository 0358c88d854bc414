/*
 * Names the COM VARIANT type codes, stored as a 16-bit unsigned value like the vt field of a
 * VARIANT.
 */
namespace Xceed.Utils.Threading
{
  internal enum VARTYPE : ushort
	{
		VT_EMPTY	= 0,
		VT_NULL	= 1,
		VT_I2	= 2,
		VT_I4	= 3,
		VT_R4	= 4,
		VT_R8	= 5,
		VT_CY	= 6,
		VT_DATE	= 7,
		VT_BSTR	= 8,
		VT_DISPATCH	= 9,
		VT_ERROR	= 10,
		VT_BOOL	= 11,
		VT_VARIANT	= 12,
		VT_UNKNOWN	= 13,
		VT_DECIMAL	= 14,
		VT_I1	= 16,
		VT_UI1	= 17,
		VT_UI2	= 18,
		VT_UI4	= 19,
		VT_I8	= 20,
		VT_UI8	= 21,
		VT_INT	= 22,
		VT_UINT	= 23,
		VT_VOID	= 24,
		VT_HRESULT	= 25,
		/// <summary>
		/// VT_FILETIME is 64, far above the other codes, as in the COM numbering.
		/// </summary>
		VT_FILETIME	= 64
  }
}

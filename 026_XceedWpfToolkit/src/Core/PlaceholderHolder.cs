/*
 * Keeps a private static object slot that IsInstanceMissing tests for null and GetInstance returns
 * cast to this type; both constructors begin by calling static methods of other types.
 */
namespace Xceed.Wpf.Toolkit.Core
{
	internal class PlaceholderHolder
	{
		static PlaceholderHolder()
		{
			edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.awtxtt9Xgua();
		}

		internal static bool IsInstanceMissing()
		{
			return instance == null;
		}

		internal static PlaceholderHolder GetInstance()
		{
			return (PlaceholderHolder)instance;
		}

		public PlaceholderHolder()
		{
			edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.lhLizcmNMK6();
			w3RMmuxapNVMmI9Bs744.gUDiY4xa2Mlk1fT9k9CK.FZQxBs920vP();
		}

		private static object instance;
	}
}

namespace Xceed.Editors {
  /// <summary>
  /// Holds only static members: the Win32 locale lookups and the LCTYPE codes passed to them. It is
  /// abstract so it is never instantiated.
  /// </summary>
  internal abstract class SystemRegionalConstants {
    /// <summary>
    /// Reads the current user's locale ID. It is queried again on every lookup, so a change to the
    /// user's regional settings is picked up by the next call.
    /// </summary>
    public static uint GetUserDefaultLCID()
    {
      // kernel32 exists only on Windows; elsewhere the user's locale is the current culture.
      if( Xceed.Utils.Win32.User32.IsUnix )
        return ( uint )System.Globalization.CultureInfo.CurrentCulture.LCID;

      return GetUserDefaultLCIDNative();
    }

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="GetUserDefaultLCID")]
    private static extern uint GetUserDefaultLCIDNative();

    /// <summary>
    /// The buffer is filled in characters, and cchData is its size in characters. The function
    /// returns the number of characters written, including the terminating null, or 0 on failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern int GetLocaleInfo(uint Locale, uint LCType,
      [System.Runtime.InteropServices.Out()] System.Text.StringBuilder lpLCData, int cchData);

    /// <summary>
    /// Returns the user's locale value for one LOCALE_* code below, as a string. If the lookup
    /// fails, it returns an empty string rather than throwing.
    /// </summary>
    public static string GetRegionalParam(uint lInfo) {
      // Without kernel32 the first day of the week (0 = Monday) comes from the current culture;
      // other lookups fail and give an empty string.
      if( Xceed.Utils.Win32.User32.IsUnix )
        return ( lInfo == LOCALE_IFIRSTDAYOFWEEK ) ? ( ( ( int )System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 6 ) % 7 ).ToString() : string.Empty;

      // A 256-character buffer is used. Values longer than that cause the lookup to fail, and the
      // method then returns an empty string.
      System.Text.StringBuilder sb = new System.Text.StringBuilder(256);

      // For native digits, this path is taken only when the low four bits of the locale ID are
      // nonzero. In that case, ten characters are decoded from the fixed byte map using the locale
      // ID as the code page.
      if(lInfo == LOCALE_SNATIVEDIGITS && (GetUserDefaultLCID() & 0xf) != 0) {
        // The start offset is (LCID & 0xd) * 10 - 10. For example, with LCID 0x0409, 0x9 & 0xd =
        // 9, so the offset is 80 and bytes 80 to 89 are read.
        return (System.Text.Encoding.GetEncoding((int)GetUserDefaultLCID())).GetString(LOCALE_FIXED_DIGIT_MAP, (((int)GetUserDefaultLCID()) & 0xd) * 10 - 10, 10);
      }

      // The LCID is queried again here rather than cached, so it matches the branch above within
      // the same call.
      int iRetVal = GetLocaleInfo(GetUserDefaultLCID(), lInfo, sb, sb.Capacity);

      // The returned count includes the terminating null, so taking iRetVal - 1 characters drops
      // it. For example, a return of 2 for "," yields a one-character string. A return of 0 means
      // failure and maps to an empty string.
      if(iRetVal > 0)
        return (sb.ToString()).Substring(0, iRetVal - 1);
      else
        return string.Empty;
    }

    /// <summary>
    /// These are Win32 LCTYPE codes passed as lInfo. Their values must match what GetLocaleInfo
    /// expects, so do not renumber them.
    /// </summary>
    public static readonly uint LOCALE_SYSTEM_DEFAULT = 0x0400;    // system default language ID
    public static readonly uint LOCALE_ILANGUAGE = 0x00000001;   // language id
    public static readonly uint LOCALE_SLANGUAGE = 0x00000002;   // localized name of language
    public static readonly uint LOCALE_SENGLANGUAGE = 0x00001001;   // English name of language
    public static readonly uint LOCALE_SABBREVLANGNAME = 0x00000003;   // abbreviated language name
    public static readonly uint LOCALE_ICOUNTRY = 0x00000005;   // country code
    public static readonly uint LOCALE_SCOUNTRY = 0x00000006;   // localized name of country
    public static readonly uint LOCALE_SENGCOUNTRY = 0x00001002;   // English name of country
    public static readonly uint LOCALE_SABBREVCTRYNAME = 0x00000007;   // abbreviated country name (Codepage 437 character set specific)
    public static readonly uint LOCALE_SNATIVECTRYNAME = 0x00000008;   // native name of country
    public static readonly uint LOCALE_IDEFAULTLANGUAGE = 0x00000009;   // default language id
    public static readonly uint LOCALE_IDEFAULTCOUNTRY = 0x0000000A;   // default country code
    public static readonly uint LOCALE_IDEFAULTCODEPAGE = 0x0000000B;   // default oem code page
    public static readonly uint LOCALE_IDEFAULTANSICODEPAGE = 0x00001004;   // default ansi code page
    public static readonly uint LOCALE_IDEFAULTMACCODEPAGE = 0x00001011;   // default mac code page
    public static readonly uint LOCALE_SLIST = 0x0000000C;		// list item separator
    public static readonly uint LOCALE_IMEASURE = 0x0000000D;		// 0 = metric, 1 = US
    public static readonly uint LOCALE_SDECIMAL = 0x0000000E;		// decimal separator
    public static readonly uint LOCALE_STHOUSAND = 0x0000000F;		// thousand separator
    public static readonly uint LOCALE_SGROUPING = 0x00000010;		// digit grouping
    public static readonly uint LOCALE_IDIGITS = 0x00000011;		// number of fractional digits
    public static readonly uint LOCALE_ILZERO = 0x00000012;		// leading zeros for decimal
    public static readonly uint LOCALE_INEGNUMBER = 0x00001010;		// negative number mode
    public static readonly uint LOCALE_SNATIVEDIGITS = 0x00000013;		// native ascii 0-9

    public static readonly uint LOCALE_SCURRENCY = 0x00000014;	// local monetary symbol
    public static readonly uint LOCALE_SINTLSYMBOL = 0x00000015;	// intl monetary symbol
    public static readonly uint LOCALE_SMONDECIMALSEP = 0x00000016;	// monetary decimal separator
    public static readonly uint LOCALE_SMONTHOUSANDSEP = 0x00000017;	// monetary thousand separator
    public static readonly uint LOCALE_SMONGROUPING = 0x00000018;	// monetary grouping
    public static readonly uint LOCALE_ICURRDIGITS = 0x00000019;	// # local monetary digits
    public static readonly uint LOCALE_IINTLCURRDIGITS = 0x0000001A;	// # intl monetary digits
    public static readonly uint LOCALE_ICURRENCY = 0x0000001B;	    // positive currency mode
    public static readonly uint LOCALE_INEGCURR = 0x0000001C;	    // negative currency mode

    public static readonly uint LOCALE_SDATE = 0x0000001D;		// date separator
    public static readonly uint LOCALE_STIME = 0x0000001E;		// time separator
    public static readonly uint LOCALE_SSHORTDATE = 0x0000001F;		// short date format string
    public static readonly uint LOCALE_SLONGDATE = 0x00000020;		// long date format string
    public static readonly uint LOCALE_STIMEFORMAT = 0x00001003;		// time format string
    public static readonly uint LOCALE_IDATE = 0x00000021;		// short date format ordering
    public static readonly uint LOCALE_ILDATE = 0x00000022;		// long date format ordering
    public static readonly uint LOCALE_ITIME = 0x00000023;		// time format specifier
    public static readonly uint LOCALE_ITIMEMARKPOSN = 0x00001005;		// time marker position
    public static readonly uint LOCALE_ICENTURY = 0x00000024;		// century format specifier (short date)
    public static readonly uint LOCALE_ITLZERO = 0x00000025;		// leading zeros in time field
    public static readonly uint LOCALE_IDAYLZERO = 0x00000026;		// leading zeros in day field (short date)
    public static readonly uint LOCALE_IMONLZERO = 0x00000027;		// leading zeros in month field (short date)
    public static readonly uint LOCALE_S1159 = 0x00000028;		// AM designator
    public static readonly uint LOCALE_S2359 = 0x00000029;		// PM designator
    public static readonly uint LOCALE_ICALENDARTYPE = 0x00001009;   // type of calendar specifier
    public static readonly uint LOCALE_IOPTIONALCALENDAR = 0x0000100B;   // additional calendar types specifier
    public static readonly uint LOCALE_IFIRSTDAYOFWEEK = 0x0000100C;   // first day of week specifier
    public static readonly uint LOCALE_IFIRSTWEEKOFYEAR = 0x0000100D;   // first week of year specifier

    /// <summary>
    /// Day 1 is Monday and day 7 is Sunday. This differs from System.DayOfWeek, where Sunday is 0,
    /// so index carefully when mapping between the two.
    /// </summary>
    public static readonly uint LOCALE_SDAYNAME1 = 0x0000002A;		// long name for Monday
    public static readonly uint LOCALE_SDAYNAME2 = 0x0000002B;		// long name for Tuesday
    public static readonly uint LOCALE_SDAYNAME3 = 0x0000002C;		// long name for Wednesday
    public static readonly uint LOCALE_SDAYNAME4 = 0x0000002D;		// long name for Thursday
    public static readonly uint LOCALE_SDAYNAME5 = 0x0000002E;		// long name for Friday
    public static readonly uint LOCALE_SDAYNAME6 = 0x0000002F;		// long name for Saturday
    public static readonly uint LOCALE_SDAYNAME7 = 0x00000030;		// long name for Sunday
    public static readonly uint LOCALE_SABBREVDAYNAME1 = 0x00000031;		// abbreviated name for Monday
    public static readonly uint LOCALE_SABBREVDAYNAME2 = 0x00000032;		// abbreviated name for Tuesday
    public static readonly uint LOCALE_SABBREVDAYNAME3 = 0x00000033;		// abbreviated name for Wednesday
    public static readonly uint LOCALE_SABBREVDAYNAME4 = 0x00000034;		// abbreviated name for Thursday
    public static readonly uint LOCALE_SABBREVDAYNAME5 = 0x00000035;		// abbreviated name for Friday
    public static readonly uint LOCALE_SABBREVDAYNAME6 = 0x00000036;		// abbreviated name for Saturday
    public static readonly uint LOCALE_SABBREVDAYNAME7 = 0x00000037;		// abbreviated name for Sunday
    public static readonly uint LOCALE_SMONTHNAME1 = 0x00000038;		// long name for January
    public static readonly uint LOCALE_SMONTHNAME2 = 0x00000039;		// long name for February
    public static readonly uint LOCALE_SMONTHNAME3 = 0x0000003A;		// long name for March
    public static readonly uint LOCALE_SMONTHNAME4 = 0x0000003B;		// long name for April
    public static readonly uint LOCALE_SMONTHNAME5 = 0x0000003C;		// long name for May
    public static readonly uint LOCALE_SMONTHNAME6 = 0x0000003D;		// long name for June
    public static readonly uint LOCALE_SMONTHNAME7 = 0x0000003E;		// long name for July
    public static readonly uint LOCALE_SMONTHNAME8 = 0x0000003F;		// long name for August
    public static readonly uint LOCALE_SMONTHNAME9 = 0x00000040;		// long name for September
    public static readonly uint LOCALE_SMONTHNAME10 = 0x00000041;		// long name for October
    public static readonly uint LOCALE_SMONTHNAME11 = 0x00000042;		// long name for November
    public static readonly uint LOCALE_SMONTHNAME12 = 0x00000043;		// long name for December
    /// <summary>
    /// The 13th-month codes sit in the 0x1000 range rather than following 0x43, so they cannot be
    /// reached by adding an offset to SMONTHNAME1.
    /// </summary>
    public static readonly uint LOCALE_SMONTHNAME13 = 0x0000100E;		// native name for 13th month
    public static readonly uint LOCALE_SABBREVMONTHNAME1 = 0x00000044;		// abbreviated name for January
    public static readonly uint LOCALE_SABBREVMONTHNAME2 = 0x00000045;		// abbreviated name for February
    public static readonly uint LOCALE_SABBREVMONTHNAME3 = 0x00000046;		// abbreviated name for March
    public static readonly uint LOCALE_SABBREVMONTHNAME4 = 0x00000047;		// abbreviated name for April
    public static readonly uint LOCALE_SABBREVMONTHNAME5 = 0x00000048;		// abbreviated name for May
    public static readonly uint LOCALE_SABBREVMONTHNAME6 = 0x00000049;		// abbreviated name for June
    public static readonly uint LOCALE_SABBREVMONTHNAME7 = 0x0000004A;		// abbreviated name for July
    public static readonly uint LOCALE_SABBREVMONTHNAME8 = 0x0000004B;		// abbreviated name for August
    public static readonly uint LOCALE_SABBREVMONTHNAME9 = 0x0000004C;		// abbreviated name for September
    public static readonly uint LOCALE_SABBREVMONTHNAME10 = 0x0000004D;		// abbreviated name for October
    public static readonly uint LOCALE_SABBREVMONTHNAME11 = 0x0000004E;		// abbreviated name for November
    public static readonly uint LOCALE_SABBREVMONTHNAME12 = 0x0000004F;		// abbreviated name for December
    public static readonly uint LOCALE_SABBREVMONTHNAME13 = 0x0000100F;		// native abbreviated name for 13th month

    public static readonly uint LOCALE_SPOSITIVESIGN = 0x00000050;		// positive sign
    public static readonly uint LOCALE_SNEGATIVESIGN = 0x00000051;		// negative sign
    public static readonly uint LOCALE_IPOSSIGNPOSN = 0x00000052;		// positive sign position
    public static readonly uint LOCALE_INEGSIGNPOSN = 0x00000053;		// negative sign position
    public static readonly uint LOCALE_IPOSSYMPRECEDES = 0x00000054;		// mon sym precedes pos amt
    public static readonly uint LOCALE_IPOSSEPBYSPACE = 0x00000055;		// mon sym sep by space from pos amt
    public static readonly uint LOCALE_INEGSYMPRECEDES = 0x00000056;		// mon sym precedes neg amt
    public static readonly uint LOCALE_INEGSEPBYSPACE = 0x00000057;		// mon sym sep by space from neg amt

    /// <summary>
    /// The native-digits branch reads this table ten bytes at a time. Its length bounds the offsets
    /// that branch can use.
    /// </summary>
    public static readonly byte[] LOCALE_FIXED_DIGIT_MAP = {56,53,72,62,58,45,219,57,87,89,77,93,94,107,29,9,72,62,58,43,239,
      63,79,109,65,94,37,80,21,77,123,70,52,41,157,36,125,110,120,104,33,109,30,48,15,
      69,58,92,237,14,76,110,63,107,24,46,24,53,72,62,7,25,218,10,122,26,24,94,37,90,
      29,63,122,62,49,31,226,10,75,106,124,95,25,16,108,22,123,62,52,41,157,104,79,106,
      84,104,37,87,20,57,15,6,10,103,157,127,14,42,8,26,97,46,36,8,72,121,11,92,200,60,
      120,110,86,89,44,105,108,22,113,123,113,92,109,30,48,15,69,58,92,237,124,95,25,16,
      108,22,123,62,52,41};
  }

  /// <summary>
  /// Pairs one calendar day with the style used to draw it and the area it occupies in the calendar
  /// view.
  /// </summary>
  internal class ValueDayRenderStyle {
    /// <summary>
    /// DateTime.MinValue is the starting value until a day is assigned.
    /// </summary>
    public System.DateTime Value = System.DateTime.MinValue;
    /// <summary>
    /// Each instance gets its own style object, so changing one day's style does not affect
    /// another's.
    /// </summary>
    public Xceed.Editors.DayRenderStyle RenderStyle = new Xceed.Editors.DayRenderStyle();
    /// <summary>
    /// Starts as an empty rectangle until it is set.
    /// </summary>
    public System.Drawing.Rectangle DayRectangle;
  }
}

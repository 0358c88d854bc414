using System;
using System.Globalization;

namespace Xceed.Document.NET
{
	/// <summary>
	/// Utility class that converts CSS units to Word API compatible measurements
	/// </summary>
	internal class HtmlTableUnitConverter
	{
		// Conversion constants
		private const double POINTS_PER_INCH = 72.0;
		private const double PIXELS_PER_INCH = 96.0;
		private const double CM_PER_INCH = 2.54;
		private const double MM_PER_INCH = 25.4;
		private const double TWIPS_PER_POINT = 20.0;
		private const double TWIPS_PER_INCH = 1440.0;
		
		// Default values for relative units
		private const double DEFAULT_FONT_SIZE = 11.0; // Default Word font size in points
		private const double DEFAULT_ROOT_FONT_SIZE_PX = 16.0; // Browser default
		private const double DEFAULT_VIEWPORT_WIDTH = 1024.0;
		private const double DEFAULT_VIEWPORT_HEIGHT = 768.0;
		// Default available page width
		private const double DEFAULT_PAGE_WIDTH_TWIPS = 9638.0;
		
		/// <summary>
		/// Created lazily by Instance with double-checked locking; CreateInstance gives separate
		/// instances whose context does not affect this one.
		/// </summary>
		private static HtmlTableUnitConverter _instance;
		private static readonly object _lock = new object();
		
		// Context information - can be set to provide accurate conversions
		internal double FontSizeInPoints { get; set; } = 11.0;
		internal double ViewportWidthInPixels { get; set; } = 1024.0;
		internal double ViewportHeightInPixels { get; set; } = 768.0;
		// Reference width for percentage widths
		internal double PageWidthInTwips { get; set; } = DEFAULT_PAGE_WIDTH_TWIPS;

		// Reference height for percentage heights
		internal double PageHeightInTwips { get; set; } = 0.0;

		/// <summary>
		/// Gets the singleton instance of the UnitConverter
		/// </summary>
		internal static HtmlTableUnitConverter Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_lock)
					{
						if (_instance == null)
						{
							_instance = new HtmlTableUnitConverter();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Creates a new instance of UnitConverter for custom contexts
		/// </summary>
		internal static HtmlTableUnitConverter CreateInstance()
		{
			return new HtmlTableUnitConverter();
		}

		/// <summary>
		/// Converts a CSS measurement to twips (Word's internal unit) using the formula:
		/// twips = pixels / 96 * 1440 (rounded to the nearest integer)
		/// </summary>
		/// <param name="measurement">CSS measurement string (e.g., "100px", "2in", "50%")</param>
		/// <param name="isHeight">True if this is a height measurement (used for % resolution)</param>
		/// <returns>Measurement in twips as integer</returns>
		internal int ConvertToTwips(string measurement, bool isHeight = false)
		{
			if (string.IsNullOrWhiteSpace(measurement))
				return 0;

			// Lower-casing makes units case-insensitive, so "2IN" is handled like "2in".
			measurement = measurement.Trim().ToLowerInvariant();
			
			// Handle special CSS values
			if (measurement == "auto")
				return 0;

			// Extract numeric value and unit
			var match = System.Text.RegularExpressions.Regex.Match(measurement, @"^([-+]?[0-9]*\.?[0-9]+)\s*([a-z%]+)?$");
			if (!match.Success)
				return 0;

			if (!double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
				return 0;

			string unit = match.Groups[2].Success ? match.Groups[2].Value : "px";

			double twips = 0;

			switch (unit)
			{
				case "px":
					// Direct conversion: pixels / 96 * 1440 = pixels * 15
					twips = (value / PIXELS_PER_INCH) * TWIPS_PER_INCH;
					break;

				case "pt":
					// Points to twips: pt * 20
					twips = value * TWIPS_PER_POINT;
					break;

				case "pc":
					// Picas to twips: pc * 12 * 20
					twips = value * 12 * TWIPS_PER_POINT;
					break;

				case "in":
					// Inches to twips: in * 1440
					twips = value * TWIPS_PER_INCH;
					break;

				case "cm":
					// Centimeters to twips: cm / 2.54 * 1440
					twips = (value / CM_PER_INCH) * TWIPS_PER_INCH;
					break;

				case "mm":
					// Millimeters to twips: mm / 25.4 * 1440
					twips = (value / MM_PER_INCH) * TWIPS_PER_INCH;
					break;

				case "em":
					// EM: relative to current font size
					twips = value * FontSizeInPoints * TWIPS_PER_POINT;
					break;

				case "rem":
					// REM: relative to root font size (typically 16px)
					double rootFontSizePoints = (DEFAULT_ROOT_FONT_SIZE_PX / PIXELS_PER_INCH) * POINTS_PER_INCH;
					twips = value * rootFontSizePoints * TWIPS_PER_POINT;
					break;

				case "ex":
					// Ex-height: typically about half the font size
					twips = value * 0.5 * FontSizeInPoints * TWIPS_PER_POINT;
					break;

				case "ch":
					// Character width: approximately half the font size
					twips = value * 0.5 * FontSizeInPoints * TWIPS_PER_POINT;
					break;

				case "%":
					// Percentages use the reference width, or the reference height for heights.
					if (!isHeight)
					{
						// With the default 9638 twip width, 50% gives 4819 twips.
						twips = (value / 100.0) * PageWidthInTwips;
					}
					else
					{
						if (this.PageHeightInTwips > 0)
						{
							twips = (value / 100.0) * PageHeightInTwips;
						}
						else
						{
							// No reference height available
							twips = 0;
						}
					}
					break;

				case "vw":
					// Viewport width: 1vw = 1% of viewport width
					twips = (value / 100.0) * (ViewportWidthInPixels / PIXELS_PER_INCH) * TWIPS_PER_INCH;
					break;

				case "vh":
					// Viewport height: 1vh = 1% of viewport height
					twips = (value / 100.0) * (ViewportHeightInPixels / PIXELS_PER_INCH) * TWIPS_PER_INCH;
					break;

				case "vmin":
					// Viewport minimum: 1vmin = 1% of smaller viewport dimension
					double vminPixels = Math.Min(ViewportWidthInPixels, ViewportHeightInPixels);
					twips = (value / 100.0) * (vminPixels / PIXELS_PER_INCH) * TWIPS_PER_INCH;
					break;

				case "vmax":
					// Viewport maximum: 1vmax = 1% of larger viewport dimension
					double vmaxPixels = Math.Max(ViewportWidthInPixels, ViewportHeightInPixels);
					twips = (value / 100.0) * (vmaxPixels / PIXELS_PER_INCH) * TWIPS_PER_INCH;
					break;

				default:
					// Default to pixels
					twips = (value / PIXELS_PER_INCH) * TWIPS_PER_INCH;
					break;
			}

			// Round to the nearest integer
			return (int)Math.Round(twips);
		}

		/// <summary>
		/// Converts twips back to points for display
		/// </summary>
		internal double TwipsToPoints(int twips)
		{
			return twips / TWIPS_PER_POINT;
		}

		/// <summary>
		/// Converts points to twips
		/// </summary>
		internal int PointsToTwips(double points)
		{
			return (int)Math.Round(points * TWIPS_PER_POINT);
		}

		internal int ConvertPercentageToWordFormat(double percentage)
		{
			// Word table width format: 
			// - Fiftieths of a percent (0.02% = 1)
			// - 50% = 2500, 100% = 5000
			// - Formula: percentage * 50
			return (int)Math.Round(percentage * 50.0);
		}

		/// <summary>
		/// Extracts percentage value from CSS string
		/// </summary>
		internal double? ExtractPercentage(string cssValue)
		{
			if (string.IsNullOrWhiteSpace(cssValue))
				return null;

			cssValue = cssValue.Trim().ToLowerInvariant();
			
			if (cssValue.EndsWith("%"))
			{
				// TrimEnd removes every trailing percent sign, so "50%%" also parses to 50.
				string numberPart = cssValue.TrimEnd('%');
				if (double.TryParse(numberPart, NumberStyles.Float, CultureInfo.InvariantCulture, out double percentage))
				{
					return percentage;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Checks if value is a percentage
		/// </summary>
		internal bool IsPercentage(string cssValue)
		{
			// Only checks the suffix; a string like "abc%" counts as a percentage though
			// ExtractPercentage returns null for it.
			return !string.IsNullOrWhiteSpace(cssValue) && cssValue.Trim().ToLowerInvariant().EndsWith("%");
		}

		/// <summary>
		/// Checks if CSS value is "auto"
		/// </summary>
		internal bool IsAuto(string cssValue)
		{
			return !string.IsNullOrWhiteSpace(cssValue) && cssValue.Trim().Equals("auto", StringComparison.OrdinalIgnoreCase);
		}

		// Optional: Allow setting context for more accurate conversions
		internal void SetPageWidthFromDocument(Document document)
		{
			if (document != null)
			{
				double availableWidth = document.GetAvailableWidth(); // In points
				// The available width is in points, so 451.9pt becomes 9038 twips.
				this.PageWidthInTwips = availableWidth * TWIPS_PER_POINT;
			}
		}
		
		internal void SetContainerWidthTwips(int twips)
		{
			// Sets the reference width unconditionally, including to zero or a negative value.
			this.PageWidthInTwips= twips;
		}

		// Prefer table width as reference width if it is defined (from parsing tables with fixed width cell attributes, for example.)
		internal void SetContainerWidthFromTableTwips(int tableWidthTwips)
		{
			// A width of zero or less keeps the current reference width.
			if (tableWidthTwips > 0)
			{
				this.PageWidthInTwips = tableWidthTwips;
			}
		}
	}
    
}

/*
 * Builds a Metro theme in code. UpdateResources clears the dictionary and settles on an accent
 * brush: either the explicit brush, or one made from AccentColor through the built-in palette. It
 * then creates the implicit or explicit style dictionary types for the current ColorMode, gives
 * each the brush under a shared key, and merges them in. Subclasses choose the color mode and may
 * replace the style types, the default accent color or the extra styles. The license key lives on
 * the static Licenser and is verified each time it is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Xceed.Utils.Licensing;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Wpf.Themes.Metro
{
	public abstract class MetroThemeResourceDictionaryBase : ThemeResourceDictionary
	{
		/// <summary>
		/// Every style dictionary built by PrepareStyles, at every nesting level, receives the
		/// current accent brush under this key.
		/// </summary>
		internal const string MetroAccentColorBrushKey = "MetroAccentColorBrush";
		MetroAccentColor _accentColor;
		Brush _accentBrush;

		private static IEnumerable<MetroColorOption> ThemeAccentColors
		{
			get
			{
				yield return new MetroColorOption { Id = MetroAccentColor.Gold, Color = Color.FromArgb( 255, 244, 179, 0 ) }; // F4B300 // 244 179 0
				yield return new MetroColorOption { Id = MetroAccentColor.LightGreen, Color = Color.FromArgb( 255, 120, 186, 0 ) }; // 78BA00 // 120 186 0
				yield return new MetroColorOption { Id = MetroAccentColor.Blue, Color = Color.FromArgb( 255, 38, 115, 236 ) }; // 2673EC // 38 115 236
				yield return new MetroColorOption { Id = MetroAccentColor.MediumVioletRed, Color = Color.FromArgb( 255, 174, 17, 61 ) }; // AE113D // 174 17 61
				yield return new MetroColorOption { Id = MetroAccentColor.Brown, Color = Color.FromArgb( 255, 99, 47, 0 ) }; // 632F00 // 99 47 0
				yield return new MetroColorOption { Id = MetroAccentColor.DarkRed, Color = Color.FromArgb( 255, 176, 30, 0 ) }; // B01E00 // 176 30 0
				yield return new MetroColorOption { Id = MetroAccentColor.PaleVioletRed, Color = Color.FromArgb( 255, 193, 0, 79 ) }; // C1004F // 193 0 79
				yield return new MetroColorOption { Id = MetroAccentColor.DarkViolet, Color = Color.FromArgb( 255, 114, 0, 172 ) }; // 7200AC // 114 0 172
				yield return new MetroColorOption { Id = MetroAccentColor.DarkSlateBlue, Color = Color.FromArgb( 255, 70, 23, 180 ) }; // 4617B4 // 70 23 180
				yield return new MetroColorOption { Id = MetroAccentColor.RoyalBlue, Color = Color.FromArgb( 255, 0, 106, 193 ) }; // 006AC1 // 0 106 193
				yield return new MetroColorOption { Id = MetroAccentColor.Teal, Color = Color.FromArgb( 255, 0, 130, 135 ) }; // 008287 // 0 130 135
				yield return new MetroColorOption { Id = MetroAccentColor.Green, Color = Color.FromArgb( 255, 25, 153, 0 ) }; // 199900 // 25 153 0
				yield return new MetroColorOption { Id = MetroAccentColor.Lime, Color = Color.FromArgb( 255, 0, 193, 63 ) }; // 00C13F // 0 193 63
				yield return new MetroColorOption { Id = MetroAccentColor.LightSalmon, Color = Color.FromArgb( 255, 255, 152, 29 ) }; // FF981D // 255 152 29
				yield return new MetroColorOption { Id = MetroAccentColor.Red, Color = Color.FromArgb( 255, 255, 46, 18 ) }; // FF2E12 // 255 46 18
				yield return new MetroColorOption { Id = MetroAccentColor.DeepPink, Color = Color.FromArgb( 255, 255, 29, 119 ) }; // FF1D77 // 255 29 119
				yield return new MetroColorOption { Id = MetroAccentColor.Purple, Color = Color.FromArgb( 255, 170, 64, 255 ) }; // AA40FF // 170 64 255
				yield return new MetroColorOption { Id = MetroAccentColor.DeepSkyBlue, Color = Color.FromArgb( 255, 31, 174, 255 ) }; // 1FAEFF / 31 174 255
				yield return new MetroColorOption { Id = MetroAccentColor.DarkTurquoise, Color = Color.FromArgb( 255, 86, 197, 255 ) }; // 56C5FF // 86 197 255
				yield return new MetroColorOption { Id = MetroAccentColor.Turquoise, Color = Color.FromArgb( 255, 0, 216, 204 ) }; // 00D8CC // 0 216 204
				yield return new MetroColorOption { Id = MetroAccentColor.YellowGreen, Color = Color.FromArgb( 255, 145, 209, 0 ) }; // 91D100 // 145 209 0
				yield return new MetroColorOption { Id = MetroAccentColor.DarkYellow, Color = Color.FromArgb( 255, 225, 183, 0 ) }; // E1B700 // 225 183 0
				yield return new MetroColorOption { Id = MetroAccentColor.Pink, Color = Color.FromArgb( 255, 255, 118, 188 ) }; // FF76BC // 255 118 188
				yield return new MetroColorOption { Id = MetroAccentColor.LightSeaGreen, Color = Color.FromArgb( 255, 0, 164, 164 ) }; // 00A4A4 // 0 164 164
				yield return new MetroColorOption { Id = MetroAccentColor.Orange, Color = Color.FromArgb( 255, 255, 125, 35 ) }; // FF7D23 // 255 125 35
			} 
		}

		[SuppressMessage( "Microsoft.Usage", "CA1801:ReviewUnusedParameters" )]
		internal static Color? GetColorFromEnum( MetroAccentColor colorEnum )
		{
			foreach( MetroColorOption colorOption in ThemeAccentColors )
			{
				if( colorOption.Id == colorEnum )
				{
					return colorOption.Color;
				}
			}

			return null;
		}

		/// <summary>
		/// Never returns null. A listed color gives a frozen brush, which cannot be changed and can
		/// be shared; an unlisted color gives a new transparent brush. Example: Teal finds
		/// 0,130,135 and yields a frozen brush of that color.
		/// </summary>
		internal static SolidColorBrush GetSolidColorBrushFromAccentColor( MetroAccentColor accentColor )
		{
			var color = MetroThemeResourceDictionaryBase.GetColorFromEnum( accentColor );
			if( color.HasValue )
			{
				return new SolidColorBrush( color.Value ).GetAsFrozen() as SolidColorBrush;
			}

			return new SolidColorBrush( Colors.Transparent );
		}

		/// <summary>
		/// This calls the virtual UpdateResources, so overrides of it and of the type and
		/// misc-style hooks run before any derived constructor body. Here ColorMode keeps its
		/// default value.
		/// </summary>
		protected MetroThemeResourceDictionaryBase()
		{
			this.UpdateResources();
		}

		protected MetroThemeResourceDictionaryBase( ColorModeEnum colorMode )
		{
			// ColorMode must be set before UpdateResources, because every style type is
			// constructed with it.
			this.ColorMode = colorMode;
			this.UpdateResources();
		}

		protected MetroThemeResourceDictionaryBase( Brush accentBrush, ColorModeEnum colorMode )
		{
			// The field is set directly so the brush is in place before the only UpdateResources
			// call, which keeps it because it is not null.
			_accentBrush = accentBrush;
			this.ColorMode = colorMode;
			this.UpdateResources();
		}

		public override string LicenseKey
		{
			get
			{
				return Licenser.LicenseKey;
			}

			set
			{
				Licenser.LicenseKey = value;
				Licenser.VerifyLicense();
			}
		}

		/// <summary>
		/// Assigning null rebuilds with a brush derived from AccentColor, so the getter then
		/// returns that brush rather than null.
		/// </summary>
		public Brush AccentBrush
		{
			get
			{
				return _accentBrush;
			}

			set
			{
				// The check compares references, so an equal-looking but distinct brush still
				// triggers a full rebuild.
				if( !object.ReferenceEquals( _accentBrush, value ) )
				{
					_accentBrush = value;
					this.UpdateResources();
				}
			}
		}

		public MetroAccentColor AccentColor
		{
			get
			{
				return _accentColor;
			}

			set
			{
				// A changed color always yields a new brush object, so the AccentBrush setter
				// rebuilds and any custom brush is replaced. Example: Teal gives a new brush of
				// 0,130,135, followed by UpdateResources.
				if( _accentColor != value )
				{
					_accentColor = value;
					this.AccentBrush = this.GetAccentBrushFromAccentColor();
				}
			}
		}

		internal ColorModeEnum ColorMode { get; set; }

		protected virtual MetroAccentColor DefaultAccentColor
		{
			get
			{
				return MetroAccentColor.Blue;
			}
		}

		private MetroAccentColor GetDefaultAccentColor()
		{
			return DefaultAccentColor;
		}

		/// <summary>
		/// Rebuilds all content from scratch. It runs from each constructor and on every
		/// AccentBrush change.
		/// </summary>
		protected override void UpdateResources()
		{
			// Both the dictionary's own entries and the previously merged style dictionaries are
			// dropped, so repeated rebuilds do not stack copies.
			base.Clear();
			base.MergedDictionaries.Clear();

			// An explicit brush is kept. Otherwise one is derived from AccentColor and stored, so
			// later reads of AccentBrush return it.
			_accentBrush = ( this.AccentBrush == null ) ? this.GetAccentBrushFromAccentColor() : this.AccentBrush;

			// Only one of the two type lists is used, chosen by StyleUsageMode at the time of the
			// rebuild.
			if( this.StyleUsageMode == StyleUsageMode.Implicit )
			{
				var initialImplicitTypes = this.GetInitialImplicitTypes();
				this.PrepareStyles( initialImplicitTypes, this.AccentBrush, this );
			}
			else
			{
				var initialExplicitTypes = this.GetInitialExplicitTypes();
				this.PrepareStyles( initialExplicitTypes, this.AccentBrush, this );
			}

			this.AddMiscStyles();
		}

		protected virtual List<Type> GetInitialImplicitTypes()
		{
			return new List<Type>() { this.GetInitialImplicitType() };
		}

		protected virtual List<Type> GetInitialExplicitTypes()
		{
			return new List<Type>() { this.GetInitialExplicitType() };
		}

		protected virtual Type GetInitialImplicitType()
		{
			return typeof( ImplicitStyles );
		}

		protected virtual Type GetInitialExplicitType()
		{
			return typeof( ExplicitStyles );
		}

		protected virtual void AddMiscStyles()
		{
			// implement this in derived classes
		}

		/// <summary>
		/// Works depth-first. Each type is constructed with ColorMode, its MergedDatas types are
		/// built and merged into it, and then it gets the accent brush and Initialize before
		/// joining its parent. Each type needs a constructor that takes ColorModeEnum; a type not
		/// derived from MetroStylesBase gives null and fails on the next line.
		/// </summary>
		private void PrepareStyles( List<Type> typeList, Brush accentBrush, ResourceDictionary parent )
		{
			foreach( Type type in typeList )
			{
				var instance = Activator.CreateInstance( type, this.ColorMode ) as MetroStylesBase;

				if( instance.MergedDatas.Count > 0 )
				{
					this.PrepareStyles( instance.MergedDatas, accentBrush, instance );
				}

				// The brush is already present in each instance when its Initialize runs.
				instance.EnsureResource( MetroAccentColorBrushKey, accentBrush );
				instance.Initialize();

				if( parent != null )
				{
					parent.MergedDictionaries.Add( instance );
				}
			}
		}

		#region private methods

		/// <summary>
		/// Example: AccentColor Blue gives a frozen brush of 38,115,236, and a value missing from
		/// the palette gives a transparent brush.
		/// </summary>
		private Brush GetAccentBrushFromAccentColor()
		{
			var accentColor = this.AccentColor;
			var accentBrush = GetSolidColorBrushFromAccentColor( this.AccentColor );

			if( accentBrush == null )
			{
				accentBrush = GetSolidColorBrushFromAccentColor( this.GetDefaultAccentColor() );
			}

			return accentBrush;
		}

		#endregion

		/// <summary>
		/// A palette entry that pairs an accent enum value with its color. The setters are
		/// internal, so only this assembly fills them in.
		/// </summary>
		private class MetroColorOption
		{
			/// <summary>
			/// Unique ID for the selectable color. This won't be shown to the user but is required. 
			/// It won't change.
			/// </summary>
			public MetroAccentColor Id { get; internal set; }

			public Color Color { get; internal set; }
		}
	}
}

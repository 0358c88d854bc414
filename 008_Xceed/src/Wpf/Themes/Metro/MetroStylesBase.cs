/*
 * Base for the style dictionaries the Metro theme builds in code. The builder constructs each one,
 * builds the types listed in MergedDatas as nested dictionaries, then plants the accent brush and
 * calls Initialize.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Xceed.Wpf.Themes.Metro
{
	public class MetroStylesBase : ResourceDictionary
	{
		#region Constructors

		public MetroStylesBase()
		{
			this.MergedDatas = new List<Type>();
		}

		public MetroStylesBase( List<Type> mergedDatas )
		{
			this.MergedDatas = mergedDatas;
		}

		#endregion

		#region Properties

		internal List<Type> MergedDatas { get; set; }

		#endregion

		#region Public Methods

		public virtual void Initialize()
		{
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// The entry is removed and then added because Add alone throws when the key already
		/// exists.
		/// </summary>
		internal void EnsureResource( object key, object value )
		{
			if( this.Contains( key ) )
			{
				this.Remove( key );
			}

			this.Add( key, value );
		}

		#endregion
	}
}

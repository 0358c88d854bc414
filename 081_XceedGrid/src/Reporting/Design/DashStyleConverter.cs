/*
 * Offers DashStyle values to designers and property grids as a dropdown list, leaving
 * DashStyle.Custom out so only the predefined dash patterns can be picked.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing.Drawing2D;

namespace Xceed.Grid.Reporting.Design
{
	public class DashStyleConverter : EnumConverter
	{
		public DashStyleConverter()
			: base( typeof( DashStyle ) )
		{
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			TypeConverter.StandardValuesCollection baseCollection = base.GetStandardValues( context );

			ArrayList validValues = new ArrayList( baseCollection.Count );

			// Entries that are not DashStyle values pass through unchanged; only the Custom member
			// is dropped.
			foreach( object standardValue in baseCollection )
			{
				if( standardValue is DashStyle )
				{
					DashStyle dashStyle = ( DashStyle )standardValue;

					if( dashStyle == DashStyle.Custom )
						continue;
				}

				validValues.Add( standardValue );
			}

			return new TypeConverter.StandardValuesCollection( validValues );
		}
	}
}

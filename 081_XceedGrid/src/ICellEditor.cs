/*
 * Defines a control-based cell editor: it exchanges values through SetControlValue and
 * GetControlValue, is activated on a Cell, reports which keys and characters activate it or count
 * as input, and reports fitted sizes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.Grid
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ICellEditor
	{
		Control Control
		{
			get;
		}

		bool InPlace
		{
			get;
		}

		bool HandleActivationClick
		{
			get;
		}

		void SetControlValue( object value, IFormatProvider customFormatProvider );
		object GetControlValue();

		void ActivateControl( Cell cell );

		bool IsActivationKey( Keys keyData );
		bool IsActivationChar( char charCode );

		bool IsInputKey( Keys keyData );
		bool IsInputChar( char charCode );

		int GetFittedWidth();
		int GetFittedHeight( AutoHeightMode mode );
	}
}

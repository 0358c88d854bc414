/*
 * Declares two contracts for editor controls. One lets a control report preferred widths and
 * heights and size itself to whole items. The other, which is internal, covers a control hosting a
 * drop-down: its open state with a change event, a cancellable opening event, the hosted control,
 * placement, resizing and size limits, and explicit open and close calls.
 */
using System;
using Xceed.UI;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors
{
	public interface ISupportIntegralResizing
	{
		/// <summary>
		/// Hidden from the property grid and not serialized by the designer, so it is set only in
		/// code.
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[DefaultValue( false )]
		bool IntegralHeight { get; set; }

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[DefaultValue( false )]
		bool IntegralWidth { get; set; }

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[DefaultValue( false )]
		int GetPreferredWidth( int width );

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[DefaultValue( false )]
		int GetPreferredHeight( int height );
	}

	internal interface ISupportDropDown
	{
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[DefaultValue( false )]
		bool DroppedDown { get; set; }

		[Description( "Raised when the value of the DroppedDown property is changed." )]
		[Category( "Property Changed" )]
		event System.EventHandler DroppedDownChanged;

		[DefaultValue( null )]
		Control DropDownControl { get; set; }

		[DefaultValue( false )]
		bool DropDownAllowFocus { get; set; }

		[DefaultValue( true )]
		bool AllowDropDown { get; set; }

		GripLocation DropDownGripLocation { get; }

		[DefaultValue( DropDownAnchor.Left )]
		DropDownAnchor DropDownAnchor { get; set; }

		[DefaultValue( true )]
		bool DropDownResizable { get; set; }

		[DefaultValue( DropDownDirection.Automatic )]
		DropDownDirection DropDownDirection { get; set; }

		Size DropDownSize { get; set; }

		Size DropDownMaxSize { get; set; }

		Size DropDownMinSize { get; set; }

		void OpenDropDown();
		void CloseDropDown();

		/// <summary>
		/// Handlers receive CancelEventArgs and can set Cancel to ask that the drop-down not open.
		/// </summary>
		event System.ComponentModel.CancelEventHandler DropDownOpening;
	}//interface ISupportDropDown
}

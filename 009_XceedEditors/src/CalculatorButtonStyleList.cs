/*
 * Holds one CalculatorButtonStyle slot per CalculatorFunctions member, indexed by the function's
 * integer value. The list reports itself read-only and fixed-size; AddButtonStyle fills a slot by
 * writing the style at the index of its button's function.
 */
using System;
using Xceed.Utils.Collections;

namespace Xceed.Editors
{

public class CalculatorButtonStyleList : ListBase
{
	#region Constructor

	internal CalculatorButtonStyleList() : base( 0 )
	{
		// Sized by the count of enum names, each slot null until filled; e.g. a style whose
		// function has value 3 goes to slot 3.
		int numButtons = Enum.GetNames( typeof( CalculatorFunctions ) ).Length;

		this.ArrayInit( new CalculatorButtonStyle[ numButtons ] );
	}

	#endregion

	#region Protected Methods

	protected override void OnValidate( object value )
	{
		base.OnValidate( value );

		if( !( value is CalculatorButtonStyle ) )
		{
			throw new ArgumentException( "Only ButtonStyle types can be added to a ButtonStyleList.", "value" );
		}
	}

	#endregion

	#region Public Properties

	public override bool IsFixedSize
	{
		get
		{
			return true;
		}
	}

	public override bool IsReadOnly
	{
		get
		{
			return true;
		}
	}

	public CalculatorButtonStyle this[CalculatorFunctions function]
	{
		get
		{
			return ( CalculatorButtonStyle )this.ListGetItem( ( int )function );
		}
	}

	#endregion

	#region Internals

	internal void AddButtonStyle( CalculatorButtonStyle buttonStyle )
	{
		// ListBase.Array is a copy of the items: the slot is set in it and the copy put back.
		object[] buttonStyles = this.Array;
		buttonStyles[ ( int )buttonStyle.ParentWinCalculatorButton.Function ] = buttonStyle;
		this.ArrayInit( buttonStyles );
	}

	#endregion
}
}

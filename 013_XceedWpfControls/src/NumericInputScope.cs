/*
 * Filters keyboard input for text boxes nested inside this decorator so that only numeric entry
 * gets through. Key-down events are checked first against two static key sets that are filled
 * once. Letters, operators, punctuation and space are always stopped, and the top-row digits are
 * stopped while Shift is held. Text input is checked next: each incoming piece of text is parsed
 * on its own as a double, and anything that fails to parse is cancelled.
 */
namespace Xceed.Wpf.Controls
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	public class NumericInputScope : Decorator
	{
		/// <summary>
		/// Static field initializers run before this body whatever their position in the class, so
		/// both sets already exist when these Add calls run.
		/// </summary>
		static NumericInputScope()
		{
			ExclusionList.Add( Key.A );
			ExclusionList.Add( Key.B );
			ExclusionList.Add( Key.C );
			ExclusionList.Add( Key.D );
			ExclusionList.Add( Key.E );
			ExclusionList.Add( Key.F );
			ExclusionList.Add( Key.G );
			ExclusionList.Add( Key.H );
			ExclusionList.Add( Key.I );
			ExclusionList.Add( Key.J );
			ExclusionList.Add( Key.K );
			ExclusionList.Add( Key.L );
			ExclusionList.Add( Key.M );
			ExclusionList.Add( Key.N );
			ExclusionList.Add( Key.O );
			ExclusionList.Add( Key.P );
			ExclusionList.Add( Key.Q );
			ExclusionList.Add( Key.R );
			ExclusionList.Add( Key.S );
			ExclusionList.Add( Key.T );
			ExclusionList.Add( Key.U );
			ExclusionList.Add( Key.V );
			ExclusionList.Add( Key.W );
			ExclusionList.Add( Key.X );
			ExclusionList.Add( Key.Y );
			ExclusionList.Add( Key.Z );
			ExclusionList.Add( Key.Decimal );
			ExclusionList.Add( Key.Add );
			ExclusionList.Add( Key.Subtract );
			ExclusionList.Add( Key.Multiply );
			ExclusionList.Add( Key.Divide );
			ExclusionList.Add( Key.OemPlus );
			ExclusionList.Add( Key.OemMinus );
			ExclusionList.Add( Key.OemPipe );
			ExclusionList.Add( Key.OemBackslash );
			ExclusionList.Add( Key.OemOpenBrackets );
			ExclusionList.Add( Key.OemCloseBrackets );
			ExclusionList.Add( Key.OemComma );
			ExclusionList.Add( Key.OemPeriod );
			ExclusionList.Add( Key.OemQuotes );
			ExclusionList.Add( Key.OemSemicolon );
			ExclusionList.Add( Key.OemTilde );
			ExclusionList.Add( Key.Space );

			ShiftExclusionList.Add( Key.D0 );
			ShiftExclusionList.Add( Key.D1 );
			ShiftExclusionList.Add( Key.D2 );
			ShiftExclusionList.Add( Key.D3 );
			ShiftExclusionList.Add( Key.D4 );
			ShiftExclusionList.Add( Key.D5 );
			ShiftExclusionList.Add( Key.D6 );
			ShiftExclusionList.Add( Key.D7 );
			ShiftExclusionList.Add( Key.D8 );
			ShiftExclusionList.Add( Key.D9 );
		}

		protected override void OnPreviewKeyDown( KeyEventArgs e )
		{
			base.OnPreviewKeyDown( e );

			// Only keys aimed at a TextBox are filtered; other children inside the decorator keep
			// their normal keys.
			if( ( e.Handled ) || !( e.OriginalSource is TextBox ) )
				return;

			var modifiers = e.KeyboardDevice.Modifiers;

			// Alt, Ctrl and Windows combinations pass untouched, so shortcuts such as Ctrl+C and
			// Ctrl+V still reach the text box.
			if( ( modifiers & ModifierKeys.Alt ) == ModifierKeys.Alt )
				return;

			if( ( modifiers & ModifierKeys.Control ) == ModifierKeys.Control )
				return;

			if( ( modifiers & ModifierKeys.Windows ) == ModifierKeys.Windows )
				return;

			//block letters, operators, punctuation and space
			if( ExclusionList.Contains( e.Key ) )
				e.Handled = true;

			// Shift with a top-row digit types a symbol rather than the digit on common layouts,
			// so it is stopped; numpad digits appear in neither set.
			if( ( modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift && ShiftExclusionList.Contains( e.Key ) )
				e.Handled = true;
		}

		protected override void OnPreviewTextInput( TextCompositionEventArgs e )
		{
			base.OnPreviewTextInput( e );

			if( e.Handled )
				return;

			try
			{
				// Each composition is parsed alone with the current culture, so 7 passes while a
				// lone - throws FormatException and is cancelled. Unlike the key filter, this
				// check runs for text from any source.
				double.Parse( e.Text );
			}
			catch( System.FormatException )
			{
				e.Handled = true;
			}
			catch( System.OverflowException )
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// A HashSet keeps the Contains lookup done on every keystroke cheap.
		/// </summary>
		private static readonly ICollection<Key> ExclusionList = new HashSet<Key>();
		private static readonly ICollection<Key> ShiftExclusionList = new HashSet<Key>();
	}
}

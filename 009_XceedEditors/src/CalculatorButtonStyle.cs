/*
 * Holds the per-button settings of a calculator button (enabled state, text, input characters,
 * visibility and appearance) and mirrors changes onto the owning WinCalculatorButton control.
 * Values are stored sparsely in a lazily created table keyed by private static objects. A missing
 * key means the default, which for text and input characters depends on the button's Function, and
 * assigning the default removes the key. Each change raises a matching event through a lazily
 * created handler table, and the Reset and ShouldSerialize methods follow the designer naming
 * convention so only stored values are serialized. Input characters are checked with the parent
 * calculator so no two styles claim the same key.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using Xceed.Editors.Collections;
using Xceed.Utils.Collections;

using System.Windows.Forms;

namespace Xceed.Editors
{
  public sealed class CalculatorButtonStyle
  {
    #region Constructors
    internal CalculatorButtonStyle( WinCalculatorButton parentWinCalculatorButton )
    {
      if( parentWinCalculatorButton == null )
        throw new System.ArgumentNullException( "parentWinCalculatorButton" );

      // Stored first because the appearance, DefaultText and InitWinCalculatorButton all read the
      // parent button.
      m_parentWinCalculatorButton = parentWinCalculatorButton;
      // The appearance must exist before InitWinCalculatorButton runs, since that method calls
      // Appearance.InitWinButton.
      m_Appearance = new CalculatorButtonAppearance( m_parentWinCalculatorButton );

      // Pushes the default Enabled, Text and Visible values onto the control so it starts in step
      // with this style, which stores nothing yet.
      this.InitWinCalculatorButton();
    }

    /// <summary>
    /// Builds a style for a different parent button from a template's stored values and appearance.
    /// </summary>
    internal CalculatorButtonStyle( CalculatorButtonStyle template, WinCalculatorButton parentWinCalculatorButton )
    {
      if( parentWinCalculatorButton == null )
        throw new System.ArgumentNullException( "parentWinCalculatorButton" );

      m_parentWinCalculatorButton = parentWinCalculatorButton;

      // Copy only the values, not the events.
      if( template.m_properties != null )
        m_properties = new LightHashtable( template.m_properties );

      // It is CRITICAL to assign the property before the template's m_Appearance
      m_Appearance = new CalculatorButtonAppearance( template.m_Appearance, parentWinCalculatorButton );
    }
   #endregion

    #region Appearance

    [Description( "The button's visual appearance." )]
    [Category( "Appearance" )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public CalculatorButtonAppearance Appearance
    {
      get
      {
        return m_Appearance;
      }
    }
    #endregion

    #region Enabled Property

    /// <summary>
    /// Keys are private static objects, so each property has its own identity in the shared table
    /// and cannot clash with another key.
    /// </summary>
    private static readonly object EnabledPropertyKey = new object();

    [Description( "Indicates if the button is enabled." )]
    [Category( "Behavior" )]
    public bool Enabled
    {
      get
      {
        object val;
        // A null from the table means the property is not stored, so the getter falls back to
        // DefaultEnabled, which is true.
        val = this.GetPropertyValue( EnabledPropertyKey );

        if( val != null )
          return ( (bool)val );
        else
          return DefaultEnabled;
      }

      set
      {
        // Assigning the default goes through ResetEnabled, which drops the stored key; when
        // nothing was stored it does nothing and raises no event.
        if( value == this.DefaultEnabled )
        {
          this.ResetEnabled();
        }
        else
        {
          // When nothing is stored the comparison is with null and is false, so the first
          // non-default assignment is always stored, applied to the control and announced.
          if( value.Equals( this.GetPropertyValue( EnabledPropertyKey ) ) == false )
          {
            this.Properties[ EnabledPropertyKey ] = value;

            // Assign the new Enabled state to the Control.
            m_parentWinCalculatorButton.Enabled = value;

            this.OnEnabledChanged( EventArgs.Empty );
          }
        }
      }
    }

    internal bool DefaultEnabled
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Removes the stored value, restores the control to the default and raises EnabledChanged, but
    /// only if a value was stored.
    /// </summary>
    public void ResetEnabled()
    {
      if( this.IsPropertyDefined( EnabledPropertyKey ) == true )
      {
        this.RemovePropertyValue( EnabledPropertyKey );

        m_parentWinCalculatorButton.Enabled = DefaultEnabled;

        this.OnEnabledChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Follows the designer's ShouldSerialize naming convention: only a stored value, which is
    /// always a non-default one, is written out.
    /// </summary>
    internal bool ShouldSerializeEnabled()
    {
      return this.IsPropertyDefined( EnabledPropertyKey );
    }

    #region EnabledChanged Event
    private static readonly object EnabledChangedEventKey = new object();

    [Description( "Raised when the value of the Enabled property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler EnabledChanged
    {
      add
      {
        // Handlers live in a lazily created table under EnabledChangedEventKey, so a style with no
        // subscribers allocates no table.
        this.Events.AddHandler( EnabledChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( EnabledChangedEventKey, value );
      }
    }

    internal void OnEnabledChanged( EventArgs e )
    {
      // RaiseEvent does nothing when no handler was ever added.
      this.RaiseEvent( EnabledChangedEventKey, e );
    }
    #endregion

    #endregion

    #region Text Property

    private static readonly object TextPropertyKey = new object();

    [Description( "The button's text." )]
    [Category( "Appearance" )]
    public string Text
    {
      get
      {
        object val;
        val = this.GetPropertyValue( TextPropertyKey );

        if( val != null )
          return ( (string)val );
        else
          return DefaultText;
      }

      set
      {
        // Setting the caption equal to the Function's default, such as "7" on the Seven button,
        // clears the stored value instead of storing a duplicate.
        if( value == this.DefaultText )
        {
          this.ResetText();
        }
        else
        {
          // Only a real change updates the table, sets the control's Text and raises TextChanged;
          // assigning the stored caption again does nothing.
          if( value.Equals( this.GetPropertyValue( TextPropertyKey ) ) == false )
          {
            this.Properties[ TextPropertyKey ] = value;

            // Assign the new Text to the Control.
            m_parentWinCalculatorButton.Text = value;

            this.OnTextChanged( EventArgs.Empty );
          }
        }
      }
    }

    internal string DefaultText
    {
      get
      {
        string text = string.Empty;

        // The default caption follows the button's Function: digits show their digit and operators
        // their symbol, so Multiply shows "x" and Divide shows "÷".
        switch( this.ParentWinCalculatorButton.Function )
        {
          case( CalculatorFunctions.Zero ):
            text = "0";
            break;

          case( CalculatorFunctions.One ):
            text = "1";
            break;

          case( CalculatorFunctions.Two ):
            text = "2";
            break;

          case( CalculatorFunctions.Three ):
            text = "3";
            break;

          case( CalculatorFunctions.Four ):
            text = "4";
            break;

          case( CalculatorFunctions.Five ):
            text = "5";
            break;

          case( CalculatorFunctions.Six ):
            text = "6";
            break;

          case( CalculatorFunctions.Seven ):
            text = "7";
            break;

          case( CalculatorFunctions.Eight ):
            text = "8";
            break;

          case( CalculatorFunctions.Nine ):
            text = "9";
            break;

          case( CalculatorFunctions.ChangeSign ):
            text = "±";
            break;

          case( CalculatorFunctions.Decimal ):
            text = ".";
            break;

          case( CalculatorFunctions.Clear ):
            text = "C";
            break;

          case( CalculatorFunctions.BackSpace ):
            text = "<-";
            break;

          case( CalculatorFunctions.MemoryClear ):
            text = "MC";
            break;

          case( CalculatorFunctions.MemoryEqual ):
            text = "M=";
            break;

          case( CalculatorFunctions.MemoryAdd ):
            text = "M+";
            break;

          case( CalculatorFunctions.MemoryRecall ):
            text = "M?";
            break;

          case( CalculatorFunctions.OpenParenthesis ):
            text = "(";
            break;

          case( CalculatorFunctions.CloseParenthesis ):
            text = ")";
            break;

          case( CalculatorFunctions.Divide ):
            text = "÷";
            break;

          case( CalculatorFunctions.Multiply ):
            text = "x";
            break;

          case( CalculatorFunctions.Subtract ):
            text = "-";
            break;

          case( CalculatorFunctions.Add ):
            text = "+";
            break;

          case( CalculatorFunctions.Equal ):
            text = "=";
            break;

          // Any function not listed above gets an empty caption.
          default:
            // Invariant( ButtonStyle.Function is CalculatorFunctions.User ) == true
            text = string.Empty;
            break;
        }

        return text;
      }
    }

    /// <summary>
    /// Restores the caption computed from the button's Function and raises TextChanged, only when a
    /// caption was stored.
    /// </summary>
    public void ResetText()
    {
      if( this.IsPropertyDefined( TextPropertyKey ) == true )
      {
        this.RemovePropertyValue( TextPropertyKey );

        // Assign the new Text to the Control.
        m_parentWinCalculatorButton.Text = this.DefaultText;

        this.OnTextChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeText()
    {
      return this.IsPropertyDefined( TextPropertyKey );
    }

    #region TextChanged Event
    private static readonly object TextChangedEventKey = new object();

    [Description( "Raised when the value of the Text property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler TextChanged
    {
      add
      {
        this.Events.AddHandler( TextChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( TextChangedEventKey, value );
      }
    }

    /// <summary>
    /// TextChanged fires after the control's Text already holds the new caption, so handlers see
    /// the updated control.
    /// </summary>
    internal void OnTextChanged( EventArgs e )
    {
      this.RaiseEvent( TextChangedEventKey, e );
    }
    #endregion

    #endregion

    #region InputChars Property

    private static readonly object InputCharsPropertyKey = new object();

    [Description( "The characters that react as input characters for the button." )]
    [Category( "Behavior" )]
    public char[] InputChars
    {
      get
      {
        object val;
        // May return null when nothing is stored and the button's Function has no default
        // characters.
        val = this.GetPropertyValue( InputCharsPropertyKey );

        if( val != null )
          return ( (char[])val );
        else
          return DefaultInputChars;
      }

      set
      {
        // Test that none the specified input chars are already defined for another ButtonStyle
        if( this.m_parentWinCalculatorButton.ParentWinCalculator.UpdateInputCharsCompilation( this.InputChars, value ) == true )
        {
          if( value == this.DefaultInputChars )
          {
            this.ResetInputChars();
          }
          else if( value.Equals( this.GetPropertyValue( InputCharsPropertyKey ) ) == false )
          {
            // Unlike Enabled, Text and Visible, the characters are not pushed to the control; they
            // are only stored and announced.
            this.Properties[ InputCharsPropertyKey ] = value;

            this.OnInputCharsChanged( EventArgs.Empty );
          }
        }
        else
        {
          // Let's notify the user that one or more specified chars are already bound
          // in other button styles.
          throw new System.ArgumentException( "One or more characters are already defined as part of another ButtonStyle's InputChars", "value" );
        }
      }
    }

    internal char[] DefaultInputChars
    {
      get
      {
        char[] chars = null;

        // Default keys per Function: digits map to themselves, Decimal accepts '.' and ',',
        // Multiply '*' and 'X', Equal carriage return and '=', Clear escape and 'C', BackSpace the
        // backspace character.
        switch( this.ParentWinCalculatorButton.Function )
        {
          case( CalculatorFunctions.Zero ):
            chars = new char[] { '0' };          
            break;

          case( CalculatorFunctions.One ):
            chars = new char[] { '1' };          
            break;

          case( CalculatorFunctions.Two ):
            chars = new char[] { '2' };          
            break;

          case( CalculatorFunctions.Three ):
            chars = new char[] { '3' };          
            break;

          case( CalculatorFunctions.Four ):
            chars = new char[] { '4' };          
            break;

          case( CalculatorFunctions.Five ):
            chars = new char[] { '5' };          
            break;

          case( CalculatorFunctions.Six ):
            chars = new char[] { '6' };          
            break;

          case( CalculatorFunctions.Seven ):
            chars = new char[] { '7' };          
            break;

          case( CalculatorFunctions.Eight ):
            chars = new char[] { '8' };          
            break;

          case( CalculatorFunctions.Nine ):
            chars = new char[] { '9' };          
            break;

          case( CalculatorFunctions.ChangeSign ):
            chars = new char[] { 'S' };          
            break;

          case( CalculatorFunctions.Decimal ):
            chars = new char[] { '.', ',' };          
            break;

          case( CalculatorFunctions.Clear ):
            chars = new char[] { '\x1B', 'C' };            
            break;

          case( CalculatorFunctions.MemoryClear ):
            chars = new char[] { '|' };            
            break;

          case( CalculatorFunctions.MemoryEqual ):
            chars = new char[] { '\\' };            
            break;

          case( CalculatorFunctions.MemoryAdd ):
            chars = new char[] { '[' };            
            break;

          case( CalculatorFunctions.MemoryRecall ):
            chars = new char[] { ']' };            
            break;

          case( CalculatorFunctions.OpenParenthesis ):
            chars = new char[] { '(' };            
            break;

          case( CalculatorFunctions.CloseParenthesis ):
            chars = new char[] { ')' };            
            break;

          case( CalculatorFunctions.Divide ):
            chars = new char[] { '/' };            
            break;

          case( CalculatorFunctions.Multiply ):
            chars = new char[] { '*', 'X' };            
            break;

          case( CalculatorFunctions.Subtract ):
            chars = new char[] { '-' };
            break;

          case( CalculatorFunctions.Add ):
            chars = new char[] { '+' };
            break;

          case( CalculatorFunctions.Equal ):
            chars = new char[] { '\r', '=' };
            break;

          case( CalculatorFunctions.BackSpace ):
            chars = new char[] { '\b' };
            break;

          // Functions without default keys, such as user-defined ones, get null rather than an
          // empty array, so callers must allow for null.
          default:
            chars = null;
            break;
        }

        return chars;
      }
    }

    /// <summary>
    /// Drops the stored characters and raises InputCharsChanged; unlike the setter it does not
    /// consult the parent calculator.
    /// </summary>
    public void ResetInputChars()
    {
      if( this.IsPropertyDefined( InputCharsPropertyKey ) == true )
      {
        this.RemovePropertyValue( InputCharsPropertyKey );

        this.OnInputCharsChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeInputChars()
    {
      return this.IsPropertyDefined( InputCharsPropertyKey );
    }

    #region InputCharsChanged Event
    private static readonly object InputCharsChangedEventKey = new object();

    [Description( "Raised when the value of the InputChars property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler InputCharsChanged
    {
      add
      {
        this.Events.AddHandler( InputCharsChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( InputCharsChangedEventKey, value );
      }
    }

    internal void OnInputCharsChanged( EventArgs e )
    {
      this.RaiseEvent( InputCharsChangedEventKey, e );
    }
    #endregion

    /// <summary>
    /// Checks a requested key set against every other style of the parent calculator and returns
    /// false if any character is shared.
    /// </summary>
    private bool ValidateChars( char[] wantedCharArray )
    {
      System.Diagnostics.Debug.Assert( wantedCharArray != null, "The char array is null!" );

      // Turning the array into a string allows one IndexOfAny search against each other style's
      // characters.
      string wantedChars = new string( wantedCharArray );

      CalculatorButtonStyleList list = m_parentWinCalculatorButton.ParentWinCalculator.ButtonStyles;

      for( int i = 0; i < list.Count; i++ )
      {
        // The list is indexed by CalculatorFunctions, so each counter value from 0 to Count-1 is
        // cast to a function to reach every style.
        CalculatorButtonStyle current = list[ (CalculatorFunctions)i ];

        // If current is us, go on...
        if( current == this )
          continue;
        // If current is another object and it has at least one same char as the wantedChars,
        // invalidate wantedChars because two or more CalculatorButtonStyles can't have
        // at least one same input char since when we process keys in WinCalculator,
        // we CHECK FOR ONLY ONE button style that has a key, the SECOND will NEVER
        // be triggered.
        else
        {
          // For example, asking for { 'X' } on another button fails here while Multiply keeps its
          // default set { '*', 'X' }.
          if( wantedChars.IndexOfAny( current.InputChars ) > -1 )
            return false;
        }
      }

      return true;
    }

    #endregion

    #region Visible Property

    private static readonly object VisiblePropertyKey = new object();

    [Description( "Indicates if the button is visible." )]
    [Category( "Appearance" )]
    public bool Visible
    {
      get
      {
        object val;
        val = this.GetPropertyValue( VisiblePropertyKey );

        if( val != null )
          return ( (bool)val );
        else
          return DefaultVisible;
      }

      set
      {
        // As with Enabled, the default true removes the stored key through ResetVisible, while
        // false is stored, sent to the control and announced.
        if( value == this.DefaultVisible )
        {
          this.ResetVisible();
        }
        else
        {
          if( value.Equals( this.GetPropertyValue( VisiblePropertyKey ) ) == false )
          {
            this.Properties[ VisiblePropertyKey ] = value;

            // Assign the new Visible state to the Control.
            m_parentWinCalculatorButton.Visible = value;

            this.OnVisibleChanged( EventArgs.Empty );
          }
        }
      }
    }

    internal bool DefaultVisible
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Makes the control visible again and raises VisibleChanged, only if a value was stored.
    /// </summary>
    public void ResetVisible()
    {
      if( this.IsPropertyDefined( VisiblePropertyKey ) == true )
      {
        this.RemovePropertyValue( VisiblePropertyKey );

        m_parentWinCalculatorButton.Visible = DefaultVisible;

        this.OnVisibleChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeVisible()
    {
      return this.IsPropertyDefined( VisiblePropertyKey );
    }

    #region VisibleChanged Event
    private static readonly object VisibleChangedEventKey = new object();

    [Description( "Raised when the value of the Visible property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler VisibleChanged
    {
      add
      {
        this.Events.AddHandler( VisibleChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( VisibleChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raised only after both the stored value and the control have been updated.
    /// </summary>
    internal void OnVisibleChanged( EventArgs e )
    {
        this.RaiseEvent( VisibleChangedEventKey, e );
    }
    #endregion

    #endregion

    #region Object Overrides

    public override string ToString()
    {
      // Returns the Function's enum name, such as "Add" for the plus button.
      return m_parentWinCalculatorButton.Function.ToString();
    }
    #endregion

    #region Internal Properties and Methods

    internal WinCalculatorButton ParentWinCalculatorButton
    {
      get
      {
        return m_parentWinCalculatorButton;
      }
    }

    /// <summary>
    /// Created on first write, so a style holding only defaults keeps no table.
    /// </summary>
    internal IDictionary Properties
    {
      get
      {
        if( m_properties == null )
          m_properties = new LightHashtable();
        
        return m_properties;
      }
    }

    internal EventHandlerTable Events
    {
      get
      {
        if( m_events == null )
          m_events = new EventHandlerTable();

        return m_events;
      } 
    }

    /// <summary>
    /// Returns null when no table exists yet, which the getters treat as not set.
    /// </summary>
    internal object GetPropertyValue( object key )
    {
      if( m_properties == null )
        return null;

      return m_properties[ key ];
    }

    internal void RemovePropertyValue( object key )
    {
      if( m_properties == null )
        return;

      m_properties.Remove( key );

      // The table is discarded once its last key is removed, returning the style to the no-table
      // state that the other helpers treat as all defaults.
      if( m_properties.Count == 0 )
        m_properties = null; 
    }

    internal bool IsPropertyDefined( object key )
    {
      if( m_properties == null )
        return false;

      // Presence of the key, not its value, decides whether a property is defined.
      return !( m_properties.IndexOf( key ) == -1 );
    } 
    
    internal void RaiseEvent( object eventKey, EventArgs e )
    {
      if( m_events == null )
        return;

      Delegate eventDelegate = m_events[ eventKey ];

      // Handlers are invoked late-bound with this style as sender and the given EventArgs.
      if( eventDelegate != null )
        eventDelegate.DynamicInvoke( new object[] { this, e } );
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Uses the defaults directly; it runs from the first constructor, before any value can be
    /// stored, so the defaults are the current state.
    /// </summary>
    private void InitWinCalculatorButton()
    {
      // Setting all our initial state
      m_parentWinCalculatorButton.Enabled = this.DefaultEnabled;
      m_parentWinCalculatorButton.Text    = this.DefaultText;
      m_parentWinCalculatorButton.Visible = this.DefaultVisible;

      // Let's update the appearance of the button
      this.Appearance.InitWinButton();
    }
    #endregion

    #region Private Fields
    /// <summary>
    /// Built in each constructor and never replaced, so the Appearance getter does not return null.
    /// </summary>
    private CalculatorButtonAppearance m_Appearance;
    /// <summary>
    /// Created on the first handler subscription; while null, raising an event does nothing.
    /// </summary>
    private EventHandlerTable m_events;
    private LightHashtable m_properties;

    /// <summary>
    /// The owning control; the Enabled, Text and Visible setters and resets mirror their values
    /// onto it.
    /// </summary>
    private WinCalculatorButton m_parentWinCalculatorButton;
    #endregion

  }
}

using System.Collections.Specialized;

namespace Xceed.UI
{
  /// <summary>
  /// Base of the state descriptions handed to the themes: a set of flags, each one a bit made by
  /// BitVector32.CreateMask in the static constructor of the derived class.
  /// </summary>
  public abstract class UIState
  {
    /// <summary>
    /// The flags are kept as given, including bits no mask of the derived class names. Those bits
    /// still take part in Equals and GetHashCode.
    /// </summary>
    protected UIState( int uiStateFlags )
    {
      m_state = new BitVector32( uiStateFlags );
    }

    /// <summary>
    /// The flags as one integer, as given to the constructor.
    /// </summary>
    public int ToInt()
    {
      return m_state.Data;
    }

    public override bool Equals( object obj )
    {
      UIState other = obj as UIState;

      // The same integer means different states in different derived classes: 1 is Hot for a
      // button but Checked for a check box. So the exact type must match as well as the bits.
      return ( other != null ) && ( other.GetType() == this.GetType() ) && ( other.m_state.Data == m_state.Data );
    }

    public override int GetHashCode()
    {
      // Equal states always have equal Data, so the flag bits themselves serve as the hash.
      return m_state.Data;
    }

    protected BitVector32 m_state;
  }

  public class ButtonUIState : UIState
  {
    static ButtonUIState()
    {
      // CreateMask() gives 1, and each CreateMask(previous) doubles the previous mask: Hot 1, Down
      // 2, Disabled 4, Focused 8, Flat 16, Popup 32, AcceptButton 64. The order of these lines is
      // the bit layout, so reordering them changes the meaning of every flags integer already
      // built.
      Hot = BitVector32.CreateMask();
      Down = BitVector32.CreateMask( Hot );
      Disabled = BitVector32.CreateMask( Down );
      Focused = BitVector32.CreateMask( Disabled );
      Flat = BitVector32.CreateMask( Focused );
      Popup = BitVector32.CreateMask( Flat );
      AcceptButton = BitVector32.CreateMask( Popup );
    }

    public ButtonUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    /// <summary>
    /// This is not the same test as flags == Normal. Focused, Flat, Popup and AcceptButton are
    /// ignored, so a focused flat button with no Hot, Down or Disabled bit is still normal.
    /// </summary>
    public bool IsNormal
    {
      get
      {
        return !this.IsHot && !this.IsDown && !this.IsDisabled;
      }
    }

    public bool IsHot
    {
      get
      {
        return m_state[ ButtonUIState.Hot ];
      }
    }

    public bool IsDown
    {
      get
      {
        return m_state[ ButtonUIState.Down ];
      }
    }

    public bool IsDisabled
    {
      get
      {
        return m_state[ ButtonUIState.Disabled ];
      }
    }

    public bool IsFocused
    {
      get
      {
        return m_state[ ButtonUIState.Focused ];
      }
    }

    public bool IsFlat
    {
      get
      {
        return m_state[ ButtonUIState.Flat ];
      }
    }

    public bool IsPopup
    {
      get
      {
        return m_state[ ButtonUIState.Popup ];
      }
    }

    public bool IsAcceptButton
    {
      get
      {
        return m_state[ ButtonUIState.AcceptButton ];
      }
    }

    /// <summary>
    /// Normal is no flag at all.
    /// </summary>
    public static readonly int Normal = 0;
    /// <summary>
    /// Each field below is a one-bit mask set once by the static constructor. Callers OR them
    /// together to build the integer given to the constructor.
    /// </summary>
    public static readonly int Hot;
    public static readonly int Down;
    public static readonly int Disabled;
    public static readonly int Focused;
    public static readonly int Flat;
    public static readonly int Popup;
    public static readonly int AcceptButton;
  }

  public class CheckBoxUIState : UIState
  {
    static CheckBoxUIState()
    {
      // Checked 1, Mixed 2, Down 4, Hot 8, Disabled 16, Flat 32, Popup 64. Nothing here keeps
      // Checked and Mixed apart: each getter reads only its own bit.
      Checked = BitVector32.CreateMask();
      Mixed = BitVector32.CreateMask( Checked );
      Down = BitVector32.CreateMask( Mixed );
      Hot = BitVector32.CreateMask( Down );
      Disabled = BitVector32.CreateMask( Hot );
      Flat = BitVector32.CreateMask( Disabled );
      Popup = BitVector32.CreateMask( Flat );
    }

    public CheckBoxUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    public bool IsChecked
    {
      get
      {
        return m_state[ CheckBoxUIState.Checked ];
      }
    }

    public bool IsMixed
    {
      get
      {
        return m_state[ CheckBoxUIState.Mixed ];
      }
    }

    public bool IsDown
    {
      get
      {
        return m_state[ CheckBoxUIState.Down ];
      }
    }

    public bool IsHot
    {
      get
      {
        return m_state[ CheckBoxUIState.Hot ];
      }
    }

    public bool IsDisabled
    {
      get
      {
        return m_state[ CheckBoxUIState.Disabled ];
      }
    }

    public bool IsFlat
    {
      get
      {
        return m_state[ CheckBoxUIState.Flat ];
      }
    }

    public bool IsPopup
    {
      get
      {
        return m_state[ CheckBoxUIState.Popup ];
      }
    }

    public static readonly int Checked;
    public static readonly int Mixed;
    public static readonly int Down;
    public static readonly int Hot;
    public static readonly int Disabled;
    public static readonly int Flat;
    public static readonly int Popup;
  }

  public class ScrollBarUIState : UIState
  {
    static ScrollBarUIState()
    {
      // Disabled 1, PreviousButtonDown 2, PreviousButtonHot 4, PreviousShaftDown 8,
      // PreviousShaftHot 16, ThumbDown 32, ThumbHot 64, NextShaftDown 128, NextShaftHot 256,
      // NextButtonDown 512, NextButtonHot 1024.
      Disabled = BitVector32.CreateMask();
      PreviousButtonDown = BitVector32.CreateMask( Disabled );
      PreviousButtonHot = BitVector32.CreateMask( PreviousButtonDown );
      PreviousShaftDown = BitVector32.CreateMask( PreviousButtonHot );
      PreviousShaftHot = BitVector32.CreateMask( PreviousShaftDown );
      ThumbDown = BitVector32.CreateMask( PreviousShaftHot );
      ThumbHot = BitVector32.CreateMask( ThumbDown );
      NextShaftDown = BitVector32.CreateMask( ThumbHot );
      NextShaftHot = BitVector32.CreateMask( NextShaftDown );
      NextButtonDown = BitVector32.CreateMask( NextShaftHot );
      NextButtonHot = BitVector32.CreateMask( NextButtonDown );
    }

    public ScrollBarUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    public bool IsDisabled
    {
      get
      {
        return m_state[ ScrollBarUIState.Disabled ];
      }
    }

    public bool IsPreviousButtonDown { get { return m_state[ PreviousButtonDown ]; } }
    public bool IsPreviousButtonHot { get { return m_state[ PreviousButtonHot ]; } }
    public bool IsPreviousShaftDown { get { return m_state[ PreviousShaftDown ]; } }
    public bool IsPreviousShaftHot { get { return m_state[ PreviousShaftHot ]; } }
    public bool IsThumbDown { get { return m_state[ ThumbDown ]; } }
    public bool IsThumbHot { get { return m_state[ ThumbHot ]; } }
    public bool IsNextShaftDown { get { return m_state[ NextShaftDown ]; } }
    public bool IsNextShaftHot { get { return m_state[ NextShaftHot ]; } }
    public bool IsNextButtonDown { get { return m_state[ NextButtonDown ]; } }
    public bool IsNextButtonHot { get { return m_state[ NextButtonHot ]; } }

    public static readonly int Disabled;
    public static readonly int PreviousButtonDown;
    public static readonly int PreviousButtonHot;
    public static readonly int PreviousShaftDown;
    public static readonly int PreviousShaftHot;
    public static readonly int ThumbDown;
    public static readonly int ThumbHot;
    public static readonly int NextShaftDown;
    public static readonly int NextShaftHot;
    public static readonly int NextButtonDown;
    public static readonly int NextButtonHot;
  }

  public class ColumnHeaderUIState : UIState
  {
    static ColumnHeaderUIState()
    {
      // Alone 1, First 2, Last 4, SortAscending 8, SortDescending 16, TextLeft 32, TextRight 64,
      // Down 128, Hot 256.
      Alone = BitVector32.CreateMask();
      First = BitVector32.CreateMask( Alone );
      Last = BitVector32.CreateMask( First );
      SortAscending = BitVector32.CreateMask( Last );
      SortDescending = BitVector32.CreateMask( SortAscending );
      TextLeft = BitVector32.CreateMask( SortDescending );
      TextRight = BitVector32.CreateMask( TextLeft );
      Down = BitVector32.CreateMask( TextRight );
      Hot = BitVector32.CreateMask( Down );
    }

    public ColumnHeaderUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    public bool IsAlone { get { return m_state[ Alone ]; } }
    public bool IsFirst { get { return m_state[ First ]; } }
    public bool IsLast { get { return m_state[ Last ]; } }

    /// <summary>
    /// Neither first, last nor alone.
    /// </summary>
    public bool IsMiddle { get { return !this.IsAlone && !this.IsFirst && !this.IsLast; } }
    /// <summary>
    /// Both sort bits can be set at once, and with neither set the header shows no sort.
    /// </summary>
    public bool IsSortAscending { get { return m_state[ SortAscending ]; } }
    public bool IsSortDescending { get { return m_state[ SortDescending ]; } }
    public bool IsTextLeft { get { return m_state[ TextLeft ]; } }
    public bool IsTextRight { get { return m_state[ TextRight ]; } }
    public bool IsDown { get { return m_state[ Down ]; } }
    public bool IsHot { get { return m_state[ Hot ]; } }

    public static readonly int Alone;
    public static readonly int First;
    public static readonly int Last;
    public static readonly int SortAscending;
    public static readonly int SortDescending;
    public static readonly int TextLeft;
    public static readonly int TextRight;
    public static readonly int Down;
    public static readonly int Hot;
  }

  public class TextBoxUIState : UIState
  {
    static TextBoxUIState()
    {
      // ThreeDimensional 1, Disabled 2, Flat 4, ReadOnly 8, Focused 16, Hot 32.
      ThreeDimensional = BitVector32.CreateMask();
      Disabled = BitVector32.CreateMask( ThreeDimensional );
      Flat = BitVector32.CreateMask( Disabled );
      ReadOnly = BitVector32.CreateMask( Flat );
      Focused = BitVector32.CreateMask( ReadOnly );
      Hot = BitVector32.CreateMask( Focused );
    }

    public TextBoxUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    public bool IsThreeDimensional { get { return m_state[ ThreeDimensional ]; } }
    public bool IsDisabled { get { return m_state[ Disabled ]; } }
    public bool IsFlat { get { return m_state[ Flat ]; } }
    public bool IsReadOnly { get { return m_state[ ReadOnly ]; } }
    public bool IsFocused { get { return m_state[ Focused ]; } }
    public bool IsHot { get { return m_state[ Hot ]; } }

    public static readonly int ThreeDimensional;
    public static readonly int Disabled;
    public static readonly int Flat;
    public static readonly int ReadOnly;
    public static readonly int Focused;
    public static readonly int Hot;
  }

  public class GroupUIState : UIState
  {
    static GroupUIState()
    {
      // Expanded is mask 1 here and in TreeUIState. GroupUIState(1) and TreeUIState(1) are still
      // not Equal because their types differ.
      Expanded = BitVector32.CreateMask();
    }

    public GroupUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    public bool IsExpanded { get { return m_state[ Expanded ]; } }

    public static readonly int Expanded;
  }

  public class TreeUIState : UIState
  {
    static TreeUIState()
    {
      Expanded = BitVector32.CreateMask();
    }

    public TreeUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    public bool IsExpanded { get { return m_state[ Expanded ]; } }

    public static readonly int Expanded;
  }
}

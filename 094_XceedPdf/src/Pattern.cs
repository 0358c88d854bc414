using System;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// Pattern colour space resource of a brush (named P1, P2...).
  /// </summary>
  internal class Pattern : Object
  {
    /// <summary>
    /// Index is 0 until set. The resource name follows Index, so two patterns of one arena need
    /// different indices.
    /// </summary>
    internal Pattern() : this( 0 )
    {
    }

    internal Pattern( int index )
    {
      _index = index;
    }

    internal int Index
    {
      get
      {
        return _index;
      }
      set
      {
        _index = value;
      }
    }

    /// <summary>
    /// Index 3 gives "P3".
    /// </summary>
    internal override string ResourceName()
    {
      return "P" + _index.ToString();
    }

    protected int _index;
  }

  /// <summary>
  /// Base of the shading dictionaries.
  /// </summary>
  internal class Shading : Object
  {
    /// <summary>
    /// Anti-aliasing is on unless turned off.
    /// </summary>
    internal Shading()
    {
      _antiAlias = true;
    }

    internal bool AntiAlias
    {
      get
      {
        return _antiAlias;
      }
      set
      {
        _antiAlias = value;
      }
    }

    protected bool _antiAlias;
  }

  public class PatternCollection
  {
    internal PatternCollection()
    {
      _list = new System.Collections.Generic.List<Pattern>();
    }

    internal int Size
    {
      get
      {
        return _list.Count;
      }
    }

    internal Pattern this[ int index ]
    {
      get
      {
        return _list[ index ];
      }
    }

    /// <summary>
    /// Returns the position of the added pattern. Duplicates are not checked.
    /// </summary>
    internal int Add( Pattern value )
    {
      _list.Add( value );
      return _list.Count - 1;
    }

    internal void Clear()
    {
      _list.Clear();
    }

    private System.Collections.Generic.List<Pattern> _list;
  }

  /// <summary>
  /// Links an ExtGState to the opacities it was made for, so equal states share it.
  /// </summary>
  internal class ExtGStateLink
  {
    internal ExtGStateLink( ExtGState extGState )
    {
      _extGState = extGState;
    }

    internal ExtGState ExtGState
    {
      get
      {
        return _extGState;
      }
    }

    /// <summary>
    /// A state matches only when both its stroke and non-stroke opacities are exactly equal. A null
    /// on either side gives false, so no link matches a missing state.
    /// </summary>
    internal bool Equals( GraphicsState state )
    {
      return ( _extGState != null ) && ( state != null ) &&
        ( _extGState.StrokeOpacity == state.StrokeOpacity ) &&
        ( _extGState.NonstrokeOpacity == state.NonstrokeOpacity );
    }

    private ExtGState _extGState;
  }

  internal class ExtGStateLinkCollection
  {
    internal ExtGStateLinkCollection()
    {
      _list = new System.Collections.Generic.List<ExtGStateLink>();
    }

    internal int Size
    {
      get
      {
        return _list.Count;
      }
    }

    internal ExtGStateLink this[ int index ]
    {
      get
      {
        return _list[ index ];
      }
    }

    internal int Add( ExtGStateLink value )
    {
      _list.Add( value );
      return _list.Count - 1;
    }

    internal void Clear()
    {
      _list.Clear();
    }

    private System.Collections.Generic.List<ExtGStateLink> _list;
  }
}

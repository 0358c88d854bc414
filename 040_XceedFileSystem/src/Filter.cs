/*
 * Decides whether a file system item passes a set of conditions on its name, attributes, reparse
 * tags, timestamps or size. Each concrete filter supplies a bare predicate, and the base class
 * adds scope flags that say whether the filter applies to files, folders or both.
 * GetFiltersFromParams turns mixed argument lists (strings, attribute flags, arrays, filters) into
 * Filter arrays. The AND, OR and NOT filters use it to build their children. The static
 * combinators then evaluate those arrays in OR or AND mode, either as a plain bool using each
 * filter's own scope or as a three-valued FilterResult against a caller-supplied scope.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Xceed.Utils.Exceptions;

namespace Xceed.FileSystem
{

public abstract class Filter
{
  /// <summary>
  /// Pure predicate that ignores scope; callers are expected to check scope first through
  /// IsItemInScope or the two-argument overload.
  /// </summary>
  public abstract bool IsItemMatching( FileSystemItem item );

  public virtual FilterScope Scope
  {
    get { return m_scope; }
    set { m_scope = value; }
  }

  private FilterScope m_scope = FilterScope.File;


  protected Filter()
  {
  }

  protected Filter( FilterScope scope )
  {
    m_scope = scope;
  }

  /// <summary>
  /// Tests the item's kind against the scope flags. With Scope = File, a file gives true and a
  /// folder gives false. An item that is neither an AbstractFile nor an AbstractFolder is always
  /// out of scope.
  /// </summary>
  protected bool IsItemInScope( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    if( item is AbstractFile )
      return ( ( Scope & FilterScope.File ) == FilterScope.File );
    else if( item is AbstractFolder )
      return ( ( Scope & FilterScope.Folder ) == FilterScope.Folder );
    else
      return false;
  }

  /// <summary>
  /// A Filter[] passed as the whole params array is returned as the same instance. Otherwise each
  /// argument is flattened, and non-Filter arrays are fed back element by element. For example,
  /// ("*.txt", FileAttributes.Hidden, new string[]{ "a*", "  " }) yields NameFilter("*.txt"),
  /// AttributeFilter(Hidden) and NameFilter("a*"). A null element matches none of the type tests
  /// and ends in the ArgumentException.
  /// </summary>
  public static Filter[] GetFiltersFromParams( params object[] filters )
  {
    if( ( filters == null ) || ( filters.Length == 0 ) )
      return new Filter[ 0 ];

    if( filters.GetType() == typeof( Filter[] ) )
      return filters as Filter[];

    List<Filter> allFilters = new List<Filter>();
    foreach( object obj in filters )
    {
      Array array = obj as Array;

      //Handle Filter[], string[] and FileAttributes[]
      if( array != null )
      {
        Filter[] children = array as Filter[];
        if( children != null )
          allFilters.AddRange( children );
        else
        {
          //can handle string[] and FileAttributes[]
          foreach( object child in array )
          {
            allFilters.AddRange( GetFiltersFromParams( child ) );
          }
        }
      }
      else if( obj is string )
      {
        // Whitespace-only strings are dropped here, where the NameFilter constructor would instead
        // throw.
        string maskString = ( (string)obj ).TrimEnd();
        if( maskString.Length > 0 )
          allFilters.Add( new NameFilter( maskString ) );
      }
      else if( obj is FileAttributes )
        allFilters.Add( new AttributeFilter( (FileAttributes)obj ) );
      else if( obj is Filter )
        allFilters.Add( (Filter)obj );
      else
        throw new ArgumentException( "The filter parameter array contains an unrecognized type.", "filters" );
    }

    return allFilters.ToArray();
  }

  /// <summary>
  /// OR in bool mode. Filters whose scope excludes the item are skipped. If no filter applies, the
  /// item passes. For example, a folder checked against only File-scoped filters, or against an
  /// empty array, returns true.
  /// </summary>
  public static bool IsItemMatchingOne( FileSystemItem item, Filter[] filters )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    if( filters == null )
      throw new ArgumentNullException( "filters" );

    bool hasFilters = false;

    foreach( Filter filter in filters )
    {
      if( filter.IsItemInScope( item ) )
      {
        hasFilters = true;

        if( filter.IsItemMatching( item ) )
          return true;
      }
    }

    return ( !hasFilters );
  }

  /// <summary>
  /// OR in three-valued mode. The first Accept wins at once, and a Reject is only remembered. For
  /// example, [Reject, NotApplicable] gives Reject, [NotApplicable, Accept] gives Accept, and an
  /// empty array gives NotApplicable.
  /// </summary>
  public static FilterResult IsItemMatchingOne( FileSystemItem item, FilterScope applicableScope, Filter[] filters )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    if( filters == null )
      throw new ArgumentNullException( "filters" );

    FilterResult result = FilterResult.NotApplicable;

    foreach( Filter filter in filters )
    {
      switch( filter.IsItemMatching( item, applicableScope ) )
      {
        case FilterResult.Reject:
          result = FilterResult.Reject;                       //rejected unless another filter accepts the item
          break;

        case FilterResult.Accept: return FilterResult.Accept; //at least one filter is satisfied since all filters are in OR mode
      }
    }

    return result;
  }

  /// <summary>
  /// AND in bool mode. The first in-scope filter that fails returns false. Out-of-scope filters and
  /// an empty array leave the result true.
  /// </summary>
  public static bool IsItemMatchingAll( FileSystemItem item, Filter[] filters )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    if( filters == null )
      throw new ArgumentNullException( "filters" );

    foreach( Filter filter in filters )
    {
      if( filter.IsItemInScope( item ) && ( !filter.IsItemMatching( item ) ) )
        return false;
    }

    return true;
  }

  /// <summary>
  /// AND in three-valued mode. Any Reject decides the result. Accept is returned only when at least
  /// one filter accepted and none rejected. If every filter is NotApplicable, NotApplicable is
  /// returned.
  /// </summary>
  public static FilterResult IsItemMatchingAll( FileSystemItem item, FilterScope applicableScope, Filter[] filters )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    if( filters == null )
      throw new ArgumentNullException( "filters" );

    FilterResult result = FilterResult.NotApplicable;

    foreach( Filter filter in filters )
    {
      switch( filter.IsItemMatching( item, applicableScope ) )
      {
        case FilterResult.Reject: return FilterResult.Reject;   //the filter does not match, so all filters do not match
        case FilterResult.Accept: result = FilterResult.Accept; break; //the filter matches, but indicate this only if no filter is missing the match
      }
    }

    return result;
  }

  /// <summary>
  /// Compares this filter's scope with the caller's applicableScope, not with the item's kind.
  /// Scope = File with applicableScope = Folder gives NotApplicable without running the predicate.
  /// </summary>
  public virtual FilterResult IsItemMatching( FileSystemItem item, FilterScope applicableScope )
  {
    if( ( Scope & applicableScope ) == 0 )
      return FilterResult.NotApplicable;

    return ( IsItemMatching( item ) ? FilterResult.Accept : FilterResult.Reject );
  }
}

/// <summary>
/// Matches when none of its children rejects the item. Its children come from the same argument
/// forms as GetFiltersFromParams.
/// </summary>
public class AndFilter : Filter
{
  public override FilterScope Scope
  {
    get
    {
      // Reports the union of the children's scopes. The base value All given in the constructor is
      // therefore not what IsItemInScope sees. The setter overwrites every child's scope with the
      // same value.
      FilterScope scope = 0;
      foreach( Filter filter in m_filters )
        scope |= filter.Scope;

      return scope;
    }

    set
    {
      foreach( Filter filter in m_filters )
        filter.Scope = value;
    }
  }

  public System.Collections.IEnumerable Filters
  {
    get { return m_filters; }
  }

  public AndFilter( params object[] filters )
    : base( FilterScope.All ) //returns FilterResult.NotApplicable if not in this scope
  {
    m_filters = Filter.GetFiltersFromParams( filters );
    // The count after flattening is what is checked, so dropped blank strings do not count toward
    // the two-filter minimum.
    if( m_filters.Length < 2 )
      ThrowException.ThrowArgumentOutOfRangeException( "filters", m_filters.Length, "An AndFilter requires at least two filters." );
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    // The union scope is passed as applicableScope, so every child with a nonzero scope is
    // evaluated whatever the item's kind. A result of NotApplicable counts as a match.
    return ( Filter.IsItemMatchingAll( item, Scope, m_filters ) != FilterResult.Reject );
  }

  private Filter[] m_filters = null;
}

/// <summary>
/// Matches when the item has any of the given attribute bits, not all of them. With
/// Hidden|ReadOnly, a read-only item matches. With no bits set, nothing matches.
/// </summary>
public class AttributeFilter : Filter
{
  public FileAttributes Attributes
  {
    get { return m_attributes; }
  }


  public AttributeFilter( FileAttributes attributes )
    : this( attributes, FilterScope.File )
  {
  }

  public AttributeFilter( FileAttributes attributes, FilterScope scope )
    : base( scope )
  {
    m_attributes = attributes;
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    return ( ( item.Attributes & this.Attributes ) != 0 );
  }

  private FileAttributes m_attributes = 0;
}

public class ReparsePointTagsFilter : Filter
{
  /// <summary>
  /// These public static defaults are read when the shorter constructors run, so changing them
  /// affects filters created afterwards. With the default mask and expected value, the filter keeps
  /// items without the name-surrogate tag, including items that are not reparse points at all.
  /// </summary>
  public static FilterScope DefaultScope = FilterScope.File | FilterScope.Folder | FilterScope.Recurse;
  public static ReparsePointTags DefaultMask = ReparsePointTags.ReparseTagNameSurrogate;
  public static ReparsePointTags DefaultExpectedResult = ReparsePointTags.None;

  public ReparsePointTagsFilter()
  : this( DefaultMask, DefaultExpectedResult, DefaultScope )
  {
  }

  public ReparsePointTagsFilter( FilterScope scope )
  : this( DefaultMask, DefaultExpectedResult, scope )
  {
  }

  public ReparsePointTagsFilter( ReparsePointTags reparsePointTagMask )
  : this( reparsePointTagMask, DefaultExpectedResult, DefaultScope )
  {
  }

  public ReparsePointTagsFilter( ReparsePointTags reparsePointTagMask, ReparsePointTags expectedResult )
  : this( reparsePointTagMask, expectedResult, DefaultScope )
  {
  }

  public ReparsePointTagsFilter( ReparsePointTags reparsePointTagMask, ReparsePointTags expectedResult, FilterScope scope )
   : base( scope )
  {
    m_mask = reparsePointTagMask;
    m_expectedResult = expectedResult;
  }

  public ReparsePointTags Mask
  {
    get { return m_mask; }
    set { m_mask = value; }
  }

  public ReparsePointTags ExpectedResult
  {
    get { return m_expectedResult; }
    set { m_expectedResult = value; }
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    ReparsePointTags tags = ObtainReparsePointTags( item );
    return ApplyReparsePointTagMask( tags );
  }

  /// <summary>
  /// Tags are read only when the ReparsePoint attribute is set and the item is a DiskFile or
  /// DiskFolder. Any other item reports None.
  /// </summary>
  protected virtual ReparsePointTags ObtainReparsePointTags( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    FileAttributes itemAttributes = item.Attributes;
    ReparsePointTags resultReparsePointTags = ReparsePointTags.None;
    if( ( itemAttributes & FileAttributes.ReparsePoint ) != 0 )
    {
      DiskFile file = item as DiskFile;
      DiskFolder folder;
      if( file != null )
      {
        resultReparsePointTags = file.ReparsePointTags;
      }
      else if( ( folder = item as DiskFolder ) != null )
      {
        resultReparsePointTags = folder.ReparsePointTags;
      }
    }

    return resultReparsePointTags;
  }

  // True = match, False = reject
  protected virtual bool ApplyReparsePointTagMask( ReparsePointTags reparsePointTags )
  {
    // With mask NameSurrogate and expected None, an item tagged NameSurrogate gives NameSurrogate,
    // which is not None, so it is rejected. An expected value with bits outside the mask can never
    // be met.
    return ( reparsePointTags & m_mask ) == m_expectedResult;
  }

  private ReparsePointTags m_mask;
  private ReparsePointTags m_expectedResult;
}

/// <summary>
/// Keeps items whose selected timestamps all fall within the inclusive range [MinDateTime,
/// MaxDateTime]. LastWrite is the default selection.
/// </summary>
public class DateTimeFilter : Filter
{
  [Flags]
  public enum ApplicableDateTime
  {
    Creation = 0x1,
    LastWrite = 0x2,
    LastAccess = 0x4,
    All = 0x7
  }

  public DateTime MinDateTime
  {
    get { return m_minValue; }
  }

  public DateTime MaxDateTime
  {
    get { return m_maxValue; }
  }

  public ApplicableDateTime ApplicableDateTimes
  {
    get { return m_applicableDateTimes; }
  }

  public DateTimeFilter( DateTime minValue, DateTime maxValue )
    : this( minValue, maxValue, ApplicableDateTime.LastWrite, FilterScope.File )
  {
  }

  public DateTimeFilter( DateTime minValue, DateTime maxValue, ApplicableDateTime applicableDateTimes )
    : this( minValue, maxValue, applicableDateTimes, FilterScope.File )
  {
  }

  public DateTimeFilter( DateTime minValue, DateTime maxValue, FilterScope scope )
    : this( minValue, maxValue, ApplicableDateTime.LastWrite, scope )
  {
  }

  public DateTimeFilter( DateTime minValue, DateTime maxValue, ApplicableDateTime applicableDateTimes, FilterScope scope )
    : base( scope )
  {
    m_minValue = minValue;
    m_maxValue = maxValue;
    m_applicableDateTimes = applicableDateTimes;
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    // Each flag adds one independent check, and any timestamp outside the range rejects the item.
    // With no flags set, every item matches.
    if( ( ApplicableDateTimes & ApplicableDateTime.Creation ) != 0 )
    {
      if( ( DateTime.Compare( item.CreationDateTime, m_minValue ) < 0 )
       || ( DateTime.Compare( item.CreationDateTime, m_maxValue ) > 0 ) )
        return false;
    }

    if( ( ApplicableDateTimes & ApplicableDateTime.LastAccess ) != 0 )
    {
      if( ( DateTime.Compare( item.LastAccessDateTime, m_minValue ) < 0 )
       || ( DateTime.Compare( item.LastAccessDateTime, m_maxValue ) > 0 ) )
        return false;
    }

    if( ( ApplicableDateTimes & ApplicableDateTime.LastWrite ) != 0 )
    {
      if( ( DateTime.Compare( item.LastWriteDateTime, m_minValue ) < 0 )
       || ( DateTime.Compare( item.LastWriteDateTime, m_maxValue ) > 0 ) )
        return false;
    }

    return true;
  }

  private DateTime m_minValue = DateTime.MinValue;
  private DateTime m_maxValue = DateTime.MaxValue;
  private ApplicableDateTime m_applicableDateTimes = ApplicableDateTime.LastWrite;
}

public class NameFilter : Filter
{
  public System.Collections.IEnumerable Masks
  {
    get { return m_masks; }
  }

  public bool CaseSensitive
  {
    get { return m_caseSensitive; }
  }

  public NameFilter( string mask )
    : this( mask, FilterScope.File )
  {
  }

  /// <summary>
  /// A leading '&gt;' switches on case-sensitive matching and is stripped before the rest is split
  /// on '|'. For example, "&gt;*.TXT|*.LOG" gives case-sensitive masks "*.TXT" and "*.LOG". Only
  /// trailing whitespace is trimmed, and any directory separator is rejected because only bare
  /// names are compared.
  /// </summary>
  public NameFilter( string mask, FilterScope scope )
    : base( scope )
  {
    if( mask == null )
      throw new ArgumentNullException( "mask" );

    mask = mask.TrimEnd();

    if( mask.Length == 0 )
      throw new ArgumentException( "The mask is an empty string, or contains only whitespace.", "mask" );

    if( mask.IndexOf( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) != -1 )
      throw new ArgumentException( "The mask contains a path.", "mask" );

    if( mask.StartsWith( ">" ) )
    {
      m_caseSensitive = true;
      mask = mask.Remove( 0, 1 );
    }

    m_masks = mask.Split( '|' );
  }

  /// <summary>
  /// Returns true on the first mask that matches the item's Name, not its full path.
  /// </summary>
  public override bool IsItemMatching( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    foreach( string mask in Masks )
    {
      if( Xceed.Utils.Files.FileMatching.MatchName( item.Name, mask, this.CaseSensitive ) )
        return true;
    }

    return false;
  }

  private string[] m_masks = null;
  private bool m_caseSensitive = false;
}

public class NotFilter : Filter
{
  /// <summary>
  /// Scope is entirely delegated to the wrapped filter, so the base value All is never reported.
  /// </summary>
  public override FilterScope Scope
  {
    get { return m_filter.Scope; }
    set { m_filter.Scope = value; }
  }

  public Filter Filter
  {
    get { return m_filter; }
  }

  /// <summary>
  /// Accepts a Filter, a string, FileAttributes or a one-element array, which are converted through
  /// GetFiltersFromParams. Arrays of any other length are rejected.
  /// </summary>
  public NotFilter( object filter )
    : base( FilterScope.All ) //returns FilterResult.NotApplicable if not in this scope
  {
    if( filter == null )
      throw new ArgumentNullException( "filter" );

    if( ( filter is Array ) && ( ( (Array)filter ).Length != 1 ) )
      throw new ArgumentException( "A NotFilter must be created with only one filter.", "filter" );

    Filter[] filters = Filter.GetFiltersFromParams( new object[] { filter } );

    m_filter = filters[ 0 ];
  }

  public NotFilter( Filter filter )
   : this( (object)filter )
  {
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    // Only the predicate is inverted. Because Scope is shared with the wrapped filter,
    // NotFilter("*.tmp") keeps File scope, so folders stay out of scope rather than passing.
    return ( !m_filter.IsItemMatching( item ) );
  }

  private Filter m_filter = null;
}

public class OrFilter : Filter
{
  /// <summary>
  /// Same union-and-broadcast scope handling as AndFilter.
  /// </summary>
  public override FilterScope Scope
  {
    get
    {
      FilterScope scope = 0;
      foreach( Filter filter in m_filters )
        scope |= filter.Scope;

      return scope;
    }

    set
    {
      foreach( Filter filter in m_filters )
        filter.Scope = value;
    }
  }

  public System.Collections.IEnumerable Filters
  {
    get { return m_filters; }
  }

  public OrFilter( params object[] filters )
    : base( FilterScope.All ) //returns FilterResult.NotApplicable if not in this scope
  {
    m_filters = Filter.GetFiltersFromParams( filters );
    if( m_filters.Length < 2 )
      ThrowException.ThrowArgumentOutOfRangeException( "filters", m_filters.Length, "An OrFilter requires at least two filters." );
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    // Matches when any child accepts or when no child applies. It rejects only when at least one
    // child rejected and none accepted.
    return ( Filter.IsItemMatchingOne( item, Scope, m_filters ) != FilterResult.Reject );
  }

  private Filter[] m_filters = null;
}

/// <summary>
/// Keeps files whose Size lies within the inclusive range [MinSize, MaxSize]. The scope is File
/// from the start.
/// </summary>
public class SizeFilter : Filter
{
  public long MinSize
  {
    get { return m_minSize; }
  }

  public long MaxSize
  {
    get { return m_maxSize; }
  }

  public SizeFilter( long minSize, long maxSize )
    : base( FilterScope.File )
  {
    m_minSize = minSize;
    m_maxSize = maxSize;
  }

  public override bool IsItemMatching( FileSystemItem item )
  {
    if( item == null )
      throw new ArgumentNullException( "item" );

    // The cast requires an AbstractFile, so scope checks must keep other items away; a folder
    // reaching here raises InvalidCastException.
    return ( ( ( (AbstractFile)item ).Size >= this.MinSize ) && ( ( (AbstractFile)item ).Size <= this.MaxSize ) );
  }

  private long m_minSize = 0;
  private long m_maxSize = 0;
}
}

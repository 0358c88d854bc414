/*
 * Lays out child elements into numbered stacks placed side by side along the Orientation axis;
 * each child picks its stack through the Stack attached property, and the elements inside a stack
 * pile up along the other axis. Measure first matches the stack definitions to the highest Stack
 * index in use, then resolves each definition's length, then sorts the children into per-stack
 * StackData buckets. The AreStacksDirty and IsDirty bits guard these three steps, so each one
 * reruns only after a relevant change. Measure also computes each stack's own scroll window and,
 * when a ScrollViewer owns the panel, a panel scroll state that counts whole stacks along the
 * stacking axis and pixels across it. Arrange places elements from the lengths measure stored, and
 * MakeVisible and the IScrollInfo members convert between the two scroll units.
 */
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Panels
{
  /// <summary>
  /// Represents a panel that can contain and arrange elements into the specified number of expandable stacks
  /// </summary>
  [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
  public class StackedStackPanel : AnimationPanel, IScrollInfo
  {
    #region StackData internal class
    /// <summary>
    /// Per-stack working data rebuilt by ValidateStacks: the resolved length, the children assigned
    /// to the stack and the sizes measured for them.
    /// </summary>
    private sealed class StackData
    {
      #region Constructors
      /// <summary>
      /// Copies the definition's resolved MeasureLength into both Length and DesiredLength, so a
      /// fixed stack starts at its clamped length and an auto stack starts at its minimum.
      /// </summary>
      public StackData( StackDefinition sd )
      {
        Length = sd.MeasureLength;
        DesiredLength = sd.MeasureLength;
        IsAutoSizedStack = sd.IsAutoSizedStack;
      }

      /// <summary>
      /// Builds an auto-sized stack with zero lengths and no elements.
      /// </summary>
      internal StackData()
      {
        IsAutoSizedStack = true;
      }
      #endregion

      /// <summary>
      /// Length across the stack used as the measure constraint for fixed stacks; auto stacks
      /// ignore it.
      /// </summary>
      internal double Length;
      internal bool IsAutoSizedStack;
      /// <summary>
      /// Length across the stack used for arranging. Measure only raises it for auto stacks
      /// (Math.Max with each child), so it keeps its largest value until ValidateStacks creates a
      /// new StackData.
      /// </summary>
      internal double DesiredLength;
      /// <summary>
      /// Sum of the children's desired sizes along the stack, reset and recomputed on every
      /// measure.
      /// </summary>
      internal double DesiredExtent;

      /// <summary>
      /// Children in the order they appear in InternalChildren, filled by ValidateStacks and pruned
      /// by OnVisualChildrenChanged.
      /// </summary>
      internal List<UIElement> Elements = new List<UIElement>();
    }
    #endregion

    /// <summary>
    /// Layout state shared by measure, arrange and the scrolling members; LayoutData creates it
    /// lazily.
    /// </summary>
    private sealed class StackedLayoutData
    {
      internal StackDefinitionCollection StackDefinitions;
      /// <summary>
      /// Array of definitions that layout iterates, indexed by stack number; null until
      /// ValidateStackDefinitionsStructure runs and again after the panel is deactivated in a
      /// SwitchPanel.
      /// </summary>
      internal StackDefinition[] Stacks;
      /// <summary>
      /// Maps a stack index to its StackData; while it is null, arrange does nothing and
      /// OnVisualChildrenChanged skips pruning.
      /// </summary>
      internal Dictionary<int, StackData> StackDictionary;
      /// <summary>
      /// Highest stack index, compared by OnStackChanged to decide whether the set of definitions
      /// must be rebuilt.
      /// </summary>
      internal int MaxStackIndex;
      /// <summary>
      /// Total length of all stacks from the last arrange, used as the end of the last stack by
      /// GetFinalStackDefinitionLength.
      /// </summary>
      internal double FinalOffset;
    }

    /// <summary>
    /// Each value is a single-bit mask used as a BitVector32 index into _cacheBits; every flag
    /// starts false because the vector starts at zero.
    /// </summary>
    private enum CacheBits
    {
      AreStacksDirty = 0x00010000,
      IsDirty = 0x00020000,
      IsArrangeOverrideInProgress = 0x00040000,
      IsMeasured = 0x00080000,
      IsMeasureOverrideInProgress = 0x00100000
    }

    #region Dependency Properties


    #region DefaultStackLength Dependency Property

    /// <summary>
    /// Changing this value marks the stack data dirty and invalidates measure, so
    /// ValidateDefinitionsLayout resolves Default-length stacks against the new value.
    /// </summary>
    public static readonly DependencyProperty DefaultStackLengthProperty = DependencyProperty.Register(
        "DefaultStackLength",
        typeof( StackLength ),
        typeof( StackedStackPanel ),
      new FrameworkPropertyMetadata(
        StackLength.Auto,
        new PropertyChangedCallback( OnInvalidateMeasure ) ),
      ValidateDefaultStackLengthValue );

    /// <summary>
    /// Gets or sets the default stack length value that will be applied to StackDefinitions as they are added to the StackDefinitionCollection
    /// with StackLength.IsDefault equal to true.
    /// </summary>
    public StackLength DefaultStackLength
    {
      get
      {
        return ( StackLength )( GetValue( DefaultStackLengthProperty ) );
      }
      set
      {
        SetValue( DefaultStackLengthProperty, value );
      }
    }

    #region ValidateDefaultStackLengthValue
    /// <summary>
    /// Rejects IsDefault because definitions whose Length is Default resolve to this value, which
    /// must therefore be Auto or explicit.
    /// </summary>
    private static bool ValidateDefaultStackLengthValue( object value )
    {
      if( ( ( StackLength )value ).IsDefault )
        throw new ArgumentException( "The default stack length must be Auto or an explicit value." );

      return true;
    }
    #endregion
    #endregion

    #region Orientation Dependency Property

    /// <summary>
    /// Horizontal places stacks left to right, so a stack's length is its width and its elements
    /// pile up vertically; Vertical swaps the two axes in every layout method.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
        "Orientation",
        typeof( Orientation ),
        typeof( StackedStackPanel ),
      new FrameworkPropertyMetadata(
        Orientation.Horizontal,
        new PropertyChangedCallback( OnInvalidateMeasure ) ) );

    /// <summary>
    /// Gets or sets the orientation of the stacks within the StackedStackPanel.
    /// Horizontal orientation means that the Stacks are positioned horizontally, and thus descendant elements are within
    /// each will be arranged vertically, one after the other (vertical stacking.)
    /// </summary>
    public Orientation Orientation
    {
      get
      {
        return ( Orientation )( GetValue( OrientationProperty ) );
      }
      set
      {
        SetValue( OrientationProperty, value );
      }
    }
    #endregion

    #region Stack Dependency Property

    /// <summary>
    /// Attached on children to choose their stack; ValidateStackValue rejects negative indices, and
    /// definitions are added on demand for indices beyond the current count.
    /// </summary>
    public static readonly DependencyProperty StackProperty = DependencyProperty.RegisterAttached(
      "Stack",
      typeof( int ),
      typeof( StackedStackPanel ),
      new FrameworkPropertyMetadata(
        0,
        new PropertyChangedCallback( OnStackChanged ) ),
        ValidateStackValue );

    //
    // Summary:
    //     Gets the value of the Xceed.Wpf.Toolkit.Panels.StackedStackPanel.Stack attached property
    //     for a specified System.Windows.DependencyObject.
    //
    // Parameters:
    //   d:
    //     The element from which the property value is read.
    //
    // Returns:
    //     The Xceed.Wpf.Toolkit.Panels.StackedStackPanel.Stack property value for the element
    public static int GetStack( DependencyObject d )
    {
      return (int)d.GetValue( StackProperty );
    }

    //
    // Summary:
    //     Sets the value of the Xceed.Wpf.Toolkit.Panels.StackedStackPanel.Stack attached
    //     property to a specified System.Windows.DependencyObject.
    //
    // Parameters:
    //   d:
    //     The element to which the attached property is written.
    //
    //   value:
    //     The needed Xceed.Wpf.Toolkit.Panels.StackedStackPanel.Stack value.
    public static void SetStack( DependencyObject d, int value )
    {
      d.SetValue( StackProperty, value );
    }

    /// <summary>
    /// Handles a child moving to another stack. It finds the panel either as the direct visual
    /// parent or as a SwitchPanel's active layout, and does nothing before the first measure.
    /// </summary>
    private static void OnStackChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      var element = d as System.Windows.Media.Visual;

      if( element != null )
      {
        var parent = VisualTreeHelper.GetParent( element );
        var panel = parent as StackedStackPanel;

        // Inside a SwitchPanel the child's visual parent is the SwitchPanel, so the panel doing
        // the layout is its ActiveLayout.
        if( panel == null && ( parent is SwitchPanel ) )
        {
          panel = ( parent as SwitchPanel ).ActiveLayout as StackedStackPanel;
        }

        if( ( panel != null )
            && ( panel.LayoutData != null )
            && ( panel.IsMeasured ) )
        {
          // A new index above the maximum needs more definitions, and leaving the maximum index
          // may allow trailing generated definitions to be removed, so both cases force
          // ValidateStackDefinitionsStructure to rerun.
          if( ( int )e.NewValue > panel.LayoutData.MaxStackIndex
                  || ( int )e.OldValue == panel.LayoutData.MaxStackIndex )
          {
            panel.AreStacksDirty = true;
          }
          // The child's bucket changes in every case, so the per-stack element lists must be
          // rebuilt.
          panel.IsDirty = true;

          if( panel != null )
          {
            panel.InvalidateMeasure();
          }
        }
      }
    }

    #region ValidateStackValue
    /// <summary>
    /// Negative stack indices throw here, before the value is stored.
    /// </summary>
    private static bool ValidateStackValue( object value )
    {
      if( ( int )value < 0 )
      {
        throw new ArgumentOutOfRangeException( "value" );
      }
      return true;
    }
    #endregion

    #endregion
    #endregion

    #region Public Properties

    #region StackDefinitions Property
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [SuppressMessage( "Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface" )]
    public StackDefinitionCollection StackDefinitions
    {
      // Lazily creates the collection without adding any definition. If this getter runs before
      // LayoutData, the implicit single auto-sized definition that LayoutData would add is never
      // created.
      get
      {
        if( _layoutData == null )
          _layoutData = new StackedLayoutData();

        if( _layoutData.StackDefinitions == null )
          _layoutData.StackDefinitions = new StackDefinitionCollection( this );

        return _layoutData.StackDefinitions;
      }
    }
    #endregion
    #endregion

    #region Private Properties

    #region StackBits Property

    /// <summary>
    /// True when the definitions array may no longer match the children's Stack indices; cleared by
    /// ValidateStackDefinitionsStructure.
    /// </summary>
    internal bool AreStacksDirty
    {
      get
      {
        return _cacheBits[ ( int )CacheBits.AreStacksDirty ];
      }
      set
      {
        _cacheBits[ ( int )CacheBits.AreStacksDirty ] = value;
      }
    }
    #endregion

    #region IsArrangeOverrideInProgress Property

    internal bool IsArrangeOverrideInProgress
    {
      get
      {
        return _cacheBits[ ( int )CacheBits.IsArrangeOverrideInProgress ];
      }
      set
      {
        _cacheBits[ ( int )CacheBits.IsArrangeOverrideInProgress ] = value;
      }
    }
    #endregion

    #region IsDirty Property

    internal bool IsDirty
    {
      get
      {
        return _cacheBits[ ( int )CacheBits.IsDirty ];
      }
      set
      {
        _cacheBits[ ( int )CacheBits.IsDirty ] = value;
      }
    }
    #endregion

    #region IsMeasureOverrideInProgress Property

    internal bool IsMeasureOverrideInProgress
    {
      get
      {
        return _cacheBits[ ( int )CacheBits.IsMeasureOverrideInProgress ];
      }
      set
      {
        _cacheBits[ ( int )CacheBits.IsMeasureOverrideInProgress ] = value;
      }
    }
    #endregion

    #region Stacks Property
    /// <summary>
    /// Reads LayoutData.Stacks, which is null before the first measure and after deactivation.
    /// </summary>
    private StackDefinition[] Stacks
    {
      get
      {
        return LayoutData.Stacks;
      }
    }
    #endregion

    #region LayoutData Property
    /// <summary>
    /// On first access, creates the layout data with one auto-sized definition, so a panel with no
    /// declared definitions still has stack 0.
    /// </summary>
    private StackedLayoutData LayoutData
    {
      get
      {
        if( _layoutData == null )
        {
          _layoutData = new StackedLayoutData();
          _layoutData.StackDefinitions = new StackDefinitionCollection( this );
          _layoutData.StackDefinitions.Add( new StackDefinition() );
          _layoutData.StackDefinitions[ 0 ].IsAutoSizedStack = true;
        }

        return _layoutData;
      }
    }
    #endregion

    #region IsMeasured Property

    /// <summary>
    /// Set once measure has run; OnStackChanged ignores changes before that.
    /// </summary>
    private bool IsMeasured
    {
      get
      {
        return _cacheBits[ ( int )CacheBits.IsMeasured ];
      }
      set
      {
        _cacheBits[ ( int )CacheBits.IsMeasured ] = value;
      }
    }
    #endregion

    #region IsScrolling Property

    /// <summary>
    /// Scrolling state is maintained only while a ScrollViewer has been assigned through
    /// ScrollOwner.
    /// </summary>
    private bool IsScrolling
    {
      get
      {
        return _scrollOwner != null;
      }
    }
    #endregion


    #endregion Private Properties

    #region Constructors

    public StackedStackPanel()
      : base()
    {
      // The license check runs before any state is set up.
      Xceed.Wpf.Toolkit.Licenser.VerifyLicense();

      // Both flags start true so the first measure builds the definitions array and the stack
      // buckets.
      this.IsDirty = true;
      this.AreStacksDirty = true;
    }
    #endregion

    #region Base Class Overrides

    /// <summary>
    /// Places each stack's elements one after another along the stack, starting with the element
    /// chosen by the stack's ScrollOffset. When scrolling, the whole layout is shifted so that the
    /// first logically scrolled stack starts at zero.
    /// </summary>
    protected override Size ArrangeChildrenOverride( UIElementCollection children, Size finalSize )
    {
      var layoutData = this.LayoutData;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      // Measure has not built the buckets yet, or the panel was deactivated, so there is nothing
      // to place.
      if( layoutData.StackDictionary == null )
        return finalSize;

      try
      {
        this.IsArrangeOverrideInProgress = true;

        // The panel scroll offset on the stacking axis is a stack index. For example, _offset.X of
        // 1.7 with three stacks gives stack 1.
        int startStackIndex = CoerceOffsetToInteger( ( isHorizontal ) ? _offset.X : _offset.Y, layoutData.StackDictionary.Count );

        // Sums the lengths of the stacks before the start stack. With stack lengths 100, 80 and
        // 120 and start stack 1, X is 100, so stack 1 is drawn at x 0 after the shift below. The
        // other component is the pixel offset across.
        var stackOffset = this.GetStackOffset( startStackIndex, layoutData, isHorizontal );

        double currentOffset = 0;
        for( int i = 0; i < this.Stacks.Length; ++i )
        {
          StackDefinition sd = this.Stacks[ i ];
          StackData stack = layoutData.StackDictionary[ i ];

          // Records each stack's unscrolled start, which GetFinalStackDefinitionLength later
          // subtracts to get its arranged length.
          sd.Offset = currentOffset;

          // The stack's ScrollOffset counts whole elements, clamped to a valid element index.
          int startElementIndex = CoerceOffsetToInteger( sd.ScrollOffset, stack.Elements.Count );

          // A negative offset equal to the combined size of the skipped elements, so the first
          // visible element lands at the stack's origin and earlier ones fall before it.
          double elementOffset = GetElementOffset( startElementIndex, stack, isHorizontal );
          int index = 0;

          foreach( UIElement element in stack.Elements )
          {
            if( element == null )
              continue;

            // Each element is as wide as the stack's DesiredLength across the stack and keeps its
            // own desired size along it.
            Rect rcLayout = ( isHorizontal )
                                ? new Rect( currentOffset, elementOffset, stack.DesiredLength, element.DesiredSize.Height )
                                : new Rect( elementOffset, currentOffset, element.DesiredSize.Width, stack.DesiredLength );

            // Subtracting the stack offset moves the scrolled-to stack to the panel's origin and
            // applies the pixel offset on the other axis.
            if( this.IsScrolling )
            {
              rcLayout.Offset( -stackOffset );
            }

            this.ArrangeChild( element, rcLayout );

            elementOffset += ( isHorizontal ) ? element.DesiredSize.Height : element.DesiredSize.Width;
            ++index;
          }

          // Stacks follow each other without gaps, advancing by DesiredLength whether or not they
          // are scrolled out.
          currentOffset += stack.DesiredLength;
        }

        // The end of the last stack, used as its far edge by GetFinalStackDefinitionLength.
        layoutData.FinalOffset = currentOffset;

      }
      finally
      {
        // Cleared in finally so the flag cannot stay set if arranging a child throws.
        this.IsArrangeOverrideInProgress = false;
      }

      return finalSize;
    }

    /// <summary>
    /// Resolves the definitions, measures every child, computes each stack's own scroll window and,
    /// when scrolling, the panel's stack-based scroll state. The returned size is the sum of stack
    /// lengths on the stacking axis and the longest stack extent on the other.
    /// </summary>
    protected override Size MeasureChildrenOverride( UIElementCollection children, Size constraint )
    {
      Size resultSize = new Size();
      StackedLayoutData layoutData = this.LayoutData;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      try
      {
        this.IsMeasured = true;
        this.IsMeasureOverrideInProgress = true;

        // Order matters: the structure pass creates definitions for every Stack index in use, the
        // layout pass resolves their lengths, and only then can ValidateStacks build buckets that
        // every child's index can find.
        this.ValidateStackDefinitionsStructure();
        this.ValidateDefinitionsLayout();
        this.ValidateStacks();

        double cumulativeAutoWidth = 0.0;
        double maxHeight = 0.0;
        double maxStackWidth = 0.0;

        int numStacks = this.Stacks.Length;
        int maxFilledCells = 0;
        int numVisibleStacks = 0;
        // Stack index the panel is scrolled to, clamped to the definition count.
        int scrollingOffset = CoerceOffsetToInteger( ( isHorizontal ) ? _offset.X : _offset.Y, numStacks );

        // Space along the stacking axis, consumed by visible stacks in the loop below.
        double remainingSpace = ( isHorizontal ) ? constraint.Width : constraint.Height;
        bool pastVisibleArea = false;

        for( int i = 0; i < this.Stacks.Length; ++i )
        {
          StackDefinition sd = this.Stacks[ i ];
          StackData stack = layoutData.StackDictionary[ i ];

          // Auto stacks measure children without any limit so the stack can grow to the widest
          // child; fixed stacks limit only the length across the stack.
          Size stackConstraint = ( ( stack.IsAutoSizedStack ) ? new Size( Double.PositiveInfinity, Double.PositiveInfinity ) : ( ( isHorizontal ) ? new Size( stack.Length, Double.PositiveInfinity ) : new Size( Double.PositiveInfinity, stack.Length ) ) );
          //For Auto-sized stacks, we want the stack to be able to resize itself to fit its content.

          int firstElementIndex = CoerceOffsetToInteger( sd.ScrollOffset, stack.Elements.Count );
          // Index of the last element that fills or overflows the stack's viewport when counting
          // from firstElementIndex, which is the stack's ScrollOffset clamped to an element index.
          // It stays -1 if everything fits.
          int firstFullyVisibleElementIndex = -1;
          // Space along the stack, taken from the panel constraint on the axis the elements pile
          // up on.
          double tailViewport = ( isHorizontal ) ? constraint.Height : constraint.Width;
          stack.DesiredExtent = 0;
          for( int j = 0; j < stack.Elements.Count; ++j )
          {
            UIElement element = stack.Elements[ j ];
            // Every child is measured, including ones scrolled out of view, so DesiredExtent and
            // auto lengths cover the whole stack.
            element.Measure( stackConstraint );

            stack.DesiredExtent += ( isHorizontal ) ? element.DesiredSize.Height : element.DesiredSize.Width;

            // An auto stack grows to the largest child size across the stack; fixed stacks keep
            // their resolved length.
            if( stack.IsAutoSizedStack )
            {
              stack.DesiredLength = Math.Max( stack.DesiredLength, ( isHorizontal ) ? element.DesiredSize.Width : element.DesiredSize.Height );
            }

            // Consumes viewport space only from the first scrolled element onward and stops at the
            // first element that exhausts it.
            if( firstFullyVisibleElementIndex == -1 && j >= firstElementIndex )
            {
              tailViewport -= ( isHorizontal ) ? element.DesiredSize.Height : element.DesiredSize.Width;
              if( tailViewport < 0 || DoubleHelper.AreVirtuallyEqual( tailViewport, 0.0 ) )
                firstFullyVisibleElementIndex = j; //last item that is fully visible
            }
          }

          // All elements from the scroll position onward fit, so the last element is treated as
          // the end of the visible range.
          if( firstFullyVisibleElementIndex == -1 )
          {
            firstFullyVisibleElementIndex = stack.Elements.Count - 1;
          }

          // Pulls earlier elements into view while they fully fit in the leftover space. For
          // example, with a viewport of 100, five elements of 30 and ScrollOffset 3, elements 3
          // and 4 leave 40, element 2 fits leaving 10, and element 1 would overflow, so the window
          // starts at 2.
          while( firstElementIndex > 0 )
          {
            double freeSpace = tailViewport;
            if( isHorizontal )
              freeSpace -= stack.Elements[ firstElementIndex - 1 ].DesiredSize.Height; //this (previous) element is not fully visible, so let's make more room
            else
              freeSpace -= stack.Elements[ firstElementIndex - 1 ].DesiredSize.Width;

            // Stops when the previous element would overflow or no space is left.
            if( freeSpace < 0 || DoubleHelper.AreVirtuallyEqual( tailViewport, 0.0 ) )
              break;

            firstElementIndex--;
            tailViewport = freeSpace;
          }

          int elementsInStack = stack.Elements.Count;
          // The difference excludes the end element. Continuing the example, 4 minus 2 gives 2.
          int visibleElements = firstFullyVisibleElementIndex - firstElementIndex;
          double stackOffset = firstElementIndex;

          // The end element counts as visible when it fits fully (space left or exactly zero), or
          // when it is the only one. In the example, 10 is left, so three elements are visible,
          // the extent is five and the offset is 2.
          if( ( visibleElements == 0 )
                || ( tailViewport > 0 )
                || DoubleHelper.AreVirtuallyEqual( tailViewport, 0.0 ) )
            ++visibleElements;

          // Updates the definition's scroll data, which lies on the axis across the panel's
          // stacking axis, and raises its scroll change only when viewport, extent or offset
          // actually changed.
          if( !this.VerifyScrollData( visibleElements, elementsInStack, stackOffset, sd ) )
          {
            sd._viewport = visibleElements;
            sd._extent = elementsInStack;

            if( isHorizontal )
              sd.SetVerticalOffset( stackOffset );
            else
              sd.SetHorizontalOffset( stackOffset );

            sd.OnScrollChange();
          }

          maxStackWidth = Math.Max( maxStackWidth, stack.DesiredExtent );

          // From the scrolled-to stack onward, counts stacks that fit strictly inside the
          // remaining space; the first one that does not fit ends the visible run.
          if( ( i >= scrollingOffset ) && ( pastVisibleArea == false ) )
          {
            double tempRemaining = remainingSpace - stack.DesiredLength;
            if( ( tempRemaining > 0 ) && ( !DoubleHelper.AreVirtuallyEqual( tempRemaining, 0.0 ) ) )
            {
              numVisibleStacks++;
              remainingSpace = tempRemaining;
            }
            else pastVisibleArea = true;
          }

          maxFilledCells = Math.Max( maxFilledCells, stack.Elements.Count );

          // Adds each stack's DesiredLength to the stacking-axis total, which is stored in Width
          // here and swapped onto the right axis below.
          cumulativeAutoWidth += stack.DesiredLength;
          resultSize.Width += stack.DesiredLength;
        }

        // Maps the summed lengths and the longest DesiredExtent onto width and height for the
        // current orientation.
        resultSize = ( isHorizontal ) ? new Size( resultSize.Width, maxStackWidth ) : new Size( maxStackWidth, resultSize.Width );

        // When all stacks from the scroll position onward fit, earlier stacks are pulled into view
        // while they fit. For example, with a width of 300, stack lengths 100, 80 and 120 and
        // offset 2, stack 2 leaves 180 and stack 1 leaves 100, so the offset becomes 1; stack 0
        // would leave 0 and stops the walk.
        if( pastVisibleArea == false )
        {
          while( ( remainingSpace > 0 ) && ( !DoubleHelper.AreVirtuallyEqual( remainingSpace, 0.0 ) ) )
          {
            var previousStackIndex = scrollingOffset - 1;

            if( previousStackIndex < 0 )
              break;
            remainingSpace = remainingSpace - layoutData.StackDictionary[ previousStackIndex ].DesiredLength;

            if( !( remainingSpace > 0 ) || ( DoubleHelper.AreVirtuallyEqual( remainingSpace, 0.0 ) ) )
              break;
            scrollingOffset = previousStackIndex;
            numVisibleStacks++;
          }
        }

        if( this.IsScrolling )
        {
          // At least one stack is reported as visible whenever any stack exists.
          if( numVisibleStacks <= 0 && numStacks > 0 )
            numVisibleStacks = 1;

          // On the stacking axis the viewport counts stacks; across it, the viewport is the
          // constraint in pixels.
          Size stackViewport = new Size( ( isHorizontal ) ? numVisibleStacks : constraint.Width,
                                         ( !isHorizontal ) ? numVisibleStacks : constraint.Height );

          Size fakedExtent = new Size( ( isHorizontal ) ? numStacks : maxStackWidth,
                                       ( !isHorizontal ) ? numStacks : maxStackWidth );

          // The stacking-axis offset becomes the adjusted stack index, while the pixel offset
          // across is clamped between 0 and the longest stack extent minus the viewport.
          Vector fakedOffset = new Vector( ( isHorizontal ) ? scrollingOffset : Math.Max( 0, Math.Min( _offset.X, fakedExtent.Width - stackViewport.Width ) ),
                                           ( !isHorizontal ) ? scrollingOffset : Math.Max( 0, Math.Min( _offset.Y, fakedExtent.Height - stackViewport.Height ) ) );


          // Also writes back the adjusted offset, so out-of-range values set through
          // SetHorizontalOffset or SetVerticalOffset are corrected here.
          this.SetScrollingData( stackViewport, fakedExtent, fakedOffset );

          // The pixel-sized viewport, which MakeVisible needs because _viewport counts stacks on
          // one axis.
          _physicalViewport = constraint;
        }
      }
      finally
      {
        this.IsMeasureOverrideInProgress = false;
      }

      return resultSize;
    }

    /// <summary>
    /// Activation in a SwitchPanel rebuilds definitions and buckets on the next measure.
    /// </summary>
    protected override void OnSwitchLayoutActivated()
    {
      this.IsDirty = true;
      this.AreStacksDirty = true;

      base.OnSwitchLayoutActivated();
    }

    /// <summary>
    /// Drops the buckets and definitions array after the base deactivation, so arrange becomes a
    /// no-op and the next activation rebuilds everything.
    /// </summary>
    protected override void OnSwitchLayoutDeactivated()
    {
      base.OnSwitchLayoutDeactivated();

      this.IsDirty = true;
      this.AreStacksDirty = true;

      // With this null, OnVisualChildrenChanged stops pruning and arrange returns early.
      this.LayoutData.StackDictionary = null;
      this.LayoutData.Stacks = null;
    }

    /// <summary>
    /// Any child change forces a full rebuild on the next measure. A removed child is also taken
    /// out of its bucket at once, so an arrange that runs before that measure does not place it.
    /// </summary>
    protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    {
      this.IsDirty = true;
      this.AreStacksDirty = true;

      // Uses the removed child's Stack value to find its bucket; a missing key leaves the buckets
      // unchanged.
      if( visualRemoved != null && LayoutData.StackDictionary != null )
      {
        StackData stack;
        if( LayoutData.StackDictionary.TryGetValue( GetStack( visualRemoved ), out stack ) )
          stack.Elements.Remove( ( UIElement )visualRemoved );
      }

      base.OnVisualChildrenChanged( visualAdded, visualRemoved );
    }

    #endregion

    #region Private Methods




    internal void AddLogicalChildInternal( object child )
    {
      this.AddLogicalChild( child );
    }

    /// <summary>
    /// Returns a stack's arranged length as the gap between its recorded start and the next stack's
    /// start, or the final offset for the last stack. For example, with starts 0, 100 and 180 and a
    /// final offset of 300, stack 2 gives 120. It returns 0 while the stacks are dirty.
    /// </summary>
    internal double GetFinalStackDefinitionLength( int stackIndex )
    {
      double finalStackDefinitionLength = 0;

      if( !AreStacksDirty )
      {
        var stacks = Stacks;

        // Because this branch requires stackIndex to be below the last index, the modulo never
        // wraps.
        if( stackIndex < stacks.Length - 1 )
          finalStackDefinitionLength = stacks[ ( stackIndex + 1 ) % stacks.Length ].Offset;
        else
          finalStackDefinitionLength = _layoutData.FinalOffset;

        // Stack 0 always starts at offset 0, so there is nothing to subtract.
        if( stackIndex != 0 )
          finalStackDefinitionLength -= stacks[ stackIndex ].Offset;
      }

      return finalStackDefinitionLength;
    }

    internal void RemoveLogicalChildInternal( object child )
    {
      this.RemoveLogicalChild( child );
    }


    /// <summary>
    /// Returns the negative summed size of the elements before childIndex along the stack, or 0
    /// when the index is past the end. For example, heights 20, 30 and 40 with index 2 give -50.
    /// </summary>
    double GetElementOffset( int childIndex, StackData stack, bool isHorizontal )
    {
      if( childIndex > stack.Elements.Count - 1 )
        return 0;

      double n = 0;
      for( int i = 0; i < childIndex; ++i )
      {
        if( i >= stack.Elements.Count )
          break;

        n -= ( isHorizontal ) ? stack.Elements[ i ].DesiredSize.Height : stack.Elements[ i ].DesiredSize.Width;
      }

      return n;
    }

    /// <summary>
    /// Sums the DesiredLength of the stacks before childIndex on the stacking axis and copies the
    /// current pixel offset onto the other axis; an index past the last stack gives a zero vector.
    /// </summary>
    Vector GetStackOffset( int childIndex, StackedLayoutData layoutData, bool isHorizontal )
    {
      if( childIndex > layoutData.StackDictionary.Count - 1 )
        return new Vector();

      Vector v = new Vector();
      for( int i = 0; i < childIndex; ++i )
      {
        if( i >= layoutData.StackDictionary.Count )
          break;

        if( isHorizontal )
          v.X += layoutData.StackDictionary[ i ].DesiredLength;
        else
          v.Y += layoutData.StackDictionary[ i ].DesiredLength;
      }

      // Across the stacks the scroll is in pixels, so the raw offset is used unchanged.
      if( isHorizontal )
      {
        v.Y = _offset.Y;
      }
      else
      {
        v.X = _offset.X;
      }

      return v;
    }

    /// <summary>
    /// Converts a scroll offset to an item index: negative infinity maps to 0, positive infinity to
    /// the last index, and finite values are truncated toward zero and clamped. For example, with
    /// five items 2.9 gives 2, 7 gives 4 and -3 gives 0.
    /// </summary>
    static int CoerceOffsetToInteger( double offset, int numberOfItems )
    {
      int val;
      if( double.IsNegativeInfinity( offset ) )
        val = 0;
      else
      {
        if( double.IsPositiveInfinity( offset ) )
          val = numberOfItems - 1;
        else
        {
          val = ( int )offset;
          // With zero items the lower bound wins, so finite offsets give 0.
          val = Math.Max( Math.Min( numberOfItems - 1, val ), 0 );
        }
      }
      return val;
    }

    //Returns true if parameters match the StackDefinition object's, false otherwise
    bool VerifyScrollData( double viewport, double extent, double scrollOffset, StackDefinition sd )
    {
      // Compares with tolerance, so tiny floating-point differences do not raise needless scroll
      // notifications.
      bool result = true;

      return ( ( ( ( result && DoubleHelper.AreVirtuallyEqual( viewport, sd._viewport ) ) && DoubleHelper.AreVirtuallyEqual( extent, sd._extent ) ) && DoubleHelper.AreVirtuallyEqual( scrollOffset, sd.ScrollOffset ) ) );
    }

    /// <summary>
    /// Resolves each definition's auto flag and its MeasureLength from its own Length, the panel's
    /// DefaultStackLength, MinLength and MaxLength.
    /// </summary>
    void ValidateDefinitionsLayout()
    {
      StackDefinition[] stacks = this.Stacks;
      var stackDefaultStackLength = this.DefaultStackLength;

      for( int i = 0; i < stacks.Length; ++i )
      {
        stacks[ i ].OnBeforeLayout();
        double minLength = stacks[ i ].MinLength;
        double maxLength = stacks[ i ].MaxLength;
        double stackLength = 0;
        // A Default length takes the panel's DefaultStackLength, which validation guarantees is
        // Auto or explicit.
        if( stacks[ i ].Length.IsAuto
             || ( stacks[ i ].Length.IsDefault && stackDefaultStackLength.IsAuto ) )
        {
          stacks[ i ].IsAutoSizedStack = true;
        }
        else
        {
          stacks[ i ].IsAutoSizedStack = false;
          // For example, with a Length of 300, a MinLength of 80 and a MaxLength of 200,
          // stackLength is 300 and the next line raises the minimum to 200.
          stackLength = ( stacks[ i ].Length.IsDefault ) ? this.DefaultStackLength.Value : stacks[ i ].Length.Value;
          // Raises the minimum to the length clamped by the maximum; with a Length of 50 and
          // limits 80 to 200 the minimum stays 80.
          minLength = Math.Max( minLength, Math.Min( stackLength, maxLength ) );
        }

        stacks[ i ].UpdateMinLength( minLength );

        // Auto stacks have a stackLength of 0 here, so their MeasureLength is the minimum, and
        // DesiredLength grows from it during measure.
        stacks[ i ].MeasureLength = Math.Max( minLength, Math.Min( stackLength, maxLength ) );
      }
    }

    /// <summary>
    /// Keeps the definitions collection in step with the children: it adds definitions created with
    /// false until the highest Stack index exists, and removes trailing ones above that index until
    /// it meets one whose IsUserDefinedStack is true.
    /// </summary>
    void ValidateStackDefinitionsStructure()
    {
      if( AreStacksDirty )
      {
        var layoutData = LayoutData;
        layoutData.MaxStackIndex = 0;

        // Scans every child's Stack value for the highest index in use.
        foreach( var i in this.InternalChildren )
        {
          var stackDefinition = GetStack( ( UIElement )i );
          if( stackDefinition > layoutData.MaxStackIndex )
            layoutData.MaxStackIndex = stackDefinition;
        }

        if( ( layoutData.StackDefinitions == null ) )
        {
          if( layoutData.Stacks == null )
          {
            layoutData.Stacks = new StackDefinition[] { new StackDefinition() };
          }
        }
        else
        {
          // For example, with two definitions and a child on stack 4, definitions 2, 3 and 4 are
          // added.
          for( int i = layoutData.StackDefinitions.InternalCount; i <= layoutData.MaxStackIndex; ++i )
          {
            layoutData.StackDefinitions.AddInternal( new StackDefinition( false ) );
          }

          // Removal runs from the end and stops at the first definition whose IsUserDefinedStack
          // is true, so such definitions and everything below them are kept.
          if( layoutData.MaxStackIndex < ( layoutData.StackDefinitions.InternalCount - 1 ) )
          {
            for( int i = layoutData.StackDefinitions.InternalCount - 1; i > layoutData.MaxStackIndex; --i )
            {
              if( layoutData.StackDefinitions[ i ].IsUserDefinedStack )
              {
                break;
              }

              layoutData.StackDefinitions.RemoveAtInternal( i );
            }
          }

          // The array used for layout is taken from InternalItems after trimming, so it holds no
          // spare slots.
          layoutData.StackDefinitions.InternalTrimToSize();

          // An empty collection still yields one default definition, so layout always has at least
          // stack 0.
          if( layoutData.StackDefinitions.InternalCount == 0 )
          {
            layoutData.Stacks = new StackDefinition[] { new StackDefinition() };
          }
          else
          {
            layoutData.Stacks = layoutData.StackDefinitions.InternalItems;
          }
        }

        AreStacksDirty = false;
      }
    }

    /// <summary>
    /// Rebuilds the stack buckets from the current definitions and children when IsDirty; it relies
    /// on ValidateStackDefinitionsStructure having run first.
    /// </summary>
    void ValidateStacks()
    {
      if( IsDirty )
      {
        var children = this.InternalChildren;
        var layoutData = this.LayoutData;
        bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

        // A new dictionary creates new StackData, which discards any DesiredLength grown by
        // earlier measures.
        Dictionary<int, StackData> stackDictionary = new Dictionary<int, StackData>();

        foreach( var stack in layoutData.Stacks )
        {
          // Keys by each definition's Index, so ArrangeChildrenOverride and
          // MeasureChildrenOverride can look stacks up by array position.
          stackDictionary[ stack.Index ] = new StackData( stack );
          stack.IsParentHorizontal = isHorizontal;
        }

        // Set from the definitions count, which can be higher than the largest Stack index
        // actually used by a child.
        layoutData.MaxStackIndex = layoutData.Stacks.Length - 1;

        foreach( UIElement element in children )
        {
          if( element != null )
          {
            int stackIndex = GetStack( element );
            // Throws KeyNotFoundException if a child's Stack index has no definition, so the
            // structure pass must run first.
            stackDictionary[ stackIndex ].Elements.Add( element );
          }
        }

        layoutData.StackDictionary = stackDictionary;

        this.IsDirty = false;
      }
    }

    #region IScrollInfo Implementation

    #region Private
    /// <summary>
    /// Called when the scroll owner changes, so the new owner starts from a zero offset and empty
    /// sizes.
    /// </summary>
    void ResetScrollInfo()
    {
      _offset = new Vector();
      _physicalViewport = _viewport = _extent = new Size( 0, 0 );
    }

    /// <summary>
    /// Always stores the offset, but notifies the owner only when the viewport, extent or offset
    /// differs from what was last reported.
    /// </summary>
    void SetScrollingData( Size viewport, Size extent, Vector offset )
    {
      _offset = offset;

      // _computedOffset keeps the last reported offset, because _offset may have been changed by
      // the Set offset methods since then.
      if( !DoubleHelper.AreVirtuallyEqual( viewport, _viewport )
              || !DoubleHelper.AreVirtuallyEqual( extent, _extent )
              || !DoubleHelper.AreVirtuallyEqual( offset, _computedOffset ) )
      {
        _viewport = viewport;
        _extent = extent;
        _computedOffset = offset;

        OnScrollChange();
      }
    }

    /// <summary>
    /// Rejects NaN and clamps negative values to 0; upper bounds are applied by the next measure.
    /// </summary>
    double ValidateInputOffset( double offset, string parameterName )
    {
      if( Double.IsNaN( offset ) )
        throw new ArgumentOutOfRangeException( parameterName );

      // For example, -5 becomes 0 and 12.5 stays 12.5.
      return ( Math.Max( 0.0, offset ) );
    }

    void OnScrollChange()
    {
      if( this.ScrollOwner != null )
        this.ScrollOwner.InvalidateScrollInfo();
    }

    /// <summary>
    /// Shared change callback for DefaultStackLength and Orientation: both change the bucket data,
    /// so the buckets are rebuilt and measure is invalidated.
    /// </summary>
    static void OnInvalidateMeasure( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as StackedStackPanel ).IsDirty = true;
      ( d as StackedStackPanel ).InvalidateMeasure();
    } 
    #endregion Private

    #region Public
    /// <summary>
    /// Only stored here; layout computes offsets without reading either flag.
    /// </summary>
    public bool CanHorizontallyScroll
    {
      get
      {
        return _allowHorizontal;
      }
      set
      {
        _allowHorizontal = value;
      }
    }

    public bool CanVerticallyScroll
    {
      get
      {
        return _allowVertical;
      }
      set
      {
        _allowVertical = value;
      }
    }

    public double ExtentHeight
    {
      get
      {
        return _extent.Height;
      }
    }
    public double ExtentWidth
    {
      get
      {
        return _extent.Width;
      }
    }
    public double HorizontalOffset
    {
      get
      {
        return _offset.X;
      }
    }
    /// <summary>
    /// On the stacking axis a line is one stack; across it, a line is 16 pixels.
    /// </summary>
    public void LineDown()
    {
      SetVerticalOffset( this.VerticalOffset + ( Orientation == Orientation.Vertical ? 1 : 16 ) );
    }

    public void LineLeft()
    {
      SetHorizontalOffset( this.HorizontalOffset - ( ( Orientation == Orientation.Horizontal ) ? 1.0 : 16.0 ) );
    }
    public void LineRight()
    {
      SetHorizontalOffset( this.HorizontalOffset + ( ( Orientation == Orientation.Horizontal ) ? 1.0 : 16.0 ) );
    }
    public void LineUp()
    {
      SetVerticalOffset( this.VerticalOffset - ( Orientation == Orientation.Vertical ? 1 : 16 ) );
    }
    /// <summary>
    /// Scrolls the least amount that brings the rectangle into the physical viewport, then converts
    /// the stacking-axis pixel offset back into a stack index. The returned rectangle is in
    /// ChildrensParent coordinates before the scroll.
    /// </summary>
    public Rect MakeVisible( Visual visual, Rect rectangle )
    {
      if( rectangle.IsEmpty || visual == null || visual == this || !ChildrensParent.IsAncestorOf( visual ) )
      {
        return Rect.Empty;
      }

      // Expresses the rectangle in the coordinate space where children are arranged, which is
      // already shifted by the current scroll.
      rectangle = visual.TransformToAncestor( ChildrensParent ).TransformBounds( rectangle );

      // Without a scroll owner there is nothing to scroll, so the transformed rectangle is
      // returned.
      if( IsScrolling == false )
      {
        return rectangle;
      }

      // The visual must belong to one of the panel's direct children; otherwise the call throws.
      int childIndex = FindChildFromVisual( visual );
      if( childIndex == -1 )
      {
        throw new ArgumentException( "visual" );
      }

      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      var stackCount = _layoutData.StackDictionary.Count;

      int stackForElement = GetStack( InternalChildren[ childIndex ] );

      if( stackForElement < 0 )
        throw new InvalidOperationException();

      // Pixel length of the stacks scrolled past, which is the physical start of the viewport on
      // the stacking axis.
      double totalExtent = GetStackExtent( isHorizontal, stackCount );

      Vector offset = new Vector();
      if( isHorizontal )
      {
        offset.X = totalExtent;
        offset.Y = _offset.Y;
      }
      else
      {
        offset.Y = totalExtent;
        offset.X = _offset.X;
      }

      Rect rRectangle = rectangle;
      // Shifting by the physical scroll position turns the arranged position into an unscrolled
      // position, the space where ScrollLeastAmount compares it against the viewport.
      rRectangle.Offset( offset );

      Vector newPhysOffset;
      // Skipped until a measure has stored a non-empty physical viewport.
      if( ( _physicalViewport.Width > 0 )
              && ( _physicalViewport.Height > 0 )
              && ( ScrollHelper.ScrollLeastAmount( new Rect( new Point( offset.X, offset.Y ), _physicalViewport ), rRectangle, out newPhysOffset ) ) )
      {
        ScrollToNewPhysicalOffset( newPhysOffset, isHorizontal );
      }

      return rectangle;
    }

    /// <summary>
    /// Sums the DesiredLength of the stacks before the current stack index. For example, lengths
    /// 100 and 80 with offset 2 give 180.
    /// </summary>
    double GetStackExtent( bool isHorizontal, int stackCount )
    {
      double totalExtent = 0;
      int numStacksBeforeElement = CoerceOffsetToInteger( ( isHorizontal ) ? _offset.X : _offset.Y, stackCount );
      for( int i = 0; i < numStacksBeforeElement; i++ )
      {
        totalExtent += _layoutData.StackDictionary[ i ].DesiredLength;
      }

      return totalExtent;
    }

    /// <summary>
    /// On the stacking axis the physical offset must become a stack index; the other axis takes the
    /// pixel offset directly.
    /// </summary>
    void ScrollToNewPhysicalOffset( Vector newPhysOffset, bool isHorizontal )
    {
      if( isHorizontal )
      {
        SetHorizontalOffset( GetLogicalOffsetFromPhysical( newPhysOffset.X, isHorizontal ) );
        SetVerticalOffset( newPhysOffset.Y );
      }
      else
      {
        SetHorizontalOffset( newPhysOffset.X );
        SetVerticalOffset( GetLogicalOffsetFromPhysical( newPhysOffset.Y, isHorizontal ) );
      }
    }

    /// <summary>
    /// Counts stacks whose start lies before the physical offset. With lengths 100, 80 and 120, 150
    /// gives 2 and exactly 100 gives 1.
    /// </summary>
    double GetLogicalOffsetFromPhysical( double newPhysOffset, bool isHorizontal )
    {
      var stackCount = _layoutData.StackDictionary.Count;
      var logicalOffset = 0;
      var physicalOffset = 0.0;
      for( var i = 0; i < stackCount; i++ )
      {
        if( !( physicalOffset < newPhysOffset ) || DoubleHelper.AreVirtuallyEqual( physicalOffset, newPhysOffset ) )
        {
          break;
        }
        physicalOffset += _layoutData.StackDictionary[ i ].DesiredLength;
        logicalOffset++;
      }
      return logicalOffset;
    }

    /// <summary>
    /// Scrolls by WheelScrollLines lines, using the same line sizes as LineDown and LineUp.
    /// </summary>
    public void MouseWheelDown()
    {
      SetVerticalOffset( this.VerticalOffset - ( -1 * SystemParameters.WheelScrollLines * ( Orientation == Orientation.Vertical ? 1 : 16 ) ) );
    }
    public void MouseWheelLeft()
    {
      // Horizontal wheel steps use a fixed three lines instead of WheelScrollLines.
      SetHorizontalOffset( this.HorizontalOffset - ( 3 * ( ( Orientation == Orientation.Horizontal ) ? 1.0 : 16.0 ) ) );
    }
    public void MouseWheelRight()
    {
      SetHorizontalOffset( this.HorizontalOffset + ( 3 * ( ( Orientation == Orientation.Horizontal ) ? 1.0 : 16.0 ) ) );
    }
    public void MouseWheelUp()
    {
      SetVerticalOffset( this.VerticalOffset - ( SystemParameters.WheelScrollLines * ( Orientation == Orientation.Vertical ? 1 : 16 ) ) );
    }
    /// <summary>
    /// On the stacking axis the viewport counts stacks, so a page moves by that many stacks; across
    /// it, a page moves by the viewport's pixel size.
    /// </summary>
    public void PageDown()
    {
      SetVerticalOffset( this.VerticalOffset + this.ViewportHeight );
    }
    public void PageLeft()
    {
      SetHorizontalOffset( this.HorizontalOffset - this.ViewportWidth );
    }
    public void PageRight()
    {
      SetHorizontalOffset( this.HorizontalOffset + this.ViewportWidth );
    }
    public void PageUp()
    {
      SetVerticalOffset( this.VerticalOffset - this.ViewportHeight );
    }

    /// <summary>
    /// Assigning a different owner resets all scroll state, and IsScrolling follows whether an
    /// owner is set.
    /// </summary>
    public ScrollViewer ScrollOwner
    {
      get
      {
        return _scrollOwner;
      }
      set
      {
        if( _scrollOwner != value )
        {
          _scrollOwner = value;
          ResetScrollInfo();
        }
      }
    }

    /// <summary>
    /// Stores the new offset and invalidates measure only on a real change; measure then clamps it
    /// and reports it back through SetScrollingData.
    /// </summary>
    public void SetHorizontalOffset( double offset )
    {
      offset = ValidateInputOffset( offset, "HorizontalOffset" );
      if( !DoubleHelper.AreVirtuallyEqual( offset, _offset.X ) )
      {
        _offset.X = offset;
        this.InvalidateMeasure();
      }
    }
    public void SetVerticalOffset( double offset )
    {
      offset = ValidateInputOffset( offset, "VerticalOffset" );
      if( !DoubleHelper.AreVirtuallyEqual( offset, _offset.Y ) )
      {
        _offset.Y = offset;
        this.InvalidateMeasure();
      }
    }
    public double VerticalOffset
    {
      get
      {
        return _offset.Y;
      }
    }
    public double ViewportHeight
    {
      get
      {
        return _viewport.Height;
      }
    }
    public double ViewportWidth
    {
      get
      {
        return _viewport.Width;
      }
    }
    #endregion Public
    #endregion IScrollInfo Implementation

    #endregion Private Methods

    /// <summary>
    /// Extent and viewport count stacks on the stacking axis and pixels on the other axis, as set
    /// by the last measure.
    /// </summary>
    Size _extent = new Size( 0, 0 );
    Size _viewport = new Size( 0, 0 );
    /// <summary>
    /// Last measure constraint in pixels on both axes, used only by MakeVisible.
    /// </summary>
    Size _physicalViewport = new Size( 0, 0 );

    Vector _offset = new Vector( 0, 0 );
    /// <summary>
    /// Offset last reported to the scroll owner, kept apart from _offset so changes can be
    /// detected.
    /// </summary>
    Vector _computedOffset = new Vector( 0, 0 );

    bool _allowHorizontal;
    bool _allowVertical;

    ScrollViewer _scrollOwner;

    StackedLayoutData _layoutData;
    /// <summary>
    /// Holds the CacheBits flags read and written by the internal and private flag properties.
    /// </summary>
    BitVector32 _cacheBits;
  }
}

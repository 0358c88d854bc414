/*
 * Records the outcome of laying out a group's children and broadcasts it.
 * PostChildrenMinMaxResults stores the size-limit results and notifies either partial or full
 * listeners, depending on whether anything was cut off or more space is needed. It then notifies
 * the general listeners and passes the cutoff and needed space, possibly changed by handlers, into
 * PostKeepTogetherResults. Each notification goes first to the layoutable itself when it
 * implements the matching nested interface, then to subscribers of the matching event. The boolean
 * state lives in bits of the inherited Flags, and the keep-together failure count carries over
 * between calls until a success or an explicit reset.
 */
namespace Xceed.Reporting.Paper
{
  using System;
  using System.Drawing;

  using Xceed.Utils;

  internal class GroupAreaResults : AreaResults
  {
    /// <summary>
    /// These three positions are only stored and returned through SpacingPosition,
    /// HeaderSpacingPosition and FooterSpacingPosition; this class never reads them itself.
    /// </summary>
    protected IListPosition		m_spacingPosition					= null;
    protected IListPosition		m_headerSpacingPosition		= null;
    protected IListPosition		m_footerSpacingPosition		= null;

    /// <summary>
    /// Overwritten from maxItemsListPosition on every PostChildrenMinMaxResults call.
    /// </summary>
    public IListPosition			MaxPrimaryAxisItemsPosition				= null;

    /// <summary>
    /// Holds either the list given to the constructor, kept by reference, or one built by the
    /// Layoutables setter; it is null after ResetGroupAreaResults.
    /// </summary>
    protected System.Collections.IList	m_layoutables					= null;

    /// <summary>
    /// Counts consecutive keep-together failures: PostKeepTogetherResults adds one on each failure
    /// and zeroes it on success, while calls with keepTogether false leave it untouched.
    /// </summary>
    protected int							KeepTogetherFailureCountInternal		= 0;

    /// <summary>
    /// PostChildrenMinMaxResults sets this from its argument and then replaces it with whatever the
    /// handlers left in the event args' CutOffPoint.
    /// </summary>
    public ILayoutable		CutoffLayoutable				= null;
    /// <summary>
    /// Initialize always creates this, and PostChildrenMinMaxResults copies into it instead of
    /// replacing it, so references held elsewhere keep seeing the current values.
    /// </summary>
    public MinMax					CumulativeMinMax				= null;

    /// <summary>
    /// Created empty in Initialize and exposed read-only through CutOffLayoutables; this class
    /// never replaces the reference.
    /// </summary>
    protected System.Collections.IList	m_cutoffLayoutables				= null;


    /// <summary>
    /// The four flags below occupy bits 4 through 7, so bit 8 is the lowest free for derived
    /// classes; adding a flag here means raising this value.
    /// </summary>
    protected const int						FirstUnusedFlagBit				= 8;

    [Flags]
      private enum FlagMasks
    {
      /// <summary>
      /// With Childless at bit 4 the masks come out as 16, 32, 64 and 128, one bit each, so they
      /// can be set and tested independently in Flags.
      /// </summary>
      Childless													= 1 << (int) FlagBits.Childless,
      AreaUsedAsConstraints							= 1 << (int) FlagBits.AreaUsedAsConstraints,
      KeepTogether											= 1 << (int) FlagBits.KeepTogether,
      RemovedChildrenSizeLimitsUsed			= 1 << (int) FlagBits.RemovedChildrenSizeLimitsUsed,
    }

    private enum FlagBits
    {
      /// <summary>
      /// Starts at 4, leaving bits 0 to 3 clear of these flags; the following members take 5, 6 and
      /// 7.
      /// </summary>
      Childless = 4,
      AreaUsedAsConstraints,
      KeepTogether,
      RemovedChildrenSizeLimitsUsed,
    }


    /// <summary>
    /// Starts with an empty ArrayList of its own, so later Layoutables assignments copy into it.
    /// </summary>
    public GroupAreaResults()
    {
      this.Initialize(new System.Collections.ArrayList());
    }

    /// <summary>
    /// Keeps the given list by reference: a later Layoutables assignment of a different list clears
    /// this same list and refills it, so the caller's list changes too. With null, the setter
    /// allocates a fresh list on its next non-null assignment.
    /// </summary>
    public GroupAreaResults(System.Collections.IList layoutables)
    {
      this.Initialize(layoutables);
    }
    
    /// <summary>
    /// Both constructors run this, so CumulativeMinMax exists before PostChildrenMinMaxResults
    /// calls CopyFrom on it.
    /// </summary>
    private void Initialize(System.Collections.IList layoutables)
    {
      this.CumulativeMinMax = new SizeLimits();

      m_layoutables = layoutables;

      m_cutoffLayoutables = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Goes through the virtual setter, which here drops the list reference instead of clearing the
    /// list's contents.
    /// </summary>
    public void ResetGroupAreaResults()
    {
      Layoutables = null;
    }


    public IListPosition		SpacingPosition
    {
      get
      {
        return m_spacingPosition;
      }
      set
      {
        m_spacingPosition = value;
      }
    }

    public IListPosition	HeaderSpacingPosition
    {
      get
      {
        return m_headerSpacingPosition;
      }
      set
      {
        m_headerSpacingPosition = value;
      }
    }

    public IListPosition	FooterSpacingPosition
    {
      get
      {
        return m_footerSpacingPosition;
      }
      set
      {
        m_footerSpacingPosition = value;
      }
    }

    public virtual System.Collections.IList		Layoutables
    {
      get
      {
        return m_layoutables;
      }
      set
      {
        // Assigning the list already held does nothing; without this check the Clear below would
        // empty the very list being copied from.
        if (ReferenceEquals(value, m_layoutables))
          return;

        // Null detaches the list rather than clearing it.
        if (value == null)
        {
          m_layoutables = null;
          return;
        }

        // Copy into existing or new list.
        if (m_layoutables != null)
          m_layoutables.Clear();
        else
          m_layoutables = new System.Collections.ArrayList();

        // The elements are copied one by one, so later changes to value do not show up here. For
        // example, assigning a three-item list to a holder of five items leaves exactly those
        // three.
        foreach (object element in value)
          m_layoutables.Add(element);
      }
    }

    public int KeepTogetherFailureCount
    {
      get
      {
        return KeepTogetherFailureCountInternal;
      }
    }

    /// <summary>
    /// Lets a caller restart the count without a successful keep-together pass.
    /// </summary>
    public void ResetKeepTogetherFailureCount()
    {
      KeepTogetherFailureCountInternal = 0;
    }

    /// <summary>
    /// Each of the four boolean properties sets or clears a single bit of the inherited Flags,
    /// leaving every other bit as it was.
    /// </summary>
    public bool		Childless
    {
      get
      {
        return ((Flags & (int) FlagMasks.Childless) != 0);
      }
      set
      {
        if (value == true)
          Flags |= (int) FlagMasks.Childless;
        else
          Flags &= ~(int) FlagMasks.Childless;
      }
    }

    public bool		AreaUsedAsConstraints
    {
      get
      {
        return ((Flags & (int) FlagMasks.AreaUsedAsConstraints) != 0);
      }
      set
      {
        if (value == true)
          Flags |= (int) FlagMasks.AreaUsedAsConstraints;
        else
          Flags &= ~(int) FlagMasks.AreaUsedAsConstraints;
      }
    }

    public bool		KeepTogether
    {
      get
      {
        return ((Flags & (int) FlagMasks.KeepTogether) != 0);
      }
      set
      {
        if (value == true)
          Flags |= (int) FlagMasks.KeepTogether;
        else
          Flags &= ~(int) FlagMasks.KeepTogether;
      }
    }

    public bool		RemovedChildrenSizeLimitsUsed
    {
      get
      {
        return ((this.Flags & (int) FlagMasks.RemovedChildrenSizeLimitsUsed) != 0);
      }
      set
      {
        if (value == true)
          this.Flags |= (int) FlagMasks.RemovedChildrenSizeLimitsUsed;
        else
          this.Flags &= ~(int) FlagMasks.RemovedChildrenSizeLimitsUsed;
      }
    }


    public System.Collections.IList			CutOffLayoutables
    {
      get
      {
        return m_cutoffLayoutables;
      }
    }


    /// <summary>
    /// The order of steps matters. State is stored first, so handlers see the new values. The
    /// partial or full notification comes before the general one. Keep-together is checked only
    /// after handlers have had the chance to change the cutoff and the needed space. Returns the
    /// Restart value that handlers left in the event args.
    /// </summary>
    public virtual bool	PostChildrenMinMaxResults
    (
      ILayoutable				layoutable,
      bool							areaUsedAsConstraints,
      bool							isUnderAutoLayoutControl,
      ILayoutable				cutoffLayoutable,
      SizeD							neededSpace,
      bool							keepTogether,
      bool							childless,
      MinMax						cumulativeMinMax,
      MinMax						constraints,
      IListPosition			maxItemsListPosition,
      LayoutableCollection	parentList,
      object						context
    )
    {
      AreaUsedAsConstraints					= areaUsedAsConstraints;
      IsUnderAutoLayoutControl			= isUnderAutoLayoutControl;
      CutoffLayoutable							= cutoffLayoutable;
      NeededSpace										= neededSpace;
      KeepTogether									= keepTogether;
      Childless											= childless;
      CumulativeMinMax.CopyFrom					(cumulativeMinMax);
      Constraints.CopyFrom							(constraints);
      MaxPrimaryAxisItemsPosition				= maxItemsListPosition;

      // Set to true on every call; nothing in this method clears it.
      Fit												= true;

      ChildrenSizeLimitsPostedEventArgs eventArgs = new ChildrenSizeLimitsPostedEventArgs(
        layoutable, cutoffLayoutable, neededSpace, parentList, context);

      // For example, neededSpace (0, 12.5) with no cutoff counts as partial, while (0, 0) or
      // negative sizes with no cutoff count as full.
      if ((cutoffLayoutable != null) || (neededSpace.Width > 0) || (neededSpace.Height > 0))
      {
        // groups can handle partial sizes through this
        OnPartialChildrenSizeLimitsPosted(layoutable, eventArgs);
      }
      else
      {
        OnFullChildrenSizeLimitsPosted(layoutable, eventArgs);
      }

      OnChildrenSizeLimitsPosted(layoutable, eventArgs);

      // Handlers may have moved the cutoff point or changed the needed space, so the stored
      // results take those values rather than the arguments.
      this.CutoffLayoutable	= eventArgs.CutOffPoint;
      this.NeededSpace			= eventArgs.NeededSpace;
    
      // Passes the KeepTogether just stored from the argument; PostKeepTogetherResults may then
      // overwrite KeepTogether with what its handlers decide.
      PostKeepTogetherResults(layoutable, KeepTogether, CutoffLayoutable, (SizeF) NeededSpace, LayoutPhase.AskSizeLimits, parentList, context);

      // In the larger scheme of things, we might be the immediate result area of the KeepTogether layoutable,
      // which wants to know not just if we fit locally, but also keepTogether properly. Posting to OURSELVES with
      // KeepTogetherEventArgs is how this is accomplished. 
      //
      // Note that we pay no attention to return value.

      return eventArgs.Restart;
    }

    /// <summary>
    /// With keepTogether false, no events fire and the failure count stays as it was; the property
    /// is simply cleared and false returned.
    /// </summary>
    public virtual bool	PostKeepTogetherResults
    (
      ILayoutable	layoutable,
      bool				keepTogether,
      ILayoutable	cutoffLayoutable,
      SizeF				neededSpace,
      LayoutPhase layoutPhase,
      LayoutableCollection parentList,
      object context
    )
    {
      // If asked to keepTogether, need to see if results make that possible.
      if (keepTogether)
      {
        // Uses the same test as the partial-versus-full choice: no cutoff and no positive width or
        // height.
        bool success = ((cutoffLayoutable == null) && !(neededSpace.Width > 0) && !(neededSpace.Height > 0));

        // The failure count of 0 given here is replaced just below, before any handler sees it.
        KeepTogetherEventArgs	eventArgs =
          new KeepTogetherEventArgs(
            layoutable,
            success,
            0,
            (SizeD) neededSpace,
            layoutPhase,
            parentList,
            context);

        if (success)
        {
          KeepTogetherFailureCountInternal		= eventArgs.FailureCount = 0;
          OnKeepTogetherSuccessful(layoutable, eventArgs);
        }
        else
        {
          // For example, two failed passes in a row give a count of 2, and the next success drops
          // it back to 0.
          KeepTogetherFailureCountInternal		= eventArgs.FailureCount = KeepTogetherFailureCountInternal + 1;
          OnKeepTogetherFailed(layoutable, eventArgs);
        }   

        // Fires after the success or failure notification, whichever outcome it was.
        OnKeepTogetherResultsPosted(layoutable, eventArgs);

        // Handlers may change keep-together through the event args, and their choice becomes both
        // the stored property and the return value.
        keepTogether	= eventArgs.KeepTogether;
      }
     
      KeepTogether	= keepTogether;	// Returned result is what we go with.

      return keepTogether;
    }
    
    /// <summary>
    /// Lets the layoutable and subscribers replace the proposed intermediate group; the caller gets
    /// back whatever the event args hold after notification.
    /// </summary>
    public ILayoutable	PostNewIntermediateLayoutable
    (
      ILayoutable	layoutable,
      GenericGroupLayoutable	newIntermediateLayoutable,
      System.Collections.IList	containingList,
      LayoutPhase layoutPhase,
      LayoutableCollection parentList,
      object context
    )
    {
      IntermediateLayoutableEventArgs eventArgs = new IntermediateLayoutableEventArgs(
        layoutable, newIntermediateLayoutable, containingList, layoutPhase, parentList, context);

      OnNewIntermediateLayoutablePosted(layoutable, eventArgs);

      return eventArgs.IntermediateLayoutable;
    }


    public event			ChildrenSizeLimitsPostedEventHandler	PartialChildrenSizeLimitsPosted;

    /// <summary>
    /// The layoutable is told first, through its own interface if it implements it, and subscribers
    /// second, so subscribers see any changes it made to the args. The other On methods below
    /// follow the same order.
    /// </summary>
    protected virtual void OnPartialChildrenSizeLimitsPosted(ILayoutable layoutable, ChildrenSizeLimitsPostedEventArgs eventArgs)
    {
      IPartialChildrenSizeLimitsPosted	sender	= layoutable as IPartialChildrenSizeLimitsPosted;
      if (sender != null)			sender.OnPartialChildrenSizeLimitsPosted(this, eventArgs);

      if (PartialChildrenSizeLimitsPosted != null)
      {
        PartialChildrenSizeLimitsPosted(this, eventArgs);
      }
    }


    public event			ChildrenSizeLimitsPostedEventHandler	FullChildrenSizeLimitsPosted;


    protected virtual void OnFullChildrenSizeLimitsPosted(ILayoutable layoutable, ChildrenSizeLimitsPostedEventArgs eventArgs)
    {
      IFullChildrenSizeLimitsPosted	sender	= layoutable as IFullChildrenSizeLimitsPosted;
      if (sender != null)			sender.OnFullChildrenSizeLimitsPosted(this, eventArgs);

      if (FullChildrenSizeLimitsPosted != null)
      {
        FullChildrenSizeLimitsPosted(this, eventArgs);
      }
    }


    public event			ChildrenSizeLimitsPostedEventHandler	ChildrenSizeLimitsPosted;

    protected virtual void OnChildrenSizeLimitsPosted(ILayoutable layoutable, ChildrenSizeLimitsPostedEventArgs eventArgs)
    {
      IChildrenSizeLimitsPosted	sender	= layoutable as IChildrenSizeLimitsPosted;
      if (sender != null)			sender.OnChildrenSizeLimitsPosted(this, eventArgs);

      if (ChildrenSizeLimitsPosted != null)
      {
        ChildrenSizeLimitsPosted(this, eventArgs);
      }
    }


    public event				KeepTogetherEventHandler	KeepTogetherSuccessful;

    protected virtual void OnKeepTogetherSuccessful(ILayoutable layoutable, KeepTogetherEventArgs eventArgs)
    {
      IKeepTogetherSuccessful	sender	= layoutable as IKeepTogetherSuccessful;
      if (sender != null)			sender.OnKeepTogetherSuccessful(this, eventArgs);

      if (KeepTogetherSuccessful != null)
      {
        KeepTogetherSuccessful(this, eventArgs);
      }
    }


    public event				KeepTogetherEventHandler	KeepTogetherFailed;

    protected virtual void OnKeepTogetherFailed(ILayoutable layoutable, KeepTogetherEventArgs eventArgs)
    {
      IKeepTogetherFailed	sender	= layoutable as IKeepTogetherFailed;
      if (sender != null)			sender.OnKeepTogetherFailed(this, eventArgs);

      if (KeepTogetherFailed != null)
      {
        KeepTogetherFailed(this, eventArgs);
      }
    }


    public event				KeepTogetherEventHandler	KeepTogetherResultsPosted;

    protected virtual void OnKeepTogetherResultsPosted(ILayoutable layoutable, KeepTogetherEventArgs eventArgs)
    {
      IKeepTogetherResultsPosted	sender		= layoutable as IKeepTogetherResultsPosted;
      if (sender != null)																sender.OnKeepTogetherResultsPosted(this, eventArgs);

      if (KeepTogetherResultsPosted != null)
      {
        KeepTogetherResultsPosted(this, eventArgs);
      }
    }


    public event				IntermediateLayoutableEventHandler	NewIntermediateLayoutablePosted;

    protected virtual void OnNewIntermediateLayoutablePosted(ILayoutable	layoutable,
      IntermediateLayoutableEventArgs eventArgs)
    {
      INewIntermediateLayoutablePosted sender	= layoutable as INewIntermediateLayoutablePosted;
      if (sender != null)			sender.OnNewIntermediateLayoutablePosted(this, eventArgs);

      if (NewIntermediateLayoutablePosted != null)
      {
        NewIntermediateLayoutablePosted(this, eventArgs);
      }
    }


    /// <summary>
    /// Unlike the other notifications, this one has no public event: only a layoutable implementing
    /// IAllChildrenCutOff receives it.
    /// </summary>
    public void			TriggerAllChildrenCutOff(ILayoutable layoutable,
      LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
    {
      LayoutEventArgs eventArgs = new LayoutEventArgs(layoutable, layoutPhase, parentList, context);

      this.OnAllChildrenCutOff(eventArgs);
    }

    protected virtual void		OnAllChildrenCutOff(LayoutEventArgs eventArgs)
    {
      IAllChildrenCutOff sender = eventArgs.Layoutable as IAllChildrenCutOff;
      if (sender != null)
        sender.OnAllChildrenCutOff(this, eventArgs);
    }


    /// <summary>
    /// Each nested interface lets the layoutable passed into a Post or Trigger call receive the
    /// matching notification directly, without subscribing to the event.
    /// </summary>
    public interface IAllChildrenCutOff
    {
      void OnAllChildrenCutOff(GroupAreaResults sender, LayoutEventArgs eventArgs);
    }

    public interface IPartialChildrenSizeLimitsPosted
    {
      void OnPartialChildrenSizeLimitsPosted(GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs);
    }

    public interface IFullChildrenSizeLimitsPosted
    {
      void OnFullChildrenSizeLimitsPosted(GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs);
    }

    public interface IChildrenSizeLimitsPosted
    {
      void OnChildrenSizeLimitsPosted(GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs);
    }

    public interface IKeepTogetherSuccessful
    {
      void OnKeepTogetherSuccessful(GroupAreaResults sender, KeepTogetherEventArgs	eventArgs);
    }

    public interface IKeepTogetherFailed
    {
      void OnKeepTogetherFailed(GroupAreaResults sender, KeepTogetherEventArgs eventArgs);
    }
    
    public interface IKeepTogetherResultsPosted
    {
      void OnKeepTogetherResultsPosted(GroupAreaResults sender, KeepTogetherEventArgs eventArgs);
    }

    public interface INewIntermediateLayoutablePosted
    {
      void OnNewIntermediateLayoutablePosted(GroupAreaResults sender, IntermediateLayoutableEventArgs	eventArgs);
    }

  } // end class GroupAreaResults

} // end namespace Xceed.Reporting.Paper

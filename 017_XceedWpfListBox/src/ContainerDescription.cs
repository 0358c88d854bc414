/*
 * Holds the computed placement and visual factors of one container, together with the
 * configuration that supplies its size. Descriptions are compared by data path only, so lists of
 * them can be matched by the item they show.
 */
using System;
using System.Windows;
using Xceed.Wpf.Data;
using System.Diagnostics;

namespace Xceed.Wpf.ListBox
{
  [DebuggerDisplay( "DataPath {DataPath}, TargetPosition {TargetPosition}, OpacityFactor {OpacityFactor}, ScalingFactor {ScalingFactor}" )]
  internal class ContainerDescription : IEquatable<ContainerDescription>
  {
    /// <summary>
    /// Starts with no configuration and at the origin; Rect cannot be read until Configuration is
    /// set.
    /// </summary>
    internal ContainerDescription()
    {
      this.Configuration = null;
      m_targetPosition = new Point( 0.0, 0.0 );
    }

    #region Configuration Internal Property

    internal ListBoxContainerConfigurationBase Configuration
    {
      get;
      set;
    }

    #endregion

    #region OpacityFactor Internal Property
    internal double OpacityFactor
    {
      get;
      set;
    }
    #endregion

    #region ScalingFactor Internal Property

    internal double ScalingFactor
    {
      get;
      set;
    }

    #endregion

    #region RotateAngle Internal Property

    internal double RotateAngle
    {
      get;
      set;
    }
    #endregion

    #region TargetPosition Internal Property

    internal Point TargetPosition
    {
      get
      {
        return m_targetPosition;
      }
      set
      {
        m_targetPosition = value;
      }
    }

    #endregion

    #region DataPath Internal Property

    internal DataPath DataPath
    {
      get;
      set;
    }

    #endregion

    #region Rect Internal Property

    /// <summary>
    /// Combines the target position with the configuration's PrepareSize, e.g. position (10,20) and
    /// size 100x50 give a rect from (10,20) to (110,70).
    /// </summary>
    internal Rect Rect
    {
      get
      {
        return new Rect( this.TargetPosition, this.Configuration.PrepareSize );
      }
    }
    #endregion

    #region ProportionInEffectiveViewport Internal Property

    internal double ProportionInEffectiveViewport
    {
      get;
      set;
    }
    #endregion

    #region Proportion Internal Property

    internal double Proportion
    {
      get;
      set;
    }
    #endregion

    #region ZIndex Internal Property

    /// <summary>
    /// The z-index of container is used to manage the correct order when rendering and superposing items.
    /// </summary>
    internal Int32 ZIndex
    {
      get;
      set;
    }
    #endregion

    #region ScrollIndexAsTopItem Internal Property

    internal Double ScrollIndexAsTopItem
    {
      get;
      set;
    }
    #endregion

    #region ScrollIndexAsBottomItem Internal Property

    internal Double ScrollIndexAsBottomItem
    {
      get;
      set;
    }
    #endregion

    /// <summary>
    /// Explicit implementation, so it is reached through IEquatable, e.g. by
    /// EqualityComparer&lt;ContainerDescription&gt;.Default inside List.Contains or IndexOf, and
    /// not by a plain a.Equals(b) call. Two descriptions without a data path are equal; a null path
    /// never equals a set one.
    /// </summary>
    bool IEquatable<ContainerDescription>.Equals( ContainerDescription other )
    {
      if( other == null )
        return false;

      var otherDataPath = other.DataPath;
      var thisDataPath = this.DataPath;

      if( ( thisDataPath == null ) && ( otherDataPath == null ) )
        return true;

      return ( thisDataPath != null ) && thisDataPath.Equals( otherDataPath );
    }

    private Point m_targetPosition;

  }
}

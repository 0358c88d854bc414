/*
 * Supplies a Theme whose control skins are read from one ResourceSet. The constructors take that
 * set from an assembly's embedded .resources streams, from a .resources file, or from a set the
 * caller already loaded. Each Init overload then fills one Theme states object with skin objects
 * built from the set. The set lives in m_resourceManager and is shared by every skin, and each
 * constructor assigns it, so it is in place before any Init call. Where a control has no distinct
 * look for a state, that slot reuses another state's object instead of getting a new one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Xceed.UI.WindowsXP;
using static Xceed.UI.WindowsXP.Tree;
using static Xceed.UI.WindowsXP.Button;
using static Xceed.UI.WindowsXP.RadioButton;
using static Xceed.UI.WindowsXP.RowHeaderSelectionGlyph;
using static Xceed.UI.WindowsXP.ColumnHeaderSortingGlyph;
using static Xceed.UI.WindowsXP.ScrollRightButton;
using static Xceed.UI.WindowsXP.ScrollLeftButton;
using static Xceed.UI.WindowsXP.ScrollThumb;
using static Xceed.UI.WindowsXP.ScrollThumbVertical;
using static Xceed.UI.WindowsXP.ScrollGripper;
using static Xceed.UI.WindowsXP.ScrollGripperVertical;
using static Xceed.UI.WindowsXP.ScrollShaft;
using static Xceed.UI.WindowsXP.ScrollShaftVertical;
using static Xceed.UI.WindowsXP.ScrollUpButton;
using static Xceed.UI.WindowsXP.ScrollDownButton;
using static Xceed.UI.WindowsXP.ComboBoxButton;
using static Xceed.UI.WindowsXP.ComboBoxBorder;
using static Xceed.UI.WindowsXP.ScrollBarSizeBox;
using static Xceed.UI.WindowsXP.ExplorerTaskPaneBackground;
using static Xceed.UI.WindowsXP.NormalGroup;
using static Xceed.UI.WindowsXP.SpecialGroup;
using static Xceed.UI.WindowsXP.RowHeaderBorder;
using static Xceed.UI.WindowsXP.RowHeaderBorderBackground;
using static Xceed.UI.WindowsXP.ColumnHeaderBorder;
using static Xceed.UI.WindowsXP.TextBoxBorder;
using static Xceed.UI.WindowsXP.ColumnHeaderBorderBackground;
using static Xceed.UI.WindowsXP.GroupBox;

namespace Xceed.UI.WindowsXP
{
  public partial class WindowsXPTheme : Theme
  {
    /// <summary>
    /// Searches the assembly that holds this class for the skin resources; throws
    /// InvalidOperationException when none of its .resources streams has them.
    /// </summary>
    public WindowsXPTheme()
    {
      this.LoadRessourcesFromAssembly( Assembly.GetExecutingAssembly() );
    }

    /// <summary>
    /// Lets another assembly carry the skins, with the same search as the parameterless
    /// constructor; the given name replaces the default.
    /// </summary>
    public WindowsXPTheme( string name, Assembly assembly )
    {
      m_name = name;
      this.LoadRessourcesFromAssembly( assembly );
    }

    /// <summary>
    /// Reads the skins from a .resources file; the file is opened here, so a bad path fails at
    /// once.
    /// </summary>
    public WindowsXPTheme( string name, string ressourceFileName )
    {
      m_name = name;

      this.LoadRessourceManagerFromFile( ressourceFileName );
    }

    /// <summary>
    /// Takes a resource set already loaded (the system's visual style saved to resourcesFileName).
    /// </summary>
    public WindowsXPTheme( string name, ResourceSet resourceSet, string resourcesFileName )
    {
      // The check runs before any field is set, so a null set never reaches the Init overloads,
      // which pass m_resourceManager straight to each skin.
      if( resourceSet == null )
        throw new ArgumentNullException( "resourceSet" );

      m_name = name;
      m_resourceManager = resourceSet;
      // Only recorded so that ResourcesFileName can report it; nothing is read from that file
      // here.
      m_resourcesFileName = resourcesFileName;
    }

    public override string Name
    {
      get
      {
        return m_name;
      }
    }

    /// <summary>
    /// The .resources file the skins were read from; empty when they came from an assembly.
    /// </summary>
    public string ResourcesFileName
    {
      get
      {
        return m_resourcesFileName;
      }
    }

    /// <summary>
    /// Reads the resource set that holds the system's current visual style, saved under the name
    /// SystemTheme.GetResourcesFileName() gives. Throws when that file does not exist.
    /// </summary>
    internal static ResourceSet GetResourceSetFromSystem()
    {
      return new ResourceSet( Adaptive.SystemTheme.GetResourcesFileName() );
    }

    /// <summary>
    /// Every call builds fresh skin objects from the shared set and assigns them, so nothing is
    /// cached between calls to this or any other Init overload.
    /// </summary>
    internal override void Init( Theme.ButtonStates states )
    {
      states.Idle = new ButtonIdle( m_resourceManager );
      states.Disabled = new ButtonDisabled( m_resourceManager );
      states.Over = new ButtonOver( m_resourceManager );
      states.Down = new ButtonDown( m_resourceManager );
    }

    internal override void Init( Theme.CheckBoxStates states )
    {
      states.Idle = new CheckBox.CheckBoxIdle( m_resourceManager );
      states.Down = new CheckBox.CheckBoxDown( m_resourceManager );
      // Disabled gets a CheckBoxDown, the same class as Down, while CheckedDisabled and
      // MixedDisabled have their own classes.
      states.Disabled = new CheckBox.CheckBoxDown( m_resourceManager );
      states.Over = new CheckBox.CheckBoxOver( m_resourceManager );
      states.Checked = new CheckBox.CheckBoxChecked( m_resourceManager );
      states.CheckedDown = new CheckBox.CheckBoxCheckedDown( m_resourceManager );
      states.CheckedDisabled = new CheckBox.CheckBoxCheckedDisabled( m_resourceManager );
      states.CheckedOver = new CheckBox.CheckBoxCheckedOver( m_resourceManager );
      states.Mixed = new CheckBox.CheckBoxMixed( m_resourceManager );
      states.MixedDown = new CheckBox.CheckBoxMixedDown( m_resourceManager );
      states.MixedOver = new CheckBox.CheckBoxMixedOver( m_resourceManager );
      states.MixedDisabled = new CheckBox.CheckBoxMixedDisabled( m_resourceManager );
    }

    /// <summary>
    /// Fills the flat style slot for slot like the standard check box above, Disabled included, so
    /// both styles get the same skins.
    /// </summary>
    internal override void Init( Theme.CheckBoxFlatStates states )
    {
      states.Idle = new CheckBox.CheckBoxIdle( m_resourceManager );
      states.Down = new CheckBox.CheckBoxDown( m_resourceManager );
      states.Disabled = new CheckBox.CheckBoxDown( m_resourceManager );
      states.Over = new CheckBox.CheckBoxOver( m_resourceManager );
      states.Checked = new CheckBox.CheckBoxChecked( m_resourceManager );
      states.CheckedDown = new CheckBox.CheckBoxCheckedDown( m_resourceManager );
      states.CheckedDisabled = new CheckBox.CheckBoxCheckedDisabled( m_resourceManager );
      states.CheckedOver = new CheckBox.CheckBoxCheckedOver( m_resourceManager );
      states.Mixed = new CheckBox.CheckBoxMixed( m_resourceManager );
      states.MixedDown = new CheckBox.CheckBoxMixedDown( m_resourceManager );
      states.MixedOver = new CheckBox.CheckBoxMixedOver( m_resourceManager );
      states.MixedDisabled = new CheckBox.CheckBoxMixedDisabled( m_resourceManager );
    }

    /// <summary>
    /// The popup style again gets the same assignments, so all three check box styles share one set
    /// of skin classes.
    /// </summary>
    internal override void Init( Theme.CheckBoxPopupStates states )
    {
      states.Idle = new CheckBox.CheckBoxIdle( m_resourceManager );
      states.Down = new CheckBox.CheckBoxDown( m_resourceManager );
      states.Disabled = new CheckBox.CheckBoxDown( m_resourceManager );
      states.Over = new CheckBox.CheckBoxOver( m_resourceManager );
      states.Checked = new CheckBox.CheckBoxChecked( m_resourceManager );
      states.CheckedDown = new CheckBox.CheckBoxCheckedDown( m_resourceManager );
      states.CheckedDisabled = new CheckBox.CheckBoxCheckedDisabled( m_resourceManager );
      states.CheckedOver = new CheckBox.CheckBoxCheckedOver( m_resourceManager );
      states.Mixed = new CheckBox.CheckBoxMixed( m_resourceManager );
      states.MixedDown = new CheckBox.CheckBoxMixedDown( m_resourceManager );
      states.MixedOver = new CheckBox.CheckBoxMixedOver( m_resourceManager );
      states.MixedDisabled = new CheckBox.CheckBoxMixedDisabled( m_resourceManager );
    }

    /// <summary>
    /// First, Last and Alone point at the Idle object itself, so all four share one instance; only
    /// Down, Over and LastAlone get their own objects.
    /// </summary>
    internal override void Init( Theme.ColumnHeaderBordersStates states )
    {
      states.Idle = new ColumnHeaderBorderIdle( m_resourceManager );
      states.Down = new ColumnHeaderBorderDown( m_resourceManager );
      states.First = states.Idle;
      states.Last = states.Idle;
      states.Alone = states.Idle;
      states.Over = new ColumnHeaderBorderOver( m_resourceManager );
      states.LastAlone = new ColumnHeaderBorder.ColumnHeaderBorderLastAlone( m_resourceManager );
    }

    internal override void Init( Theme.ColumnHeaderBackgroundStates states )
    {
      states.Idle = new ColumnHeaderBorderBackground.ColumnHeaderBorderBackgroundIdle( m_resourceManager );
    }

    /// <summary>
    /// These glyphs are built without the resource set, unlike the other skins here.
    /// </summary>
    internal override void Init( Theme.ColumnHeaderSortingGlyphStates states )
    {
      states.Ascending = new ColumnHeaderSortingGlyphIdleAscending();
      states.Descending = new ColumnHeaderSortingGlyphIdleDescending();
    }

    internal override void Init( Theme.ComboBoxButtonStates states )
    {
      states.Idle = new ComboBoxButtonIdle( m_resourceManager );
      states.Disabled = new ComboBoxButtonDisabled( m_resourceManager );
      states.Down = new ComboBoxButtonDown( m_resourceManager );
      states.Over = new ComboBoxButtonOver( m_resourceManager );
    }

    /// <summary>
    /// Only Idle and Disabled are assigned for the combo box border; no Over or Down skins are set.
    /// </summary>
    internal override void Init( Theme.ComboBoxBordersStates states )
    {
      states.Idle = new ComboBoxBorderIdle( m_resourceManager );
      states.Disabled = new ComboBoxBorderDisabled( m_resourceManager );
    }

    internal override void Init( Theme.ExplorerTaskPaneBackgroundStates states )
    {
      states.Idle = new ExplorerTaskPaneBackgroundIdle( m_resourceManager );
    }

    internal override void Init( Theme.GroupBoxStates states )
    {
      states.Idle = new GroupBoxIdle( m_resourceManager );
    }

    /// <summary>
    /// Reuses the tree's expand and collapse skin classes, the same ones the TreeStates overload
    /// builds.
    /// </summary>
    internal override void Init( Theme.GroupStates states )
    {
      states.ExpandIdle = new TreeExpandIdle( m_resourceManager );
      states.CollapseIdle = new TreeCollapseIdle( m_resourceManager );
    }

    internal override void Init( Theme.NormalGroupStates states )
    {
      states.CollapseIdle = new NormalGroupCollapseIdle( m_resourceManager );
      states.CollapseOver = new NormalGroupCollapseOver( m_resourceManager );
      states.ExpandIdle = new NormalGroupExpandIdle( m_resourceManager );
      states.ExpandOver = new NormalGroupExpandOver( m_resourceManager );
    }

    /// <summary>
    /// Only the eight plain and checked slots are set; no Mixed slots are assigned, unlike in the
    /// check box overloads.
    /// </summary>
    internal override void Init( Theme.RadioButtonStates states )
    {
      states.Idle = new RadioButton.RadioButtonIdle( m_resourceManager );
      states.Down = new RadioButton.RadioButtonDown( m_resourceManager );
      states.Disabled = new RadioButton.RadioButtonDisabled( m_resourceManager );
      states.Over = new RadioButton.RadioButtonOver( m_resourceManager );
      states.Checked = new RadioButton.RadioButtonChecked( m_resourceManager );
      states.CheckedDown = new RadioButton.RadioButtonCheckedDown( m_resourceManager );
      states.CheckedDisabled = new RadioButton.RadioButtonCheckedDisabled( m_resourceManager );
      states.CheckedOver = new RadioButton.RadioButtonCheckedOver( m_resourceManager );
    }

    internal override void Init( Theme.RowHeaderBackgroundStates states )
    {
      states.Idle = new RowHeaderBorderBackground.RowHeaderBorderBackgroundIdle( m_resourceManager );
    }

    /// <summary>
    /// Alone, First, Last and Disabled reuse the Idle object, and LastAloneOver and LastAloneDown
    /// reuse Over and Down, so LastAlone is the only last-row skin built on its own.
    /// </summary>
    internal override void Init( Theme.RowHeaderBordersStates states )
    {
      states.Idle = new RowHeaderBorder.RowHeaderBorderIdle( m_resourceManager );
      states.Over = new RowHeaderBorder.RowHeaderBorderOver( m_resourceManager );
      states.Down = new RowHeaderBorder.RowHeaderBorderDown( m_resourceManager );
      states.Alone = states.Idle;
      states.First = states.Idle;
      states.Last = states.Idle;
      states.Disabled = states.Idle;
      states.LastAlone = new RowHeaderBorder.RowHeaderBorderLastAlone( m_resourceManager );
      states.LastAloneOver = states.Over;
      states.LastAloneDown = states.Down;
    }

    internal override void Init( Theme.RowHeaderSelectionGlyphStates states )
    {
      states.Idle = new RowHeaderSelectionGlyphIdle( m_resourceManager );
      states.Current = new RowHeaderSelectionGlyphCurrent( m_resourceManager );
      states.Edit = new RowHeaderSelectionGlyphEdit( m_resourceManager );
      states.Insert = new RowHeaderSelectionGlyphInsert( m_resourceManager );
    }

    internal override void Init( Theme.ScrollBarSizeBoxStates states )
    {
      states.Idle = new ScrollBarSizeBoxIdle( m_resourceManager );
    }

    internal override void Init( Theme.ScrollDownButtonStates states )
    {
      states.Idle = new ScrollDownButtonIdle( m_resourceManager );
      states.Disabled = new ScrollDownButtonDisabled( m_resourceManager );
      states.Over = new ScrollDownButtonOver( m_resourceManager );
      states.Down = new ScrollDownButtonDown( m_resourceManager );
    }

    internal override void Init( Theme.ScrollGripperStates states )
    {
      states.Idle = new ScrollGripperIdle( m_resourceManager );
      states.Disabled = new ScrollGripperDisabled( m_resourceManager );
      states.Down = new ScrollGripperDown( m_resourceManager );
      states.Over = new ScrollGripperOver( m_resourceManager );
    }

    internal override void Init( Theme.ScrollGripperVerticalStates states )
    {
      states.Idle = new ScrollGripperVerticalIdle( m_resourceManager );
      states.Disabled = new ScrollGripperVerticalDisabled( m_resourceManager );
      states.Down = new ScrollGripperVerticalDown( m_resourceManager );
      states.Over = new ScrollGripperVerticalOver( m_resourceManager );
    }

    /// <summary>
    /// The left and right buttons assign the same four states as up and down, in a different order,
    /// which has no effect because each slot gets a separate new object.
    /// </summary>
    internal override void Init( Theme.ScrollLeftButtonStates states )
    {
      states.Idle = new ScrollLeftButtonIdle( m_resourceManager );
      states.Down = new ScrollLeftButtonDown( m_resourceManager );
      states.Disabled = new ScrollLeftButtonDisabled( m_resourceManager );
      states.Over = new ScrollLeftButtonOver( m_resourceManager );
    }

    internal override void Init( Theme.ScrollRightButtonStates states )
    {
      states.Idle = new ScrollRightButtonIdle( m_resourceManager );
      states.Down = new ScrollRightButtonDown( m_resourceManager );
      states.Over = new ScrollRightButtonOver( m_resourceManager );
      states.Disabled = new ScrollRightButtonDisabled( m_resourceManager );
    }

    /// <summary>
    /// Disabled reuses the Idle object, so a disabled shaft looks idle; the vertical shaft below
    /// follows the same pattern.
    /// </summary>
    internal override void Init( Theme.ScrollShaftStates states )
    {
      states.Idle = new ScrollShaftIdle( m_resourceManager );
      states.Disabled = states.Idle;
      states.Over = new ScrollShaftOver( m_resourceManager );
      states.Down = new ScrollShaftDown( m_resourceManager );
    }

    internal override void Init( Theme.ScrollShaftVerticalStates states )
    {
      states.Idle = new ScrollShaftVerticalIdle( m_resourceManager );
      states.Disabled = states.Idle;
      states.Over = new ScrollShaftVerticalOver( m_resourceManager );
      states.Down = new ScrollShaftVerticalDown( m_resourceManager );
    }

    internal override void Init( Theme.ScrollThumbStates states )
    {
      states.Idle = new ScrollThumbIdle( m_resourceManager );
      states.Disabled = new ScrollThumbDisabled( m_resourceManager );
      states.Over = new ScrollThumbOver( m_resourceManager );
      states.Down = new ScrollThumbDown( m_resourceManager );
    }

    internal override void Init( Theme.ScrollThumbVerticalStates states )
    {
      states.Idle = new ScrollThumbVerticalIdle( m_resourceManager );
      states.Disabled = new ScrollThumbVerticalDisabled( m_resourceManager );
      states.Over = new ScrollThumbVerticalOver( m_resourceManager );
      states.Down = new ScrollThumbVerticalDown( m_resourceManager );
    }

    internal override void Init( Theme.ScrollUpButtonStates states )
    {
      states.Idle = new ScrollUpButtonIdle( m_resourceManager );
      states.Disabled = new ScrollUpButtonDisabled( m_resourceManager );
      states.Over = new ScrollUpButtonOver( m_resourceManager );
      states.Down = new ScrollUpButtonDown( m_resourceManager );
    }

    /// <summary>
    /// Special groups get the same four expand and collapse slots as normal groups, each from its
    /// own class.
    /// </summary>
    internal override void Init( Theme.SpecialGroupStates states )
    {
      states.CollapseIdle = new SpecialGroupCollapseIdle( m_resourceManager );
      states.CollapseOver = new SpecialGroupCollapseOver( m_resourceManager );
      states.ExpandIdle = new SpecialGroupExpandIdle( m_resourceManager );
      states.ExpandOver = new SpecialGroupExpandOver( m_resourceManager );
    }

    internal override void Init( Theme.TextBoxBorderStates states )
    {
      states.Idle = new TextBoxBorderIdle( m_resourceManager );
    }

    /// <summary>
    /// Builds the same two classes as the GroupStates overload, but as separate objects, so the two
    /// states objects share no instances.
    /// </summary>
    internal override void Init( Theme.TreeStates states )
    {
      states.ExpandIdle = new TreeExpandIdle( m_resourceManager );
      states.CollapseIdle = new TreeCollapseIdle( m_resourceManager );
    }

    /// <summary>
    /// The name is stored after the set is built, so when the ResourceSet constructor throws,
    /// ResourcesFileName keeps its empty default.
    /// </summary>
    private void LoadRessourceManagerFromFile( string fileName )
    {
      m_resourceManager = new ResourceSet( fileName );
      m_resourcesFileName = fileName;
    }

    /// <summary>
    /// Scans the manifest resource names in the order GetManifestResourceNames returns them and
    /// keeps the first .resources stream whose set holds a CheckBoxDisabled.Image entry; other
    /// streams are tried and dropped.
    /// </summary>
    private void LoadRessourcesFromAssembly( Assembly assembly )
    {
      string ressourceName = string.Empty;

      string[] ressourceList = assembly.GetManifestResourceNames();

      foreach( string str in ressourceList )
      {
        if( str.EndsWith( ".resources" ) )
        {
          // ResourceManager takes the base name without the suffix, so a stream named
          // A.B.resources is looked up as A.B.
          ressourceName = str.Substring( 0, str.Length - ".resources".Length );

          // Loads the set for the invariant culture, which here means the neutral resources stored
          // in that base stream.
          m_resourceManager = new ResourceManager( ressourceName, assembly ).GetResourceSet( System.Globalization.CultureInfo.InvariantCulture, true, true );

          // The CheckBoxDisabled.Image entry marks a stream as holding the skins; the first match
          // stops the loop, so later streams are never opened.
          if( m_resourceManager.GetObject( "CheckBoxDisabled.Image" ) != null )
            break;

          // Clearing the field keeps a non-matching set from surviving the loop and passing the
          // check below.
          m_resourceManager = null;
        }
      }

      // Reached with a null field when the assembly has no .resources stream or none of them holds
      // the marker entry.
      if( m_resourceManager == null )
        throw new InvalidOperationException( "An attempt to set a ResourceAssembly failed because it is not a UIStyle assembly." );
    }

    /// <summary>
    /// Shared by every skin the Init overloads build; each constructor assigns it.
    /// </summary>
    private ResourceSet m_resourceManager;
    private string m_resourcesFileName = string.Empty;
    /// <summary>
    /// Kept by the parameterless constructor; the others overwrite it with the name they are given.
    /// </summary>
    private string m_name = "WindowsXP";
  }
}

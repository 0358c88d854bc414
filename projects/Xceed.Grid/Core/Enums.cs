using System;

namespace Xceed.Grid
{
  /// <summary>
  /// How a row computes its height from its content.
  /// </summary>
  public enum AutoHeightMode
  {
    None = 0,
    Minimum = 1,
    AllContent = 2,
    Editor = 3,
    EditControl = Editor,
    VisibleAndInvisibleCells = 4,
    GrowOnly = 5,
  }

  /// <summary>
  /// How a column computes its width from its content.
  /// </summary>
  public enum AutoWidthMode
  {
    None = 0,
    Minimum = 1,
    AllContent = 2,
  }

  /// <summary>
  /// Where a cell viewer puts its image (in Xceed.Grid: the viewers and the report read it).
  /// </summary>
  public enum ImageArea
  {
    AllContent = 0,
    None,
    Left,
    Right,
    Overlay,
    // Beside the text, on its left: the image follows the text's alignment.
    BeforeText,
  }

  /// <summary>
  /// The grid's own vertical alignment: Default lets the element decide, Inherit takes the parent's.
  /// </summary>
  public enum VerticalAlignment
  {
    Top = 0,
    Center = 1,
    // The report's name for Center.
    Middle = Center,
    Bottom = 2,
    Default = 3,
    Inherit = 4,
  }

  /// <summary>
  /// The grid's own horizontal alignment: Default lets the element decide (numbers right), Inherit
  /// takes the parent's.
  /// </summary>
  public enum HorizontalAlignment
  {
    Left = 0,
    Center = 1,
    Right = 2,
    Default = 3,
    Inherit = 4,
  }

  /// <summary>
  /// How an image is laid out in its area.
  /// </summary>
  public enum ImageStyle
  {
    Stretch = 0,
    // The report's name for Stretch (zoomed, keeping the aspect ratio when asked).
    ZoomImage = Stretch,
    Tile = 1,
    Align = 2,
    Normal = 3,
    None = 4,
    NotSet = 5,
    Invalid = -1,
  }

  public enum SortDirection
  {
    None = 0,
    Ascending = 1,
    Descending = 2,
  }

  /// <summary>
  /// The statistical function a summary cell or a group computes over its data rows.
  /// </summary>
  public enum StatFunction
  {
    None = 0,
    Sum,
    Count,
    Average,
    Minimum,
    Maximum,
    StandardDeviation,
    StandardDeviationPopulation,
    Variance,
    VariancePopulation,
    GeometricMean,
    HarmonicMean,
    Median,
    Mode,
    RunningSum,
    RunningCount,
  }

  /// <summary>
  /// Where a summary row's title text stands.
  /// </summary>
  public enum TitlePosition
  {
    Auto = 0,
    PreferablyLeft,
    LeftOverflow,
    InlineLeft,
    RightOverflow,
    // The title stands before the cell (in the columns to its left) / is followed by the value in the cell.
    Before = LeftOverflow,
    Followed = InlineLeft,
  }

  public enum GroupByCellLayout
  {
    Default = 0,
    Hierarchical,
    Horizontal,
  }

  public enum UIVirtualizationMode
  {
    None = 0,
    Cells = 1,
    Disabled = 2,
  }

  [Flags]
  public enum VisualGridElementState
  {
    None = 0,
    Selection = 1,
    InactiveSelection = 2,
    Error = 4,
    Hot = 8,
  }

  public enum ScrollDirection
  {
    Undetermined = 0,
    Up,
    Down,
    Left,
    Right,
    Home,
    End,
    LeftmostPage,
    RightmostPage,
    CursorIntoView,
    LineUp = Up,
    LineDown = Down,
  }

  public enum HorizontalDirection
  {
    Left = 0,
    Right,
    Leftmost,
    Rightmost,
    PageLeft,
    PageRight,
    None,
  }

  public enum VerticalDirection
  {
    Up = 0,
    Down,
    Top,
    Bottom,
    PageUp,
    PageDown,
  }

  /// <summary>
  /// The part of the grid a navigation applies to.
  /// </summary>
  public enum GridSection
  {
    Current = 0,
    Data,
    Header,
    Footer,
  }

  [Flags]
  public enum GridScrollBars
  {
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    Both = 3,
    ForcedHorizontal = 4,
    ForcedVertical = 8,
    ForcedBoth = 12,
  }

  /// <summary>
  /// Whether a data row shows the button that expands and collapses its detail grids:
  /// WhenApplicable shows it when the row has detail grids.
  /// </summary>
  public enum ShowPlusMinus
  {
    WhenApplicable = 0,
    True,
    False,
  }

  /// <summary>
  /// When a cell editor is shown without the cell being edited.
  /// </summary>
  [Flags]
  public enum CellEditorDisplayConditions
  {
    None = 0,
    WhenCellIsMouseOver = 1,
    WhenRowIsMouseOver = 2,
    WhenRowIsCurrent = 4,
    WhenCellIsCurrent = 8,
    WhenRowIsBeingEdited = 16,
    Always = 32,
    /// <summary>A click on the cell edits it (as SingleClickEdit does).</summary>
    MouseClick = 64,
  }

  /// <summary>
  /// The kind of list a row belongs to.
  /// </summary>
  public enum StructuredListType
  {
    Body = 0,
    FixedHeader,
    FixedFooter,
    Header,
    Footer,
    Template,
  }

  [Flags]
  internal enum RowState
  {
    None = 0,
    Paintable = 1,
  }

  /// <summary>
  /// The features a licence version enables (Licenser.VerifyLicense).
  /// </summary>
  public enum FeatureID
  {
    GradientMap,
    FixedColumn,
    CellEditorDisplayConditions,
    CellEditorManager,
    CellViewerManager,
    ShowUnlikedColumns,
    MasterDetail,
    ErrorDescription,
    SingleClickEdit,
    Accessibility,
    Reporting,
    ExcelExporter,
    UIStyle,
    CellsVirtualization,
    PrintAndPrintPreviewAPIs,
  }
}

namespace Xceed.Grid.Viewers
{
  public enum ViewerImageAlignment
  {
    CellAmbient = 0,
    // The report's name for CellAmbient: the image follows the cell's alignments.
    FromHorVerAlignment = CellAmbient,
    // The values of ContentAlignment, which the report casts them to.
    TopLeft = 1,
    TopCenter = 2,
    TopRight = 4,
    MiddleLeft = 16,
    MiddleCenter = 32,
    MiddleRight = 64,
    BottomLeft = 256,
    BottomCenter = 512,
    BottomRight = 1024,
  }

}

namespace Xceed.Grid.Editors
{
  public enum DisplayStyle
  {
    Text = 0,
    Image,
    TextAndImage,
  }

  [Flags]
  public enum Signs
  {
    Positive = 1,
    Negative = 2,
    Both = 3,
  }

  public enum CreateControlMode
  {
    SingleInstance = 0,
    ClonedInstance,
  }
}

namespace Xceed.Grid.Controls
{
  public enum ScrollType
  {
    SmallDecrement = 0,
    SmallIncrement,
    LargeDecrement,
    LargeIncrement,
    First,
    Last,
  }
}

namespace Xceed.Grid.Reporting
{
  public enum PageBreak
  {
    None = 0,
    Before,
    After,
    BeforeAndAfter,
    Both = BeforeAndAfter,
  }

  public enum RowHeightExpansion
  {
    None = 0,
    NeverExpand = None,
    Fixed,
    OnLimit,
    LimitedExpansion,
    UpToLimit,
    // The row grows with its content, with no cap / up to RowHeightExpansionLimit.
    GrowWithoutLimit,
    Grow = OnLimit,
  }

  public enum RowLayout
  {
    Default = 0,
    PageSpanning,
  }

  public enum ImageAutoSize
  {
    ImageScreenSize = 0,
    FromPixelSize,
  }

  public enum Unit
  {
    Centimeters = 0,
    Millimeters,
    Inches,
    SixteenthsOfAnInch,
    HundredthsOfAnInch,
    Inch = Inches,
  }
}

namespace Xceed.Utils.Data
{
  internal enum DataChangeType
  {
    Reset = 0,
    Inserted,
    Removed,
    Modified,
    Moved,
    FieldsChanged,
    Commited,
  }
}

namespace Xceed.Workbooks.NET
{
  /// <summary>An interface that only allows to read the value of cell <see cref="Alignment"/> properties. 
  /// </summary>
  /// <seealso cref="Alignment"/>
  public interface IReadonlyAlignment
  {
    /// <summary>Returns the horizontal alignment of the cell.
    /// </summary>
    /// <returns>A <see cref="HorizontalAlignment"/> that represents the horizontal alignment of the cell.</returns>
    HorizontalAlignment Horizontal
    {
      // Only getters are declared, so code holding this interface cannot change the alignment,
      // though the implementing object may still change.
      get;
    }

    /// <summary>
    /// Returns the vertical alignment of the cell.
    /// </summary>
    /// <returns>A <see cref="VerticalAlignment"/> that represents the vertical alignment of the cell.</returns>
    VerticalAlignment Vertical
    {
      get;
    }

    /// <summary>
    /// Returns the text direction of the cell.
    /// </summary>
    /// <returns>A <see cref="TextDirectionAlignment"/> that represents the text direction of the cell.</returns>
    TextDirectionAlignment TextDirection
    {
      get;
    }

    /// <summary>
    /// Returns the rotation angle of the cell.
    /// </summary>
    /// <returns>The rotation angle of the cell.</returns>
    int RotationAngle
    {
      // A plain int; this contract enforces no range, so implementations decide which angles are
      // valid.
      get;
    }

    /// <summary>
    /// Returns the indent level of the cell.
    /// </summary>
    /// <returns>The indent level of the cell.</returns>
    int IndentLevel
    {
      // No range is enforced here either; the implementation determines valid levels.
      get;
    }

    /// <summary>
    /// Returns the text wrapping.
    /// </summary>
    /// <returns><b>true</b> if the text wrapping is activated; otherwise <b>false</b>.</returns>
    bool IsTextWrapped
    {
      // Wrapping and shrink to fit are independent flags in this contract, and nothing here makes
      // them exclusive.
      get;
    }

    /// <summary>
    /// Returns the shrink to fit.
    /// </summary>
    /// <returns><b>true</b> if the shrink to fit is activated; otherwise <b>false</b>.</returns>
    bool IsShrinkToFit
    {
      get;
    }

    /// <summary>
    /// Returns a readonly clone of this alignment.
    /// </summary>
    /// <returns>A new readonly Alignment that is a copy of this instance.</returns>
    Alignment Clone();
  }
}

// ImageExportSettings controls how the report should be exported
// to an image link or image file.

namespace Xceed.Grid.Reporting
{
  public class ImageExportSettings : ExportSettings
  {
    #region Constructors

    public ImageExportSettings() { }

    #endregion

    #region Resolution Property

    /// <summary>
    /// Any assignment, even of Fine, marks the resolution as defined, which lets callers tell an
    /// explicit choice from the default.
    /// </summary>
    public ImageExportResolution Resolution
    {
      get
      {
        return m_resolution;
      }

      set
      {
        m_resolution = value;
        m_isResolutionDefined = true;
      }
    }

    #endregion

    #region IsResolutionDefined Property And ResetResolution Method

    public bool IsResolutionDefined
    {
      get
      {
        return m_isResolutionDefined;
      }
    }

    /// <summary>
    /// Restores the Fine default and the undefined state together.
    /// </summary>
    public void ResetResolution()
    {
      m_resolution = ImageExportResolution.Fine;
      m_isResolutionDefined = false;
    }

    #endregion

    private bool m_isResolutionDefined = false;
    private ImageExportResolution m_resolution = ImageExportResolution.Fine;
  }
}

using System;
using System.IO.Packaging;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Represent an element of any document.
  /// </summary>
  public abstract class DocumentElement
  {
    #region Public Properties

    /// <summary>
    /// Gets or sets the underlying System.Xml.Linq.XElement of this document.
    /// </summary>
    public XElement Xml { get; set; }

    /// <summary>
    /// Gets or sets the underlying System.IO.Packaging.PackagePart of this document.
    /// </summary>
    public PackagePart PackagePart
    {
      get
      {
        return _mainPart;
      }
      set
      {
        _mainPart = value;
      }
    }

    /// <summary>
    /// Gets the Document.
    /// </summary>
    internal Document Document { get; set; }

    #endregion

    #region Private Members

    private PackagePart _mainPart;

    #endregion

    #region Protected Methods

    /// <summary>
    /// Common constructor to Paragraphs, Tables, List...
    /// </summary>
    /// <param name="document"></param>
    /// <param name="xml"></param>
    public DocumentElement(Document document, XElement xml)
    {
      // The licence is checked on every element construction, before any state is set.
      Licenser.VerifyLicense();
      this.Document = document;
      this.Xml = xml;
    }

    #endregion

    #region HeaderAlignment

    internal double GetAvailableWidth()
    {
      // The width is taken from the last section when any sections exist, and falls back to the
      // document-level page settings otherwise.
      Section section = (this.Document.Sections != null && this.Document.Sections.Count > 0)
                        ? this.Document.Sections[this.Document.Sections.Count - 1] : null;
      if ( section != null )
      {
        // Available width is the page width minus the left and right margins.
        return Convert.ToDouble(section.PageWidth - section.MarginLeft - section.MarginRight);
      }
      else
      {
        return Convert.ToDouble(this.Document.PageWidth - this.Document.MarginLeft - this.Document.MarginRight);
      }
    }

    #endregion
  }
}

/*
 ########################################################################################################################################
 ################################################################################ Element ###############################################
*/
using System;

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Base of the markup node types. Each subclass overwrites the protected _type in its
	/// constructor, so Type tells callers which subclass they hold.
	/// </summary>
	internal class Element
  {
    #region Constructors

    internal Element()
    {
      // A plain Element reports ElementType.Default.
      _type = ElementType.Default;
    }

    #endregion

    #region Properties

    internal ElementType Type
    {
      get
      { return _type; }
    }

    #endregion

    #region Protected Fields

    protected ElementType _type;

    #endregion
  }
}

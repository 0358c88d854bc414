using Xceed.Pdf.Utils.Text;

namespace Xceed.Pdf.Utils.RTF.Info
{
  /// <summary>
  /// Contains document properties/formatting information.
  /// </summary>
  internal class Info
  {
    StringBuffer _title;
    StringBuffer _subject;
    StringBuffer _author;
    StringBuffer _manager;
    StringBuffer _company;
    StringBuffer _operator;
    StringBuffer _category;
    StringBuffer _keywords;

    /// <summary>
    /// Initializes member variables.
    /// </summary>
    internal Info()
    {
      // Each buffer starts with room for 50 characters; text arrives one character at a time
      // through the Process methods.
      _title = new StringBuffer( 50 );
      _subject = new StringBuffer( 50 );
      _author = new StringBuffer( 50 );
      _manager = new StringBuffer( 50 );
      _company = new StringBuffer( 50 );
      _operator = new StringBuffer( 50 );
      _category = new StringBuffer( 50 );
      _keywords = new StringBuffer( 50 );
    }

    /// <summary>
    /// Title document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Title
    {
      get
      {
        return _title.ToString();
      }
      set
      {
        // Setting a property replaces the whole text, while the Process methods below append to
        // whatever is already there.
        _title.Clear();
        _title.Add(value);
      }
    }

    /// <summary>
    /// Subject document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Subject
    {
      get
      {
        return _subject.ToString();
      }
      set
      {
        _subject.Clear();
        _subject.Add(value);
      }
    }


    /// <summary>
    /// Author document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Author
    {
      get
      {
        return _author.ToString();
      }
      set
      {
        _author.Clear();
        _author.Add(value);
      }
    }

    /// <summary>
    /// Manager document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Manager
    {
      get
      {
        return _manager.ToString();
      }
      set
      {
        _manager.Clear();
        _manager.Add(value);
      }
    }

    /// <summary>
    /// Company document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Company
    {
      get
      {
        return _company.ToString();
      }
      set
      {
        _company.Clear();
        _company.Add(value);
      }
    }

    /// <summary>
    /// Operator document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Operator
    {
      get
      {
        return _operator.ToString();
      }
      set
      {
        _operator.Clear();
        _operator.Add(value);
      }
    }

    /// <summary>
    /// Category document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Category
    {
      get
      {
        return _category.ToString();
      }
      set
      {
        _category.Clear();
        _category.Add(value);
      }
    }

    /// <summary>
    /// Keywords document property.  This is contained within the info RTF keyword.
    /// </summary>
    internal string Keywords
    {
      get
      {
        return _keywords.ToString();
      }
      set
      {
        _keywords.Clear();
        _keywords.Add(value);
      }
    }


    /// <summary>
    /// Adds a character to the document title property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessTitleChar( char ch )
    {
      // No separator is added between calls, so the text of a repeated title group runs together
      // with the earlier text.
      _title.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document subject property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessSubjectChar( char ch )
    {
      _subject.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document author property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessAuthorChar( char ch )
    {
      _author.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document manager property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessManagerChar( char ch )
    {
      _manager.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document company property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessCompanyChar( char ch )
    {
      _company.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document operator property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessOperatorChar( char ch )
    {
      _operator.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document category property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessCategoryChar( char ch )
    {
      _category.Add( ch );
    }

    /// <summary>
    /// Adds a character to the document keywords property.
    /// </summary>
    /// <param name="ch">Character to add.</param>
    internal void ProcessKeywordsChar( char ch )
    {
      _keywords.Add( ch );
    }

  } // Info
}

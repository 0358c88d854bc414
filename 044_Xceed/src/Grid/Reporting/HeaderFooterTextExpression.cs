/*
 * Expands the variables in a header or footer text format, once per page. Text between a pair of
 * percent signs names a variable, optionally followed by format=spec. PAGE, TOTALPAGES and TITLE
 * are built in, and other names are looked up in the grid's custom report variables. Every
 * recognized variable then passes through the report's QueryVariableText event, and the text that
 * the event arguments hold afterwards is what appears in the output.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Grid.Reporting
{
  internal class HeaderFooterTextExpression : StringExpression
  {
    public HeaderFooterTextExpression( Report report, IFormatProvider formatProvider, string textFormat )
    {
      m_report = report;
      m_textFormat = textFormat;
      m_formatProvider = formatProvider;
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return ExpressionSchedule.EveryPage;
      }
    }

    public static Regex VariableRegEx
    {
      get
      {
        return s_regex;
      }
    }

    /// <summary>
    /// Example: the format "Page %PAGE% of %TOTALPAGES%" on page 2 of 5 gives "Page 2 of 5" when no
    /// handler changes the text. The format "100%%" gives "100%".
    /// </summary>
    protected override string EvaluateStringCore( ElementRenderer elementRenderer, Environment environment )
    {
      int lastStartPos = 0;
      int startPos = m_textFormat.IndexOf( '%' );

      // Text with no percent sign is returned unchanged, without building a new string.
      if( startPos == -1 )
      {
        return m_textFormat;
      }

      StringBuilder resultStr = new StringBuilder( m_textFormat.Length );

      while( startPos != -1 )
      {
        // Copies the literal text that comes before the opening percent sign.
        resultStr.Append( m_textFormat.Substring( lastStartPos, startPos - lastStartPos ) );

        lastStartPos = startPos + 1;

        startPos = m_textFormat.IndexOf( '%', lastStartPos );

        // An opening percent sign with no closing one is rejected rather than copied literally.
        if( startPos == -1 )
        {
          throw new GridInternalException( "The TextFormat property value of one of the HeaderFooter element is set to an unexpected value : " + m_textFormat + "." );
        }

        // Two adjacent percent signs are an escape for a single literal percent sign.
        if( startPos == lastStartPos )
        {
          resultStr.Append( '%' );
        }
        else
        {
          string variableDescription = m_textFormat.Substring( lastStartPos, startPos - lastStartPos );

          // A description that does not match the pattern appends nothing, so that variable
          // disappears from the output.
          Match match = VariableRegEx.Match( variableDescription );

          if( match.Success )
          {
            // Names are upper-cased invariantly, which makes PAGE, page and Page the same. Custom
            // variables are therefore looked up by the upper-cased name.
            string functionName = match.Result( "${FctName}" ).ToUpper( CultureInfo.InvariantCulture );
            // An empty string when no format clause is given, which selects the general g format
            // below.
            string formatDesc = match.Result( "${Format}" );

            string replacementText = String.Empty;

            switch( functionName )
            {
              case "PAGE":

                if( m_formatProvider != null )
                {
                  if( formatDesc.Length > 0 )
                  {
                    // The format spec is inserted into a composite format string, so format=D3
                    // renders page 7 as 007.
                    replacementText = String.Format( m_formatProvider, "{0:" + formatDesc + "}", environment.PageNumber );
                  }
                  else
                  {
                    replacementText = String.Format( m_formatProvider, "{0:g}", environment.PageNumber );
                  }
                }
                else
                {
                  if( formatDesc.Length > 0 )
                  {
                    replacementText = String.Format( CultureInfo.CurrentCulture.NumberFormat, "{0:" + formatDesc + "}", environment.PageNumber );
                  }
                  else
                  {
                    replacementText = String.Format( CultureInfo.CurrentCulture.NumberFormat, "{0:g}", environment.PageNumber );
                  }
                }

                break;

              case "TOTALPAGES":

                if( m_report.CalculateTotalPages )
                {
                  if( m_formatProvider != null )
                  {
                    if( formatDesc.Length > 0 )
                    {
                      replacementText = String.Format( m_formatProvider, "{0:" + formatDesc + "}", environment.ReportRenderer.TotalNumberOfPages );
                    }
                    else
                    {
                      replacementText = String.Format( m_formatProvider, "{0:g}", environment.ReportRenderer.TotalNumberOfPages );
                    }
                  }
                  else
                  {
                    if( formatDesc.Length > 0 )
                    {
                      replacementText = String.Format( CultureInfo.CurrentCulture.NumberFormat, "{0:" + formatDesc + "}", environment.ReportRenderer.TotalNumberOfPages );
                    }
                    else
                    {
                      replacementText = String.Format( CultureInfo.CurrentCulture.NumberFormat, "{0:g}", environment.ReportRenderer.TotalNumberOfPages );
                    }
                  }
                }
                else
                {
                  // When total pages are not calculated, the count is not known, and the
                  // placeholder text is used instead.
                  replacementText = "...";
                }

                break;

              case "TITLE":
                replacementText = m_report.GridControl.ReportSettings.Title;
                break;

              default:
                // A name that is neither built in nor defined as a custom variable keeps an empty
                // replacement, which handlers can still change.
                string val = m_report.GridControl.ReportSettings.CustomVariables[functionName];

                if( val != null )
                {
                  replacementText = val;
                }

                break;
            }

            QueryVariableTextEventArgs args = new QueryVariableTextEventArgs( m_formatProvider, formatDesc, environment.PageNumber, environment.ReportRenderer.TotalNumberOfPages, functionName, replacementText );

            m_report.InvokeQueryVariableText( args );

            resultStr.Append( args.VariableText );
          }
        }

        // Skips past the closing percent sign before searching for the next opening one.
        lastStartPos = startPos + 1;
        startPos = m_textFormat.IndexOf( '%', lastStartPos );
      }

      // Copies the literal text that follows the last closing percent sign.
      resultStr.Append( m_textFormat.Substring( lastStartPos ) );

      return resultStr.ToString();
    }

    Report m_report;
    string m_textFormat;
    IFormatProvider m_formatProvider;

    /// <summary>
    /// Captures a word as FctName, then any number of format clauses whose value is either a quoted
    /// string or a single word. Surrounding whitespace is allowed.
    /// </summary>
    static Regex s_regex = new Regex( "^\\s*(?<FctName>\\w+)(\\s+format\\s*=\\s*((\\\"(?<Format>.+?)\\\")|(?<Format>\\w+)))*\\s*$",
     RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant );
  }
}

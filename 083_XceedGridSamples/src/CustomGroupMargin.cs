/*
 * Paints a group's margin. When the CustomUI's group-margin check box is checked, it fills a
 * vertical gradient and writes its text vertically below the group's header rows; otherwise the
 * base margin painting runs. Each group gets its own copy through CreateInstance, which carries
 * the text and the CustomUI along.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  public class CustomGroupMargin : GroupMargin
  {
    private string m_text = string.Empty;
    private CustomUI m_customUI;

    protected CustomGroupMargin( CustomGroupMargin template, GroupBase parentGroup )
      : base ( template, parentGroup )
    {
      m_text = template.m_text;
      m_customUI = template.m_customUI;
    }

    public CustomGroupMargin( CustomUI customUI, String text )
    {
      m_customUI = customUI;
      m_text = text;
    }
    #region Text Property

    [ApplyToDesigner( true )]
    public string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        m_text = value;
      }
    }
    #endregion Text Property

    protected override int DefaultWidth
    {
      get
      {
        return 20;
      }
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      if( m_customUI.CheckGroupMargin.Checked )
      {
        // Sums the header row heights so the text starts below them; for example, a top of 0 with
        // header rows 20 and 18 high gives 38.
        int lastY = e.ClientRectangle.Y;

        foreach( Row headerRow in ParentGroup.HeaderRows )
        {
          lastY += headerRow.Height;
        }

        // If the header rows already fill the margin's height, no text is drawn.
        if( lastY < e.ClientRectangle.Bottom )
        {
          using( StringFormat sf = new StringFormat( StringFormatFlags.DirectionVertical ) )
          using( Font boldFont = new Font( Font.FontFamily, 10, FontStyle.Bold ) )
          using( SolidBrush fontColor = new SolidBrush( ForeColor ) )
          {
            e.Graphics.DrawString( m_text, boldFont, fontColor, e.ClientRectangle.X, lastY, sf );
          }
        }
      }
      else
      {
        base.PaintForeground( e );
      }
    }

    protected override void PaintBackground( GridPaintEventArgs e )
    {
      if( m_customUI.CheckGroupMargin.Checked )
      {
        // Nothing is painted when the client area has zero width or height.
        if( ( e.ClientRectangle.Height != 0 ) && ( e.ClientRectangle.Width != 0 ) )
        {
          using( Brush backgroundBrush =
                new LinearGradientBrush( DisplayRectangle,
                Color.FromArgb( 231, 247, 246 ),
                Color.FromArgb( 211, 227, 226 ), 90, false ) )
          {
            e.Graphics.FillRectangle( backgroundBrush, DisplayRectangle );
          }
        }
      }
      else
      {
        base.PaintBackground( e );
      }
    }

    protected override GroupMargin CreateInstance( GroupBase parentGroup )
    {
      return new CustomGroupMargin( this, parentGroup );
    }
  }
}

extern alias StandardPrinting;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class StandardPrintingTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( StandardPrinting::Xceed.Grid.Samples.MainEntry ) );
    }

    /// <summary>
    /// "Using standard preview dialog": the print dialog (OK) then the standard preview of the
    /// grid's print document, whose Print sends the categories to the CUPS "PDF" queue.
    /// </summary>
    [Fact]
    public void StandardPrinting_PrintsThroughThePrintDialogAndStandardPreview()
    {
      Harness.Unlock();
      Control demo = StandardPrinting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        string[] printed = Xceed.Tests.PrintQueue.PrintedPdfs();
        PrintPreviewDialog preview = null;
        int pageCount = 0;

        DialogScript script = new DialogScript(
          DialogScript.Accept( typeof( PrintDialog ) ),
          () =>
          {
            preview = DialogScript.Find<PrintPreviewDialog>();
            if( preview == null )
              return false;

            // The pages the dialog previews, then the same document printed (what the dialog's
            // Print button does; Mono's preview dialog leaves it undone).
            PrintDocument document = Assert.IsType<GridPrintDocument>( preview.Document );
            PreviewPrintController previewController = new PreviewPrintController();
            document.PrintController = previewController;
            document.Print();
            pageCount = previewController.GetPreviewPageInfo().Length;

            document.PrintController = new StandardPrintController();
            document.Print();
            DialogScript.Close( preview );
            return true;
          } );

        script.Click( Harness.Find<WinButton>( demo, "btnPrintPreview" ) );

        string text = DialogScript.PdfText( Xceed.Tests.PrintQueue.WaitForPrintedPdf( printed, "Beverages" ) );
        Assert.True( pageCount > 0 );
        Assert.Equal( pageCount, text.Split( '\f' ).Length - 1 );
        Assert.Contains( "Condiments", text );
        Assert.Contains( "Seafood", text );
      }
    }

    /// <summary>
    /// "Using custom preview form": the sample's PrintPreviewForm pages and zooms through the
    /// grid's pages and prints them with its Print button (print dialog, OK).
    /// </summary>
    [Fact]
    public void StandardPrinting_PrintsFromTheCustomPreviewForm()
    {
      Harness.Unlock();
      Control demo = StandardPrinting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        string[] printed = Xceed.Tests.PrintQueue.PrintedPdfs();
        Form preview = null;
        PrintPreviewControl previewControl = null;
        double zoom = 0;

        DialogScript script = new DialogScript(
          () =>
          {
            preview = DialogScript.Find<StandardPrinting::Xceed.Grid.Samples.PrintPreviewForm>();
            if( preview == null )
              return false;

            previewControl = Harness.FindFirst<PrintPreviewControl>( preview );
            Assert.IsAssignableFrom<GridPrintDocument>( previewControl.Document );
            // The zoom shown, fitted to the window: the page's width on the screen over its paper's.
            zoom = ( double )StandardPrintingTests.ShownPageWidth( previewControl ) / previewControl.Document.DefaultPageSettings.PaperSize.Width;
            DialogScript.ClickButton( preview, "Zoom in" );
            return true;
          },
          () =>
          {
            // The preview zooms in one step from the page fitted to its window, then out again.
            Assert.Equal( zoom * 1.25, previewControl.Zoom, 2 );
            zoom = previewControl.Zoom;
            DialogScript.ClickButton( preview, "Zoom out" );
            return true;
          },
          () =>
          {
            Assert.Equal( zoom / 1.25, previewControl.Zoom, 3 );
            DialogScript.ClickButton( preview, "Print..." );
            return true;
          },
          DialogScript.Accept( typeof( PrintDialog ) ),
          () =>
          {
            if( DialogScript.Find<Form>( typeof( PrintDialog ) ) != null )
              return false;

            DialogScript.ClickButton( preview, "Close" );
            return true;
          } );

        script.Click( Harness.Find<WinButton>( demo, "btnPrintCustomPreview" ) );

        string text = DialogScript.PdfText( Xceed.Tests.PrintQueue.WaitForPrintedPdf( printed, "Beverages" ) );
        Assert.Contains( "Seafood", text );
      }
    }

    /// <summary>
    /// The width in pixels of the white page that the preview control shows.
    /// </summary>
    private static int ShownPageWidth( Control control )
    {
      using( Bitmap bitmap = new Bitmap( control.Width, control.Height ) )
      {
        control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
        int left = -1, right = -1;

        for( int x = 0; x < bitmap.Width; x++ )
        {
          for( int y = 0; y < bitmap.Height; y++ )
          {
            if( bitmap.GetPixel( x, y ).ToArgb() == Color.White.ToArgb() )
            {
              left = ( left < 0 ) ? x : left;
              right = x;
              break;
            }
          }
        }

        return right - left + 1;
      }
    }

    /// <summary>
    /// Export: the chosen options go to the Excel exporter, the file is named in the save dialog,
    /// and the "open it now?" question is answered No. The XML spreadsheet holds the categories,
    /// the detail grids' products joined under them, and the display text of the prices.
    /// </summary>
    [Fact]
    public void StandardPrinting_ExportsTheGridToAnXmlSpreadsheetWithTheChosenOptions()
    {
      Harness.Unlock();
      Control demo = StandardPrinting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        string folder = Path.Combine( Path.GetTempPath(), "StandardPrintingTests", Guid.NewGuid().ToString( "N" ) );
        Directory.CreateDirectory( folder );
        string file = Path.Combine( folder, "categories.xml" );

        Harness.Find<WinCheckBox>( demo, "winCheckBoxIncludeColumnHeaders" ).Checked = true;
        Harness.Find<WinCheckBox>( demo, "winCheckBoxExportDetailGrids" ).Checked = true;
        Harness.Find<WinCheckBox>( demo, "winCheckBoxExportDisplayText" ).Checked = true;
        Harness.Find<WinCheckBox>( demo, "winCheckBoxRepeatParentData" ).Checked = false;
        Harness.Find<WinCheckBox>( demo, "winCheckBoxExportGridStyles" ).Checked = true;

        DialogScript script = new DialogScript(
          () =>
          {
            Form save = DialogScript.Find<Form>( typeof( FileDialog ) );
            if( save == null )
              return false;

            DialogScript.FirstEditableComboBox( save ).Text = file;
            DialogScript.Post( save, () => save.AcceptButton.PerformClick() );
            return true;
          },
          () =>
          {
            Form question = DialogScript.Find<Form>( typeof( MessageBox ) );
            if( question == null )
              return false;

            DialogScript.ClickButton( question, "No" );
            return true;
          } );

        script.Click( Harness.Find<WinButton>( demo, "winButtonExport" ) );

        XmlDocument document = new XmlDocument();
        document.Load( file );
        XmlNamespaceManager names = new XmlNamespaceManager( document.NameTable );
        names.AddNamespace( "ss", "urn:schemas-microsoft-com:office:spreadsheet" );

        List<string> cells = new List<string>();
        foreach( XmlNode data in document.SelectNodes( "//ss:Worksheet//ss:Data", names ) )
          cells.Add( data.InnerText );
        // The first product of the first category, as the detail grid shows it.
        DataSet northwind = Harness.Northwind();
        System.Data.DataRow category = northwind.Tables[ "Categories" ].Rows[ 0 ];
        System.Data.DataRow product = category.GetChildRows( "CategoriesProducts" )[ 0 ];
        string name = ( string )product[ "ProductName" ];
        string price = ( ( decimal )product[ "UnitPrice" ] ).ToString( "c" );
        string nextCategory = ( string )northwind.Tables[ "Categories" ].Rows[ 1 ][ "CategoryName" ];

        Assert.Equal( new[] { "CategoryName", "Description", ( string )category[ "CategoryName" ] }, cells.GetRange( 0, 3 ) );
        int productIndex = cells.IndexOf( name );
        Assert.True( productIndex > 2 && productIndex < cells.IndexOf( nextCategory ), name );
        Assert.Equal( price, cells[ productIndex + 1 ] );
      }
    }
  }

  /// <summary>
  /// Answers the modal dialogs a click opens: a timer runs the steps in order while the dialogs'
  /// message loops run, each step tried on every tick until it returns true. A failing step or
  /// a step still waiting after a minute closes the dialogs and fails the test.
  /// </summary>
  internal sealed class DialogScript
  {
    public DialogScript( params Func<bool>[] steps )
    {
      m_steps = steps;
    }

    /// <summary>
    /// Clicks the button with the real pointer and returns once its handler (and its dialogs)
    /// ended.
    /// </summary>
    public void Click( Control button )
    {
      m_deadline = DateTime.Now.AddSeconds( 60 );

      using( Timer timer = new Timer() )
      {
        timer.Interval = 200;
        timer.Tick += this.Timer_Tick;
        timer.Start();

        Harness.MoveTo( button, new Point( button.Width / 2, button.Height / 2 ) );
        Harness.Input( "click", 1 );

        while( m_index < m_steps.Length && m_error == null && DateTime.Now < m_deadline )
        {
          Application.DoEvents();
          System.Threading.Thread.Sleep( 20 );
        }

        timer.Stop();
      }

      if( m_error != null )
        throw new InvalidOperationException( "Dialog step " + ( m_index + 1 ) + " failed.", m_error );

      Assert.True( m_index == m_steps.Length, "Dialog step " + ( m_index + 1 ) + " never came." );
      Harness.Pump();
    }

    private void Timer_Tick( object sender, EventArgs e )
    {
      if( m_busy || m_index >= m_steps.Length || m_error != null )
        return;

      m_busy = true;

      try
      {
        if( DateTime.Now > m_deadline )
          throw new TimeoutException( "Open forms: " + string.Join( ", ", Array.ConvertAll( OpenForms(), f => f.GetType().FullName + " \"" + f.Text + "\"" ) ) );

        if( m_steps[ m_index ]() )
          m_index++;
      }
      catch( Exception error )
      {
        m_error = error;

        foreach( Form form in OpenForms() )
        {
          if( form.Modal )
            Close( form );
        }
      }
      finally
      {
        m_busy = false;
      }
    }

    private static Form[] OpenForms()
    {
      List<Form> forms = new List<Form>();
      foreach( Form form in Application.OpenForms )
        forms.Add( form );
      return forms.ToArray();
    }

    public static T Find<T>() where T : Form
    {
      foreach( Form form in OpenForms() )
      {
        if( form is T && form.Visible )
          return ( T )form;
      }

      return null;
    }

    /// <summary>
    /// The visible form of a message box (Mono nests its form class in MessageBox) or of a common
    /// dialog (Mono's dialog form keeps the dialog in its "owner" field).
    /// </summary>
    public static T Find<T>( Type dialogType ) where T : Form
    {
      foreach( Form form in OpenForms() )
      {
        if( !( form is T ) || !form.Visible )
          continue;

        Type type = form.GetType();
        System.Reflection.FieldInfo owner = type.GetField( "owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );

        if( type.DeclaringType == dialogType || ( owner != null && dialogType.IsInstanceOfType( owner.GetValue( form ) ) ) )
          return ( T )form;
      }

      return null;
    }

    /// <summary>
    /// A step that confirms the dialog (its accept button) once it shows.
    /// </summary>
    public static Func<bool> Accept( Type dialogType )
    {
      return () =>
      {
        Form dialog = Find<Form>( dialogType );
        if( dialog == null )
          return false;

        Post( dialog, () => dialog.AcceptButton.PerformClick() );
        return true;
      };
    }

    /// <summary>
    /// Runs the action from the form's message loop, after the current tick.
    /// </summary>
    public static void Post( Form form, Action action )
    {
      form.BeginInvoke( action );
    }

    public static void Close( Form form )
    {
      Post( form, () => form.Close() );
    }

    public static void ClickButton( Form form, string text )
    {
      Button button = FindButton( form, text );
      Assert.True( button != null, "No \"" + text + "\" button on " + form.GetType().FullName );
      Post( form, () => button.PerformClick() );
    }

    private static Button FindButton( Control parent, string text )
    {
      foreach( Control child in parent.Controls )
      {
        Button button = child as Button;
        if( button != null && button.Text.Replace( "&", "" ) == text )
          return button;

        button = FindButton( child, text );
        if( button != null )
          return button;
      }

      return null;
    }

    public static ComboBox FirstEditableComboBox( Control parent )
    {
      foreach( Control child in parent.Controls )
      {
        ComboBox comboBox = child as ComboBox;
        if( comboBox != null && comboBox.DropDownStyle != ComboBoxStyle.DropDownList && comboBox.Visible )
          return comboBox;

        comboBox = FirstEditableComboBox( child );
        if( comboBox != null )
          return comboBox;
      }

      return null;
    }

    public static string Run( string program, string arguments )
    {
      ProcessStartInfo info = new ProcessStartInfo( program, arguments );
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;

      using( Process process = Process.Start( info ) )
      {
        string output = process.StandardOutput.ReadToEnd();
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.True( process.ExitCode == 0, program + " " + arguments + " failed:\n" + error );
        return output;
      }
    }

    public static string PdfText( string file )
    {
      return Run( "pdftotext", "-layout \"" + file + "\" -" );
    }

    private readonly Func<bool>[] m_steps;
    private int m_index;
    private bool m_busy;
    private Exception m_error;
    private DateTime m_deadline;
  }
}

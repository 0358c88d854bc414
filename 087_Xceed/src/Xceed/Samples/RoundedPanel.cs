/*
 * A Windows Forms panel that paints its own background in one of two modes, chosen by XceedThemed.
 * In themed mode it fills the client area with BackColor and tiles eight shared bitmaps as a frame
 * around the area inside ExternalMargins; the bitmaps are decoded once by the static constructor.
 * Otherwise it fills the area with the parent's color and then paints a rounded path, solid or as
 * a linear gradient. Every appearance setter stores its value and calls Invalidate, so the next
 * paint picks it up. OnPaint hands off to PaintControl, which calls base.OnPaint last so Paint
 * handlers draw on top.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Xceed.Samples
{
  /// <summary>
  /// Associates the control with the ScrollableControlDesigner from System.Design, so the forms
  /// designer uses that designer when the control is edited.
  /// </summary>
  [Designer( "System.Windows.Forms.Design.ScrollableControlDesigner, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" )]
  public class RoundedPanel : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Each of these eight constants holds base64 image data that the static constructor decodes
    /// into the Bitmap field of the matching name.
    /// </summary>
    private const string BorderBottomBase64 =
      @"R0lGODlhEAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAEAA0AAAI/gABCBxIsKDBgwgTKlzIsGFBBxAjSpzo4IPFixgzfkjAsaPHjxwFiBxJsqTJkyMXqFzJsuUCDzBjypzpgYTNmzhzkhDBs6fPnyIoCB1KtCiFEEiTKl0a4oLTp1CjXshAtarVqxksaN3KtasFFytcgF0RtqzYshvSql3LdgOGt3DjysXwoK7du3gfQNjLt69fCBwCCx5MmEODw4gTK27QobHjx5A7jJhMubLlEREya97MOUKFz6BDi66go3RpCaZ1oD6tY4Lr17BjTwBBu7bt2yA06N7Nu7cGE8CDCx9uooTx48iTl2jRggWL5s6jS2dxorr169hPoNjOvbt3FCnCTIsfTz6FivPo06tX4bD9wBvwGcifT3/+gfv48+s/YKC///8AGkDAgAQWaCABAySo4IIMDqDAgxBGKKECMSBg4YUYZljAhhx26GEBAQEAOw==";

    private const string BorderTopBase64 =
      @"R0lGODlhEAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAEAA0AAAI/gALCBxIsGCBGAgSKlzIUIHDhxAjKhhAsaLFiwMIaNzIsSMBAyBDihxp4IDJkyhTHrjBkoHLlzBfAphJs6bNmzhrqtjJs6dPFSmCCh1KNAWKo0iTKkVxoqnTp1BPtGjBggXVqlizsijBtavXryVMiB1LtqwJDWjTql2rAYTbt3DjgphAt67duxN06NUrYa+Ovnx1VBhMuLDhChESK17MOMKIx5AjSx7RobLly5g7NNjMubPnBhxCix5NmgOE06hTq4bwoLXr17AfYJhNu7ZtDBty697Ne4OLFS5+rwBOPDhxC8iTK19uIYPz59CjZ7hAvbr16xdCaN/OvXsICuDDT4sfT0GE+fPo04sgwb69+/ckPMifT7++hwX48+vfv0CA//8ABihAAgIW6F8CCCao4IIJfODggxBG+IEDFFZo4YUO5KThhhx26OGHINYUEAAAOw==";

    private const string BorderLeftBase64 =
      @"R0lGODlhFAAEAPcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAAEAAAIJgALIFAwgICBAwwAKFzIUKFAggYRNpwI4GHBgwkpMrQYMaNGhQEBADs=";

    private const string BorderRightBase64 =
      @"R0lGODlhFAAEAPcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAAEAAAIJgABCBxIUCCDAwYIDFCAoEDBhwAOJlzYEGJBiQoZOrQ4ECPFAgEBADs=";

    private const string CornerTopLeftBase64 =
      @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gBfCBxIUCCMgwhhFChIMGGBhzEixmD4AiHEGAgQ0KChQAHDgxA1crQxoOSAgiAxjjSJoyWBhgpVkhzg0gABAwYGpkSggCQOAjcN5Bh6wGBMniV/Cs1xQIbTGwYLYFRQEihTGj10ANgKoGJMGj6FHpjRgIIDrl2PUv3JlMePrQIaaFChomIBjTRv5pixY2uDFIABV8RIUm+NDwAcTEDBuPHXvEJVJNZxorLlEwqR4hBaYysEFixatAg9OnNhAwd8AEhQorVr1zBigB1w80AJAA9M6N69OzaNvDlkCAAQQYPx48d90xQqYyuI59CjS12L+sbWCdiza59Ou/pWHTok0YSXIJ78Xaq1rQOowL69+/PdD6iPQL++ffjpt47Yz78/ftQMbNXBgAQW+N8BAQLQwIIMNnhgghxEKOGED3oGwYUYYlghbg906KGHG2Ig4ogkbrjBiSimuOEKLqzAoosutLihBTTWaOOGGeSo444bXuDjj0BuGMKQRBa5IQVIJqnkhiI06eSTG5Ig5ZRUbujBlVhmueECXHbp5ZYChCmmmBuOaaYAGyag5ppsbvjBm3DGuaEDdNZp54Zo5QkAnnpyxWefeyJVW4KAbvVnn4fqGRAAADs=";

    private const string CornerTopRightBase64 =
      @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gALwBhIEMaLgwgTHozBMEaBhwUVJlSggAYNBAgYQhwo8cWAjwNsVLzoUKBBhQRwqAQpkqRJhQZiEkiJ46MNlxwRHsjBU2bKkAoyvjx4Q4bRnTkM/BwQ1GFOAFAB6OiBYOfMj00FHowKwAGFDjMOyAxJw6lBFSo0NBAA9QcPsVezGkxBl24DqA7CKq15USuKv4AnOAAgoEZSAiEzGjzBuPEJHVBVHObrtAULFpYzQ4BaQ2zNoAJLiB49OgEAH3ATCzTBunXrBwBKpL4ZA4aG27hxRyAsI8fPsjBACB9OHGpvA5RhTFjOvDnUG56ZOtQhoboO6tUlPE+twGGF7+DD129XyhRBgQjo06sfjxj0iPfw47MvX6CD/fv4oTLgbr6B//8A6sdfARwUaOCBApIHGgQMNuhggu2Z98CEFFYIIX0YZKjhhheCtsGHIIbYoXkrlFiiCyu4oOKIBVjg4oswspjBjDTWyOIFOOaoI4sh9OjjjyxSIOSQRLIowpFIJskiCUw26SSLHkQp5ZQsLmDllViyKMCWC2zpJVsA7KegeV+WCaaYERaQwJpstsniB3DGKSeLDtRp550scqVnVGjSt+eefYL2p56BmjcoV4UWcCifAy7KYkAAADs=";

    private const string CornerBottomLeftBase64 =
      @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gALIFAwgICBAwwAKFzIUKFAggYRNpwI4GHBgwkpMrQYMaNGhwMvSvwIEiJGkiVFZnTAsqVLjicBfJhJsybMkQly6tx5M6OAn0CD9lS4IKjRoQAWKF3KFKmHp1CjIiVBtapVpCKyat2KlILXr2CRhhhLtizSC2jTqkWaoa3bt0gtyJ1LF+kKFyvu5nWBF+mGv4ADI8VAuLBhpA8SK16MFILjx5CRcphMuTLSBpgza0baobPnzzdvKBxBurTp0AojqF7NGjWACrBjyy4Qw+QB0QB06JCwWwJv37QJ4jiIe4Lx48hhxKAxYHgOGQpBSJ9OXTlzHASeCwAQQYP379+tzNsQWQLAAxPo06eHIXB8RB8AEpSYT58++5DOayiEwIJFixb+Acjecs0ZlIMKADigwwkMNnjCC8oh4J4BOdTwQYIToKDhhhAKdJ2BM+ygUAMplFhihzHgl90BPPygkAANaKCCChAOSMN4zh0wQwMUOMDQCyiGVNCKNPSgw4810iYkdhTmcIAMUN4AZJIpKoAjAQY16eSUVCJw4wDNMZkll13SYCWYYWJHZpJK0mDmeGiuWSN7tKXopZkKyAkkDHzSWWcMMejJZZ+EFhAQAAA7";

    private const string CornerBottomRightBase64 =
      @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gABCBxIUCCDAwYIDFCAoEDBhwAOJlzYEGJBiQoZOrQ4ECPFjRwjIsxYMaTIiRodqFzJ0uDIjx9iypzpEmXDBDhz6qxJsoCAn0CD8vwIdEHQn0M1LljKtGnShh6iSp36tACJq1izVhXBtavXqhTCih1bNYTZs2irXljLtm3VDHDjyq1qoa7du1VX6NXrYoWLv1U3CB5MuCqGw4gTV33AuLHjqhAiS55clYPly5irNtjMuXPVDqBDi646orTp0wJvvNQYobXr16lXN6xAu7bt2DYL6JDAW8du3hJwZ4xRYILx48hx41hIHITz59AFyshhYDmNGDA0aN++PQIAAdMJ2FjHbqK8efMPAJR4aeM6jBLw48dPAMAH+4YwWrBgob8/BIE1ILScRjCcYOCBJ+ggkArUiTfAdQXAgMKEFE7gwHc1NDiADQhg90IKIILYgEAOzDCSdfi9oIIKGjQggEA/8DASScTB8AJBDlDQgYkGTNRejTYSpEMPCByQAwEKUVTjCy/cIMOTRja4nJIR2vhClNQl5KANDAHJ5As9aonDlO11WOWXL4g35gBsckmDmTBY+SWbbSpAw5vEnYnmCwrY+WaHecYpJ5oxFJpnlXHuiSaigg6qKJMBAQA7";

    /// <summary>
    /// The decoded bitmaps are shared by every instance; after the static constructor they are only
    /// read, by PaintXceedTheme through DrawImage.
    /// </summary>
    private static readonly Bitmap BorderBottom;
    private static readonly Bitmap BorderTop;
    private static readonly Bitmap BorderLeft;
    private static readonly Bitmap BorderRight;
    private static readonly Bitmap CornerTopLeft;
    private static readonly Bitmap CornerTopRight;
    private static readonly Bitmap CornerBottomLeft;
    private static readonly Bitmap CornerBottomRight;

    /// <summary>
    /// Inset used by both paint modes, 4 pixels per side by default. Margins is a class, so
    /// changing fields of the returned instance in place calls no Invalidate; assign a new instance
    /// to get a repaint.
    /// </summary>
    private System.Drawing.Printing.Margins m_externalMargins = new System.Drawing.Printing.Margins( 4, 4, 4, 4 );

    /// <summary>
    /// Instance state behind the public properties, seeded from the defaults below; the static
    /// readonly defaults are set before any instance exists, so these initializers see their
    /// values.
    /// </summary>
    private bool m_xceedThemed = DefaultXceedThemed;
    private Size m_cornerSize = DefaultCornerSize;
    private Color m_backColor2 = DefaultBackColor2;
    private int m_gradientAngle = DefaultGradientAngle;

    /// <summary>
    /// Themed painting is on by default, so CornerSize, BackColor2 and GradientAngle have no
    /// visible effect until XceedThemed is set to false.
    /// </summary>
    private const bool DefaultXceedThemed = true;

    /// <summary>
    /// A corner size of 4 by 4 gives arcs of radius 4 pixels, drawn in 8 by 8 bounding boxes.
    /// </summary>
    private static readonly Size DefaultCornerSize = new Size( 4, 4 );
    /// <summary>
    /// Color.Empty means no gradient; PaintControl then fills with BackColor alone.
    /// </summary>
    private static readonly Color DefaultBackColor2 = System.Drawing.Color.Empty;
    /// <summary>
    /// Angle in degrees passed to LinearGradientBrush, which measures it clockwise from the x axis,
    /// so 90 runs from BackColor at the top to BackColor2 at the bottom.
    /// </summary>
    private const int DefaultGradientAngle = 90;

    /// <summary>
    /// Designer container; InitializeComponent does not create it, so it stays null unless other
    /// code assigns it, and Dispose checks for that.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Runs once, before the first instance or static member use. Each block decodes a string,
    /// wraps the bytes in a MemoryStream, loads an Image from it and copies that into a new Bitmap.
    /// The copy matters because GDI+ expects the stream behind an Image.FromStream image to stay
    /// open for the image's lifetime. The Bitmap copy stands alone, so the using block can close
    /// the stream. Bad data makes the constructor throw, and the type then fails with a
    /// TypeInitializationException.
    /// </summary>
    static RoundedPanel()
    {
      byte[] rgbBuffer;

      rgbBuffer = Convert.FromBase64String( BorderBottomBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        BorderBottom = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( BorderTopBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        BorderTop = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( BorderLeftBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        BorderLeft = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( BorderRightBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        BorderRight = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( CornerTopLeftBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        CornerTopLeft = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( CornerTopRightBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        CornerTopRight = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( CornerBottomLeftBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        CornerBottomLeft = new Bitmap( Image.FromStream( stream ) ); ;
      }

      rgbBuffer = Convert.FromBase64String( CornerBottomRightBase64 );
      using( Stream stream = new MemoryStream( rgbBuffer ) )
      {
        CornerBottomRight = new Bitmap( Image.FromStream( stream ) ); ;
      }
    }

    /// <summary>
    /// InitializeComponent sets the name and a 144 by 128 size. BackColor is set through base to
    /// White so it matches ResetBackColor and ShouldSerializeBackColor. UserPaint with
    /// AllPaintingInWmPaint and Opaque means no background is erased or painted for the control, so
    /// PaintControl must cover every pixel itself. ResizeRedraw repaints the whole control on
    /// resize, which the size-dependent layout needs. DoubleBuffer avoids the flicker of drawing in
    /// layers.
    /// </summary>
    public RoundedPanel()
    {
      this.InitializeComponent();

      base.BackColor = Color.White;

      this.SetStyle( ControlStyles.UserPaint | ControlStyles.Opaque |
        ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
    }

    /// <summary>
    /// Disposes the designer container when called from Dispose(), then lets the base class release
    /// the window handle and children; the shared static bitmaps are not touched here.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }

      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      // 
      // RoundedPanel
      // 
      this.Name = "RoundedPanel";
      this.Size = new System.Drawing.Size( 144, 128 );
    }

    #region Public methods

    /// <summary>
    /// Setting the margins invalidates the control, since both paint modes lay out from them.
    /// </summary>
    public System.Drawing.Printing.Margins ExternalMargins
    {
      get
      {
        return m_externalMargins;
      }
      set
      {
        m_externalMargins = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Overridden only so the designer pair below can make White, rather than the inherited ambient
    /// color, the default for this control.
    /// </summary>
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      set
      {
        base.BackColor = value;
      }
    }

    /// <summary>
    /// Restores the White default set in the constructor; the designer calls this for its Reset
    /// command.
    /// </summary>
    public override void ResetBackColor()
    {
      base.BackColor = Color.White;
    }

    /// <summary>
    /// Found by the designer through the ShouldSerialize naming convention; it writes BackColor to
    /// generated code only when it differs from White.
    /// </summary>
    private bool ShouldSerializeBackColor()
    {
      return ( base.BackColor != Color.White );
    }

    /// <summary>
    /// Chooses between the bitmap frame and the rounded path; PaintXceedTheme uses only BackColor
    /// and ExternalMargins.
    /// </summary>
    [DefaultValue( DefaultXceedThemed )]
    public bool XceedThemed
    {
      get
      {
        return m_xceedThemed;
      }
      set
      {
        m_xceedThemed = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Radius of each corner arc in pixels. If either dimension is zero or negative, PaintControl
    /// draws a plain rectangle instead.
    /// </summary>
    public Size CornerSize
    {
      get
      {
        return m_cornerSize;
      }
      set
      {
        m_cornerSize = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// With ResetCornerSize, this lets the designer treat 4 by 4 as the default; Size is a struct
    /// compared by value.
    /// </summary>
    private bool ShouldSerializeCornerSize()
    {
      return m_cornerSize != DefaultCornerSize;
    }

    private void ResetCornerSize()
    {
      m_cornerSize = DefaultCornerSize;
      this.Invalidate();
    }

    /// <summary>
    /// Second gradient color. Only Color.Empty turns the gradient off; Color.Empty compares unequal
    /// to Color.Transparent, so a transparent color still yields a gradient fading to transparent.
    /// </summary>
    public Color BackColor2
    {
      get
      {
        return m_backColor2;
      }
      set
      {
        m_backColor2 = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Serializes BackColor2 only when it has been set to something other than Color.Empty.
    /// </summary>
    private bool ShouldSerializeBackColor2()
    {
      return m_backColor2 != DefaultBackColor2;
    }

    private void ResetBackColor2()
    {
      m_backColor2 = DefaultBackColor2;
      this.Invalidate();
    }

    /// <summary>
    /// Stored as an int and cast to float when the gradient brush is built; any value is accepted
    /// and used as degrees.
    /// </summary>
    [DefaultValue( DefaultGradientAngle )]
    public int GradientAngle
    {
      get
      {
        return m_gradientAngle;
      }
      set
      {
        m_gradientAngle = value;
        this.Invalidate();
      }
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Does not call base.OnPaint directly, because PaintControl calls it after its own drawing on
    /// both paths.
    /// </summary>
    protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
    {
      this.PaintControl( e );
    }
    #endregion

    #region Internal methods
    /// <summary>
    /// Internal, so other code in the assembly can reuse this drawing with its own PaintEventArgs.
    /// </summary>
    internal void PaintControl( System.Windows.Forms.PaintEventArgs e )
    {
      // The themed path skips all the rounded-path work and still raises Paint through
      // base.OnPaint.
      if( m_xceedThemed )
      {
        this.PaintXceedTheme( e.Graphics );
        base.OnPaint( e );
        return;
      }

      // A local despite its field-style prefix; it starts as the full client rectangle.
      Rectangle m_rect = this.ClientRectangle;

      // Fill all with the parent's color (because of the rounded corners)
      if( this.Parent != null )
      {
        using( SolidBrush backgroundBrush = new SolidBrush( this.Parent.BackColor ) )
        {
          e.Graphics.FillRectangle( backgroundBrush, m_rect );
        }
      }

      // Insets by the margins. With a 144 by 128 client and the default margins of 4, the
      // rectangle becomes X 4, Y 4, width 136, height 120.
      m_rect.Offset( m_externalMargins.Left, m_externalMargins.Top );
      m_rect.Size = new Size(
        m_rect.Width - m_externalMargins.Left - m_externalMargins.Right,
        m_rect.Height - m_externalMargins.Top - m_externalMargins.Bottom );

      // Rectangle.Right and Bottom lie one pixel past the last pixel, so the shape is shrunk by
      // one to keep the 1-pixel outline inside: width 135 puts Right at 139, the last pixel column
      // of the inset area.
      m_rect.Width -= 1;
      m_rect.Height -= 1;

      GraphicsPath path = new GraphicsPath();
      // Each arc's bounding box is twice CornerSize, so the radius equals CornerSize; 4 by 4 gives
      // 8 by 8 boxes. The start angles 180, 270, 0 and 90, each sweeping 90 degrees, trace the
      // top-left, top-right, bottom-right and bottom-left corners clockwise, and GraphicsPath
      // joins consecutive arcs in a figure with straight edges.
      if( ( m_cornerSize.Height > 0 ) && ( m_cornerSize.Width > 0 ) )
      {
        Size cornerSize = new Size( m_cornerSize.Width * 2, m_cornerSize.Height * 2 );
        path.AddArc( m_rect.X, m_rect.Y, cornerSize.Width, cornerSize.Height, 180, 90 );
        path.AddArc( m_rect.Right - cornerSize.Width, m_rect.Y, cornerSize.Width, cornerSize.Height, 270, 90 );
        path.AddArc( m_rect.Right - cornerSize.Width, m_rect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 0, 90 );
        path.AddArc( m_rect.X, m_rect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 90, 90 );
      }
      else
      {
        path.AddRectangle( m_rect );
      }
      // Closes the figure with the left edge, from the end of the bottom-left arc back to the
      // start of the top-left arc.
      path.CloseFigure();

      // Undoes the one-pixel shrink so the gradient brush below spans the whole inset area rather
      // than stopping one pixel short.
      m_rect.Width += 1;
      m_rect.Height += 1;

      // The caller's smoothing mode is saved and restored in finally, because the same Graphics
      // goes on to base.OnPaint and any Paint handlers.
      SmoothingMode smoothingMode = e.Graphics.SmoothingMode;

      try
      {
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        if( this.BackColor2 != Color.Empty )
        {
          // The outline pen is built from the fill brush, so the antialiased edge uses the same
          // gradient as the fill. Drawing it smooths the border that FillPath alone would leave
          // jagged.
          using( Brush backgroundBrush = new LinearGradientBrush( m_rect, BackColor, BackColor2, (float)( this.GradientAngle ) ) )
          using( Pen outlinePen = new Pen( backgroundBrush, 1 ) )
          {
            e.Graphics.FillPath( backgroundBrush, path );
            e.Graphics.DrawPath( outlinePen, path );
          }
        }
        else
        {
          // Same fill-then-outline sequence as the gradient branch, using one solid color.
          using( Brush backgroundBrush = new SolidBrush( BackColor ) )
          using( Pen outlinePen = new Pen( backgroundBrush, 1 ) )
          {
            e.Graphics.FillPath( backgroundBrush, path );
            e.Graphics.DrawPath( outlinePen, path );
          }
        }
      }
      finally
      {
        e.Graphics.SmoothingMode = smoothingMode;
      }

      // Raises Paint so subscribers draw over the finished background.
      base.OnPaint( e );
    }

    /// <summary>
    /// Unlike the rounded mode, the whole client area is filled with the control's own BackColor,
    /// not the parent's. The frame rectangle is then the margin rectangle grown by 8 pixels on
    /// every side. With a 144 by 128 client and margins of 4, that is X -4, Y -4, width 152, height
    /// 136, so the outer part of each bitmap is clipped by the control's edges. The four corner
    /// bitmaps go at their natural sizes at the frame's corners. The four edge bitmaps are tiled in
    /// the strips between them and never overlap the corners. The interior keeps the BackColor
    /// fill.
    /// </summary>
    private void PaintXceedTheme( Graphics graphics )
    {
      Rectangle rect = this.ClientRectangle;

      using( SolidBrush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backgroundBrush, rect );
      }
      rect.Offset( m_externalMargins.Left - 8, m_externalMargins.Top - 8 );
      rect.Size = new Size(
        rect.Width - m_externalMargins.Left - m_externalMargins.Right + 16,
        rect.Height - m_externalMargins.Top - m_externalMargins.Bottom + 16 );

      Rectangle rectangle;

      // Each corner is drawn at exactly its bitmap's size, so DrawImage places one whole tile with
      // no repetition.
      rectangle = new Rectangle(
            rect.X,
            rect.Y,
            CornerTopLeft.Width,
            CornerTopLeft.Height );
      this.DrawImage( graphics, RoundedPanel.CornerTopLeft, rectangle );

      rectangle = new Rectangle(
            rect.Right - CornerTopRight.Width,
            rect.Y,
            CornerTopRight.Width,
            CornerTopRight.Height );
      this.DrawImage( graphics, RoundedPanel.CornerTopRight, rectangle );

      rectangle = new Rectangle(
            rect.Right - CornerBottomRight.Width,
            rect.Bottom - CornerBottomRight.Height,
            CornerBottomRight.Width,
            CornerBottomRight.Height );
      this.DrawImage( graphics, RoundedPanel.CornerBottomRight, rectangle );

      rectangle = new Rectangle(
            rect.X,
            rect.Bottom - CornerBottomLeft.Height,
            CornerBottomLeft.Width,
            CornerBottomLeft.Height );
      this.DrawImage( graphics, RoundedPanel.CornerBottomLeft, rectangle );

      // The top strip runs between the two top corners and takes the top-left corner's height. The
      // width check skips the strip when the corners meet or overlap because the control is too
      // narrow.
      rectangle = new Rectangle(
            rect.X + CornerTopLeft.Width,
            rect.Y,
            rect.Width - CornerTopLeft.Width - CornerTopRight.Width,
            CornerTopLeft.Height );
      if( ( rectangle.Height > 0 ) && ( rectangle.Width > 0 ) )
      {
        this.DrawImage( graphics, RoundedPanel.BorderTop, rectangle );
      }

      // The bottom strip uses the top corners' widths for its horizontal span and the bottom-left
      // corner's height. It assumes matching corner widths at top and bottom.
      rectangle = new Rectangle(
            rect.X + CornerTopLeft.Width,
            rect.Bottom - CornerBottomLeft.Height,
            rect.Width - CornerTopLeft.Width - CornerTopRight.Width,
            CornerBottomLeft.Height );
      if( ( rectangle.Height > 0 ) && ( rectangle.Width > 0 ) )
      {
        this.DrawImage( graphics, RoundedPanel.BorderBottom, rectangle );
      }

      // The right strip fills the height left between the right-hand corners and takes the
      // top-right corner's width; it is skipped when those corners already cover the full height.
      rectangle = new Rectangle(
            rect.Right - CornerTopRight.Width,
            rect.Y + CornerTopRight.Height,
            CornerTopRight.Width,
            rect.Height - CornerTopRight.Height - CornerBottomRight.Height );
      if( ( rectangle.Height > 0 ) && ( rectangle.Width > 0 ) )
      {
        this.DrawImage( graphics, RoundedPanel.BorderRight, rectangle );
      }

      // The left strip mirrors the right one, using the left-hand corners.
      rectangle = new Rectangle(
            rect.X,
            rect.Y + CornerTopLeft.Height,
            CornerTopLeft.Width,
            rect.Height - CornerTopLeft.Height - CornerBottomLeft.Height );
      if( ( rectangle.Height > 0 ) && ( rectangle.Width > 0 ) )
      {
        this.DrawImage( graphics, RoundedPanel.BorderLeft, rectangle );
      }
    }

    /// <summary>
    /// Returns without drawing when given no image. TextureBrush tiles the image from the origin of
    /// its own transform, so translating that transform to the rectangle's top-left makes each
    /// strip start with a whole tile at its corner. Without the translation the tiles would be
    /// aligned to the Graphics origin and look cut at an offset that depends on position. The
    /// matrix is modified through the getter's copy and assigned back, since changing the returned
    /// matrix alone does not update the brush.
    /// </summary>
    private void DrawImage( Graphics graphics, Image image, Rectangle rectangle )
    {
      if( image == null )
        return;

      using( TextureBrush brush = new TextureBrush( image, WrapMode.Tile ) )
      {
        Matrix transform = brush.Transform;
        transform.Translate( rectangle.X, rectangle.Y );
        brush.Transform = transform;
        graphics.FillRectangle( brush, rectangle );
      }
    }
    #endregion
  }
}

/*
 * A Windows Forms panel that paints its own background inside configurable outer margins, in one
 * of two modes. When XceedThemed is true, which is the default, PaintControl fills the client area
 * with BackColor and tiles eight shared bitmaps around the margin rectangle, which is grown by 8
 * pixels on each side: four corners and four edges, decoded once in the static constructor from
 * embedded base64 text. Otherwise it fills the client area with the parent's back color and draws
 * a rounded or square path inside the margins. That path is filled with BackColor, or with a
 * linear gradient to BackColor2 at GradientAngle. Every property setter calls Invalidate so a
 * change repaints, and the control styles set in the constructor leave all drawing to OnPaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;


namespace Xceed.Samples
{
  /// <summary>
  /// ScrollableControlDesigner derives from ParentControlDesigner, so the forms designer lets child
  /// controls be dropped onto this panel.
  /// </summary>
  [Designer( "System.Windows.Forms.Design.ScrollableControlDesigner, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" )]
  public class RoundedPanel : UserControl
  {
    #region "Main constructors"

    // Xceed theme images
    #region BorderBottomBase64

    private const string BorderBottomBase64 = @"R0lGODlhEAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAEAA0AAAI/gABCBxIsKDBgwgTKlzIsGFBBxAjSpzo4IPFixgzfkjAsaPHjxwFiBxJsqTJkyMXqFzJsuUCDzBjypzpgYTNmzhzkhDBs6fPnyIoCB1KtCiFEEiTKl0a4oLTp1CjXshAtarVqxksaN3KtasFFytcgF0RtqzYshvSql3LdgOGt3DjysXwoK7du3gfQNjLt69fCBwCCx5MmEODw4gTK27QobHjx5A7jJhMubLlEREya97MOUKFz6BDi66go3RpCaZ1oD6tY4Lr17BjTwBBu7bt2yA06N7Nu7cGE8CDCx9uooTx48iTl2jRggWL5s6jS2dxorr169hPoNjOvbt3FCnCTIsfTz6FivPo06tX4bD9wBvwGcifT3/+gfv48+s/YKC///8AGkDAgAQWaCABAySo4IIMDqDAgxBGKKECMSBg4YUYZljAhhx26GEBAQEAOw==";

    #endregion
    #region border of the panel.
    /// <summary>
    /// Edge bitmaps, created once in the static constructor and shared by every instance;
    /// PaintXceedTheme repeats them along each side between the corner images.
    /// </summary>
    private static readonly Bitmap BorderBottom;
    private static readonly Bitmap BorderTop;
    private static readonly Bitmap BorderLeft;
    private static readonly Bitmap BorderRight;
    #endregion
    #region Corners of the panel.
    /// <summary>
    /// Corner bitmaps; their Width and Height also fix the thickness of the edge strips and where
    /// those strips start and end, so the frame layout follows the image sizes.
    /// </summary>
    private static readonly Bitmap CornerTopLeft;
    private static readonly Bitmap CornerTopRight;
    private static readonly Bitmap CornerBottomLeft;
    private static readonly Bitmap CornerBottomRight;
    #endregion //Corners of the panel.

    private IContainer components;

    #region BorderTopBase64

    /// <summary>
    /// Base64 image text read only by the static constructor; it must decode to an image
    /// Image.FromStream accepts, or initializing the type throws and no RoundedPanel can be
    /// created.
    /// </summary>
    private const string BorderTopBase64 = @"R0lGODlhEAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAEAA0AAAI/gALCBxIsGCBGAgSKlzIUIHDhxAjKhhAsaLFiwMIaNzIsSMBAyBDihxp4IDJkyhTHrjBkoHLlzBfAphJs6bNmzhrqtjJs6dPFSmCCh1KNAWKo0iTKkVxoqnTp1BPtGjBggXVqlizsijBtavXryVMiB1LtqwJDWjTql2rAYTbt3DjgphAt67duxN06NUrYa+Ovnx1VBhMuLDhChESK17MOMKIx5AjSx7RobLly5g7NNjMubPnBhxCix5NmgOE06hTq4bwoLXr17AfYJhNu7ZtDBty697Ne4OLFS5+rwBOPDhxC8iTK19uIYPz59CjZ7hAvbr16xdCaN/OvXsICuDDT4sfT0GE+fPo04sgwb69+/ckPMifT7++hwX48+vfv0CA//8ABihAAgIW6F8CCCao4IIJfODggxBG+IEDFFZo4YUO5KThhhx26OGHINYUEAAAOw==";

    #endregion
    #region BorderLeftBase64

    private const string BorderLeftBase64 = @"R0lGODlhFAAEAPcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAAEAAAIJgALIFAwgICBAwwAKFzIUKFAggYRNpwI4GHBgwkpMrQYMaNGhQEBADs=";

    #endregion
    #region BorderRightBase64

    private const string BorderRightBase64 = @"R0lGODlhFAAEAPcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAAEAAAIJgABCBxIUCCDAwYIDFCAoEDBhwAOJlzYEGJBiQoZOrQ4ECPFAgEBADs=";

    #endregion
    #region CornerTopLeftBase64

    private const string CornerTopLeftBase64 = @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gBfCBxIUCCMgwhhFChIMGGBhzEixmD4AiHEGAgQ0KChQAHDgxA1crQxoOSAgiAxjjSJoyWBhgpVkhzg0gABAwYGpkSggCQOAjcN5Bh6wGBMniV/Cs1xQIbTGwYLYFRQEihTGj10ANgKoGJMGj6FHpjRgIIDrl2PUv3JlMePrQIaaFChomIBjTRv5pixY2uDFIABV8RIUm+NDwAcTEDBuPHXvEJVJNZxorLlEwqR4hBaYysEFixatAg9OnNhAwd8AEhQorVr1zBigB1w80AJAA9M6N69OzaNvDlkCAAQQYPx48d90xQqYyuI59CjS12L+sbWCdiza59Ou/pWHTok0YSXIJ78Xaq1rQOowL69+/PdD6iPQL++ffjpt47Yz78/ftQMbNXBgAQW+N8BAQLQwIIMNnhgghxEKOGED3oGwYUYYlghbg906KGHG2Ig4ogkbrjBiSimuOEKLqzAoosutLihBTTWaOOGGeSo444bXuDjj0BuGMKQRBa5IQVIJqnkhiI06eSTG5Ig5ZRUbujBlVhmueECXHbp5ZYChCmmmBuOaaYAGyag5ppsbvjBm3DGuaEDdNZp54Zo5QkAnnpyxWefeyJVW4KAbvVnn4fqGRAAADs=";

    #endregion
    #region CornerTopRightBase64

    private const string CornerTopRightBase64 = @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gALwBhIEMaLgwgTHozBMEaBhwUVJlSggAYNBAgYQhwo8cWAjwNsVLzoUKBBhQRwqAQpkqRJhQZiEkiJ46MNlxwRHsjBU2bKkAoyvjx4Q4bRnTkM/BwQ1GFOAFAB6OiBYOfMj00FHowKwAGFDjMOyAxJw6lBFSo0NBAA9QcPsVezGkxBl24DqA7CKq15USuKv4AnOAAgoEZSAiEzGjzBuPEJHVBVHObrtAULFpYzQ4BaQ2zNoAJLiB49OgEAH3ATCzTBunXrBwBKpL4ZA4aG27hxRyAsI8fPsjBACB9OHGpvA5RhTFjOvDnUG56ZOtQhoboO6tUlPE+twGGF7+DD129XyhRBgQjo06sfjxj0iPfw47MvX6CD/fv4oTLgbr6B//8A6sdfARwUaOCBApIHGgQMNuhggu2Z98CEFFYIIX0YZKjhhheCtsGHIIbYoXkrlFiiCyu4oOKIBVjg4oswspjBjDTWyOIFOOaoI4sh9OjjjyxSIOSQRLIowpFIJskiCUw26SSLHkQp5ZQsLmDllViyKMCWC2zpJVsA7KegeV+WCaaYERaQwJpstsniB3DGKSeLDtRp550scqVnVGjSt+eefYL2p56BmjcoV4UWcCifAy7KYkAAADs=";

    #endregion
    #region CornerBottomLeftBase64

    private const string CornerBottomLeftBase64 = @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gALIFAwgICBAwwAKFzIUKFAggYRNpwI4GHBgwkpMrQYMaNGhwMvSvwIEiJGkiVFZnTAsqVLjicBfJhJsybMkQly6tx5M6OAn0CD9lS4IKjRoQAWKF3KFKmHp1CjIiVBtapVpCKyat2KlILXr2CRhhhLtizSC2jTqkWaoa3bt0gtyJ1LF+kKFyvu5nWBF+mGv4ADI8VAuLBhpA8SK16MFILjx5CRcphMuTLSBpgza0baobPnzzdvKBxBurTp0AojqF7NGjWACrBjyy4Qw+QB0QB06JCwWwJv37QJ4jiIe4Lx48hhxKAxYHgOGQpBSJ9OXTlzHASeCwAQQYP379+tzNsQWQLAAxPo06eHIXB8RB8AEpSYT58++5DOayiEwIJFixb+Acjecs0ZlIMKADigwwkMNnjCC8oh4J4BOdTwQYIToKDhhhAKdJ2BM+ygUAMplFhihzHgl90BPPygkAANaKCCChAOSMN4zh0wQwMUOMDQCyiGVNCKNPSgw4810iYkdhTmcIAMUN4AZJIpKoAjAQY16eSUVCJw4wDNMZkll13SYCWYYWJHZpJK0mDmeGiuWSN7tKXopZkKyAkkDHzSWWcMMejJZZ+EFhAQAAA7";

    #endregion
    #region CornerBottomRightBase64

    private const string CornerBottomRightBase64 = @"R0lGODlhFAA0APcAAP///7+/v/r6+nZycXJubX15eG1qaWhlZHt3dvv7+3l1dPn5+WJfXunp6f39/ezs7Ovr6+Xl5ePj4+Hh4fX19eTk5PHx8fPz8+3t7fLy8t/f3+7u7urq6ufn5/j4+Pz8/ODg4PT09Pb29ubm5vf3993d3d7e3tra2tnZ2djY2NfW1vDw8Nvb29zc3O/v7397en56eXx4d2ViYaqoqHp2dYWDgnh0c2NgX3Nvb2tnZuLh4f38/Li3t7u6ur68vO/v7gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACwAAAAAFAA0AAAI/gABCBxIUCCDAwYIDFCAoEDBhwAOJlzYEGJBiQoZOrQ4ECPFjRwjIsxYMaTIiRodqFzJ0uDIjx9iypzpEmXDBDhz6qxJsoCAn0CD8vwIdEHQn0M1LljKtGnShh6iSp36tACJq1izVhXBtavXqhTCih1bNYTZs2irXljLtm3VDHDjyq1qoa7du1VX6NXrYoWLv1U3CB5MuCqGw4gTV33AuLHjqhAiS55clYPly5irNtjMuXPVDqBDi646orTp0wJvvNQYobXr16lXN6xAu7bt2DYL6JDAW8du3hJwZ4xRYILx48hx41hIHITz59AFyshhYDmNGDA0aN++PQIAAdMJ2FjHbqK8efMPAJR4aeM6jBLw48dPAMAH+4YwWrBgob8/BIE1ILScRjCcYOCBJ+ggkArUiTfAdQXAgMKEFE7gwHc1NDiADQhg90IKIILYgEAOzDCSdfi9oIIKGjQggEA/8DASScTB8AJBDlDQgYkGTNRejTYSpEMPCByQAwEKUVTjCy/cIMOTRja4nJIR2vhClNQl5KANDAHJ5As9aonDlO11WOWXL4g35gBsckmDmTBY+SWbbSpAw5vEnYnmCwrY+WaHecYpJ5oxFJpnlXHuiSaigg6qKJMBAQA7";
    
    #endregion //Base64
    
    #region CornerSize Property

    /// <summary>
    /// Corner radius used in non-themed mode; PaintControl doubles it because AddArc takes the
    /// bounding box of the whole ellipse.
    /// </summary>
    private static readonly Size DefaultCornerSize = new Size (4, 4);
    private Size m_cornerSize = DefaultCornerSize;

    #endregion //CornerSize Property

    #region BackColor2 Property

    /// <summary>
    /// Color.Empty acts as the "no gradient" marker: PaintControl fills with a solid BackColor when
    /// BackColor2 equals it.
    /// </summary>
    private static readonly Color DefaultBackColor2 = Color.Empty;
    private Color m_backColor2 = DefaultBackColor2;

    #endregion //BackColor2 Property

    #region GradientAngle Property

    /// <summary>
    /// Degrees passed to LinearGradientBrush, measured clockwise from the x-axis; 90 runs the
    /// gradient from BackColor at the top to BackColor2 at the bottom.
    /// </summary>
    private const int DefaultGradientAngle = 90;
    private int m_gradientAngle = DefaultGradientAngle;

    #endregion //GradientAngle Property

    #region ExternalMargins Property

    /// <summary>
    /// Space between the client edge and the painted shape, 4 pixels on every side by default; in
    /// themed mode the bitmap frame is drawn 8 pixels outside these margins.
    /// </summary>
    private Margins m_externalMargins = new Margins( 4, 4, 4, 4 );

    #endregion //ExternalMargins Property

    #region XceedThemed Property

    /// <summary>
    /// True by default, so a new panel draws the bitmap frame unless this is turned off.
    /// </summary>
    private const bool DefaultXceedThemed = true;
    private bool m_xceedThemed = DefaultXceedThemed;

    #endregion //XceedThemed Property

    /// <summary>
    /// Decodes each base64 constant into a MemoryStream, loads it with Image.FromStream and copies
    /// it into a new Bitmap. The copy is needed because an image loaded from a stream depends on
    /// that stream staying open, and the using block closes the stream as soon as the copy is made.
    /// A malformed string makes this constructor throw, which surfaces as a
    /// TypeInitializationException on first use of the class.
    /// </summary>
    static RoundedPanel()
    {

      // The stream lives only for the copy; the Bitmap stored in the static field stays valid
      // after the stream is disposed.
      using( Stream stream = new MemoryStream( Convert.FromBase64String( BorderBottomBase64 ) ) )
      {
        BorderBottom = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( BorderTopBase64 ) ) )
      {
        BorderTop = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( BorderLeftBase64 ) ) )
      {
        BorderLeft = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( BorderRightBase64 ) ) )
      {
        BorderRight = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( CornerTopLeftBase64 ) ) )
      {
        CornerTopLeft = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( CornerTopRightBase64 ) ) )
      {
        CornerTopRight = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( CornerBottomLeftBase64 ) ) )
      {
        CornerBottomLeft = new Bitmap( Image.FromStream( stream ) );
      }

      using( Stream stream = new MemoryStream( Convert.FromBase64String( CornerBottomRightBase64 ) ) )
      {
        CornerBottomRight = new Bitmap( Image.FromStream( stream ) );
      }
    }

    /// <summary>
    /// White is assigned after InitializeComponent and matches ResetBackColor and
    /// ShouldSerializeBackColor, so white acts as this control's unsaved default.
    /// </summary>
    public RoundedPanel()
      : base()
    {
      InitializeComponent();
      this.BackColor = Color.White;
      // UserPaint with AllPaintingInWmPaint and Opaque skips the framework's background erase, so
      // OnPaint must cover every pixel, which both paint paths do with a full-client fill.
      // DoubleBuffer draws off-screen to avoid flicker. ResizeRedraw repaints the whole control on
      // resize, because the frame's position depends on the full size and not only on the newly
      // exposed area.
      this.SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Opaque | ControlStyles.UserPaint, true );  
    }

    /// <summary>
    /// Disposes the components container only on an explicit dispose and only if one was created,
    /// then lets the base class release its resources.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Sets the designer name and the initial size of 144 by 128 pixels that the layout example in
    /// PaintControl uses.
    /// </summary>
    private void InitializeComponent()
    {
      this.Name = "RoundedPanel";
      this.Size = new Size( 144, 128 );
    }

    #endregion //Main constructors

    #region Properties

    /// <summary>
    /// Margins is a reference type, so changing a field on the returned object does not call this
    /// setter or Invalidate; the change shows only at the next repaint. Assign a new Margins to
    /// redraw immediately.
    /// </summary>
    public Margins ExternalMargins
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

    #region BackColor Property

    /// <summary>
    /// Only forwards to the base property; overriding it lets this class pair BackColor with its
    /// own white default below.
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
    /// The designer's Reset command and any direct call restore white instead of the base control's
    /// default color.
    /// </summary>
    public override void ResetBackColor()
    {
      this.BackColor = Color.White;
    }

    /// <summary>
    /// Found by the designer through the ShouldSerialize naming convention; only a non-white
    /// BackColor is written to designer code.
    /// </summary>
    private bool ShouldSerializeBackColor()
    {
      return (this.BackColor != Color.White);
    }

    #endregion //BackColor Property

    #region XceedThemed Property

    /// <summary>
    /// DefaultValue lets the designer skip saving true and show false as a changed value.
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

    #endregion //XceedThemed Property

    #region CornerSize Property

    /// <summary>
    /// Used only when XceedThemed is false; if either dimension is zero or negative, PaintControl
    /// draws a plain rectangle instead of arcs.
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
    /// Designer convention method: CornerSize is saved only when it differs from 4 by 4.
    /// </summary>
    private bool ShouldSerializeCornerSize()
    {
      return (m_cornerSize != RoundedPanel.DefaultCornerSize);
    }

    /// <summary>
    /// Designer Reset target; restores 4 by 4 and repaints.
    /// </summary>
    private void ResetCornerSize()
    {
      m_cornerSize = RoundedPanel.DefaultCornerSize;
      this.Invalidate();
    }

    #endregion //CornerSize Property

    #region BackColor2 Property

    /// <summary>
    /// Only exactly Color.Empty turns the gradient off; Color.Transparent or any other color, even
    /// one with zero alpha, produces a gradient.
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
    /// Designer convention method: BackColor2 is saved only when a gradient end color is set.
    /// </summary>
    private bool ShouldSerializeBackColor2()
    {
      return (m_backColor2 != RoundedPanel.DefaultBackColor2);
    }

    /// <summary>
    /// Designer Reset target; clears the gradient color and repaints.
    /// </summary>
    private void ResetBackColor2()
    {
      m_backColor2 = RoundedPanel.DefaultBackColor2;
      this.Invalidate();
    }

    #endregion //BackColor2 Property

    #region GradientAngle Property

    /// <summary>
    /// Any integer is accepted and passed on as degrees; no range is enforced.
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
    #endregion //GradientAngle Property

    #endregion //Properties

    #region Base Class Overrides

    /// <summary>
    /// Delegates to PaintControl, which calls base.OnPaint itself so that Paint event handlers draw
    /// over the custom background.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      this.PaintControl( e );
    }

    #endregion //Base Class Overrides

    #region PaintControl

    /// <summary>
    /// Chooses the paint path: themed mode returns right after its frame, and the other path
    /// computes the margin rectangle and fills a rounded or square outline.
    /// </summary>
    internal void PaintControl( PaintEventArgs e )
    {
      if( m_xceedThemed )
      {
        this.PaintXceedTheme( e.Graphics );
        // Raises the Paint event after the frame so subscribers draw on top of it.
        base.OnPaint( e );
        return;
      }

      Rectangle rect = this.ClientRectangle;
    
      // Because the Opaque style skips background erase, the area outside the rounded shape and
      // inside the margins is filled with the parent's color so the corners blend into it. With no
      // parent, that area is not filled here.
      if( this.Parent != null )
      {
        
          using( SolidBrush brush = new SolidBrush( this.Parent.BackColor ) )
          {
            e.Graphics.FillRectangle( brush, rect );
          }
      }

      // Shrinks the client rectangle by the margins. Example: 144 by 128 with margins of 4 gives
      // (4, 4, 136, 120).
      rect.Offset( m_externalMargins.Left, m_externalMargins.Top );
      rect.Size = new Size( rect.Width - m_externalMargins.Left - m_externalMargins.Right, rect.Height - m_externalMargins.Top - m_externalMargins.Bottom );
      // Reduces the size by one so the 1-pixel outline at Right and Bottom stays inside the area.
      // In the example Right becomes 4 + 135 = 139, the last column of the 136-wide region that
      // starts at 4.
      rect.Width--;
      rect.Height--;

      //draw borders
      GraphicsPath path = new GraphicsPath();

      // Four quarter-arcs at 180, 270, 0 and 90 degrees, each sweeping 90, go clockwise from
      // top-left to bottom-left, and the path joins consecutive arcs with straight edges. With the
      // default 4 by 4 corners, arcSize is 8 by 8 and the top-right arc's box starts at x = 139 -
      // 8 = 131.
      if( m_cornerSize.Height > 0 && m_cornerSize.Width > 0 )
      {
        Size arcSize = new Size( m_cornerSize.Width * 2, m_cornerSize.Height * 2 );
        path.AddArc( rect.X, rect.Y, arcSize.Width, arcSize.Height, 180.0f, 90.0f );
        path.AddArc( rect.Right - arcSize.Width, rect.Y, arcSize.Width, arcSize.Height, 270.0f, 90.0f );
        path.AddArc( rect.Right - arcSize.Width, rect.Bottom - arcSize.Height, arcSize.Width, arcSize.Height, 0.0f, 90.0f );
        path.AddArc( rect.X, rect.Bottom - arcSize.Height, arcSize.Width, arcSize.Height, 90.0f, 90.0f );
      }
      else
      {
        path.AddRectangle( rect );
      }
      // Adds the closing left edge from the bottom-left arc back to the start of the top-left arc.
      path.CloseFigure();

      // Restores the full inner size so the gradient brush spans the whole shape; the gradient
      // branch needs the margins to leave a positive width and height, because LinearGradientBrush
      // rejects an empty rectangle.
      rect.Width++;
      rect.Height++;

      // Saves the smoothing mode of the shared Graphics; the finally block puts it back, even if
      // drawing throws, before base.OnPaint and the Paint handlers use the same object.
      SmoothingMode interpolationMode = e.Graphics.SmoothingMode;

      try
      {
        // Anti-aliasing smooths the arc edges against the parent-colored background.
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // The pen is built from the fill brush, so the outline has the same colors as the fill and
        // only softens the anti-aliased edge rather than adding a separate border color.
        if( this.BackColor2 != Color.Empty )
        {
          using( Brush solidBrush = new LinearGradientBrush( rect, this.BackColor, this.BackColor2, this.GradientAngle ) )
          using( Pen pen = new Pen( solidBrush, 1.0f ) )
          {
            e.Graphics.FillPath( solidBrush, path );
            e.Graphics.DrawPath( pen, path );
          }
        }
        else
        {
          // Solid variant of the same fill and outline, used when no gradient color is set.
          using( Brush solidBrush = new SolidBrush( this.BackColor ) )
          using( Pen pen = new Pen( solidBrush, 1.0f ) )
          {
            e.Graphics.FillPath( solidBrush, path );
            e.Graphics.DrawPath( pen, path );
          }
        }
      }
      finally
      {
        e.Graphics.SmoothingMode = interpolationMode;
      }

      // Raised after the smoothing mode is restored, so Paint handlers draw over the shape with
      // the original Graphics settings.
      base.OnPaint( e );
    }

    /// <summary>
    /// Fills the whole client area with BackColor, not the parent's color, then grows the margin
    /// rectangle by 8 pixels on each side. Example: 144 by 128 with margins of 4 gives offset (-4,
    /// -4) and size 144 - 8 + 16 = 152 by 128 - 8 + 16 = 136. The frame's outer 4 pixels then lie
    /// outside the client area and are clipped.
    /// </summary>
    private void PaintXceedTheme( Graphics graphics )
    {
      Rectangle rect = this.ClientRectangle;

      using( SolidBrush brush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( brush, rect );
        rect.Offset( m_externalMargins.Left - 8, m_externalMargins.Top - 8 );
        rect.Size = new Size( rect.Width - m_externalMargins.Left - m_externalMargins.Right + 16, rect.Height - m_externalMargins.Top - m_externalMargins.Bottom + 16 );

        // Corners
        Rectangle scopeCorners = new Rectangle( rect.X, rect.Y, CornerTopLeft.Width, CornerTopLeft.Height );
        // Each corner image is drawn once at its natural size, flush with its corner of the grown
        // rectangle.
        this.DrawImage( graphics, RoundedPanel.CornerTopLeft, scopeCorners );

        // The right-hand corners are positioned from rect.Right minus the image width, so their
        // right edge meets the grown rectangle's right edge.
        scopeCorners = new Rectangle( rect.Right - RoundedPanel.CornerTopRight.Width, rect.Y, CornerTopRight.Width, CornerTopRight.Height );
        this.DrawImage( graphics, RoundedPanel.CornerTopRight, scopeCorners );

        scopeCorners = new Rectangle( rect.Right - RoundedPanel.CornerBottomRight.Width, rect.Bottom - RoundedPanel.CornerBottomRight.Height, RoundedPanel.CornerBottomRight.Width, RoundedPanel.CornerBottomRight.Height );
        this.DrawImage( graphics, RoundedPanel.CornerBottomRight, scopeCorners );

        scopeCorners = new Rectangle( rect.X, rect.Bottom - RoundedPanel.CornerBottomLeft.Height, CornerBottomLeft.Width, CornerBottomLeft.Height );
        this.DrawImage( graphics, RoundedPanel.CornerBottomLeft, scopeCorners );

        // Border lines
        Rectangle scopeLines = new Rectangle( rect.X + RoundedPanel.CornerTopLeft.Width, rect.Y, rect.Width - RoundedPanel.CornerTopLeft.Width - RoundedPanel.CornerTopRight.Width, RoundedPanel.CornerTopLeft.Height );
        // The top strip spans the gap between the two top corners and is as tall as the top-left
        // corner. It is skipped when that gap is zero or negative, for example when the panel is
        // narrower than the two corners together.
        if( scopeLines.Height > 0 && scopeLines.Width > 0 )
        {
          this.DrawImage( graphics, RoundedPanel.BorderTop, scopeLines );
        }

        // The bottom strip reuses the top corner widths for its horizontal extent and takes its
        // height from the bottom-left corner.
        scopeLines = new Rectangle( rect.X + RoundedPanel.CornerTopLeft.Width, rect.Bottom - RoundedPanel.CornerBottomLeft.Height, rect.Width - RoundedPanel.CornerTopLeft.Width - RoundedPanel.CornerTopRight.Width, RoundedPanel.CornerBottomLeft.Height );
        if( scopeLines.Height > 0 && scopeLines.Width > 0 )
        {
          this.DrawImage( graphics, RoundedPanel.BorderBottom, scopeLines );
        }

        // The right strip is as wide as the top-right corner and fills the vertical gap between
        // the top-right and bottom-right corners.
        scopeLines = new Rectangle( rect.Right - RoundedPanel.CornerTopRight.Width, rect.Y + RoundedPanel.CornerTopRight.Height, RoundedPanel.CornerTopRight.Width, rect.Height - RoundedPanel.CornerTopRight.Height - RoundedPanel.CornerBottomRight.Height );
        if( scopeLines.Height > 0 && scopeLines.Width > 0 )
        {
          this.DrawImage( graphics, RoundedPanel.BorderRight, scopeLines );
        }

        // The left strip is as wide as the top-left corner and fills the vertical gap between the
        // two left corners.
        scopeLines = new Rectangle( rect.X, rect.Y + RoundedPanel.CornerTopLeft.Height, RoundedPanel.CornerTopLeft.Width, rect.Height - RoundedPanel.CornerTopLeft.Height - RoundedPanel.CornerBottomLeft.Height );
        if( scopeLines.Height > 0 && scopeLines.Width > 0 )
        {
          this.DrawImage( graphics, RoundedPanel.BorderLeft, scopeLines );
        }
      }
    }

    /// <summary>
    /// Fills the rectangle with the image repeated in both directions; a null image draws nothing.
    /// When the rectangle equals the image size, as for the corners, exactly one copy appears. When
    /// it is longer, as for the edges, the image repeats along the strip.
    /// </summary>
    private void DrawImage( Graphics graphics, Image image, Rectangle rectangle )
    {
      if( image == null )
        return;

      using( TextureBrush imagePaint = new TextureBrush( image, WrapMode.Tile ) )
      {
        // The Transform getter returns a copy, so the translated matrix must be assigned back. The
        // translation moves the tiling origin to the rectangle's top-left; without it the pattern
        // would align to the Graphics origin and appear shifted by the rectangle's position modulo
        // the image size.
        Matrix matrix = imagePaint.Transform;
        matrix.Translate( rectangle.X, rectangle.Y );
        imagePaint.Transform = matrix;
        graphics.FillRectangle( imagePaint, rectangle );
      }
    }
    #endregion //PaintControl
    }
}

namespace Xceed.Pdf.Utils
{
  /// <summary>
  /// Constants of the output streams and path operator.
  /// </summary>
  internal class Defs
  {
    internal static readonly char[] HexDigits = Xceed.Pdf.Utils.Misc.Defs.HexDigits;

    /// <summary>
    /// A dash pattern: lengths of dashes and gaps, and the phase at which it starts.
    /// </summary>
    internal class PenStyle
    {
      internal PenStyle( float[] pattern, float phase )
      {
        _pattern = pattern;
        _phase = phase;
      }

      internal float[] Pattern
      {
        get
        {
          return _pattern;
        }
      }

      internal float Phase
      {
        get
        {
          return _phase;
        }
      }

      private float[] _pattern;
      private float _phase;
    }
  }
}

using System.ComponentModel;

namespace Xceed.Wpf.Controls
{
  // Raised by MaskedTextBox when the user leaves a partly typed field (types the next literal): the handler sets
  // AutoCompleteText, written from AutoCompleteStartPosition, or Cancel.
  public class AutoCompletingMaskEventArgs : CancelEventArgs
  {
    public AutoCompletingMaskEventArgs( MaskedTextProvider maskedTextProvider, int startPosition, int selectionLength, string input )
    {
      this.MaskedTextProvider = maskedTextProvider;
      this.StartPosition = startPosition;
      this.SelectionLength = selectionLength;
      this.Input = input;
      this.AutoCompleteStartPosition = -1;
    }

    public MaskedTextProvider MaskedTextProvider { get; private set; }
    public int StartPosition { get; private set; }
    public int SelectionLength { get; private set; }
    public string Input { get; private set; }
    public int AutoCompleteStartPosition { get; set; }
    public string AutoCompleteText { get; set; }
  }
}

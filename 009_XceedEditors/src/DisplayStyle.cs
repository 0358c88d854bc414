/*
 * Bit flags choosing text, image or both; TextAndImage is Text|Image.
 */
using System;

namespace Xceed.Editors
{
  [Flags()]
  public enum DisplayStyle
  {
    Text          = 0x00000001,
    Image         = 0x00000002,
    TextAndImage  = 0x00000003,
  }
}

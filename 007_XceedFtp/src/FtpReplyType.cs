/*
 * Reply categories, with Incomplete and Invalid beside positive and negative kinds.
 */
namespace Xceed.Ftp
{
  public enum FtpReplyType
  {
    Incomplete,
    PositivePreliminary,
    PositiveCompletion,
    PositiveIntermediate,
    TransientNegativeCompletion,
    PermanentNegativeCompletion,
    Invalid
  }
}

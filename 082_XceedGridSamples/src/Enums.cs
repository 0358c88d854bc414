/*
 * Enumerations shared by the game for hit sides, ball speeds, difficulty levels, block kinds and
 * block images, plus IHit, whose Hit reports its results through ref parameters.
 */
using System.Drawing;

namespace Xceed.Grid.Samples
{
  public enum HitPointSideEnum
  {
    /// <summary>
    /// As the first member, Up is the default value of this enum.
    /// </summary>
    Up,
    Down,
    Left,
    Right
  }

  public enum BallSpeedEnum
  {
    SpeedNormal,
    SpeedMedium,
    SpeedFast,
    SpeedSuperFast,
  }

  public enum DifficultyLevelEnum
  {
    DifficultyLevelVeryEasy,
    DifficultyLevelEasy,
    DifficultyLevelMedium,
    DifficultyLevelHard
  }

  public enum BlockTypeEnum
  {
    NormalBlock,
    UnbreakableBlock
  }

  public enum BlockPictureEnum
  {
    None,
    BlockBlue,
    BlockGreen,
    BlockOrange,
    BlockRed,
    BlockWhite,
    BlockYellow
  }

  public interface IHit
  {
    void Hit( HitPointSideEnum hitPointSide, Point hitPoint, ref int directionAngle, ref int pointEarned,
      ref bool blockDestroyed );
  }
}

/*
 * Holds named text tokens in pairs: a public form written in angle brackets and an internal form,
 * named with a ForSfx suffix, made of a percent sign and one letter.
 */
namespace Xceed.Zip.Sfx
{
  /// <summary>
  /// Has only compile-time constants, so callers use the type name rather than an instance, and the
  /// values are copied into any code that uses them.
  /// </summary>
  public sealed class Variables
  {
    /// <summary>
    /// Each public token is followed by its internal partner.
    /// </summary>
    public const string ErrorNumber = "<ErrorNumber>";
    internal const string ErrorNumberForSfx = "%e";
    public const string ErrorDescription = "<ErrorDescription>";
    internal const string ErrorDescriptionForSfx = "%c";
    public const string DiskNumber = "<DiskNumber>";
    internal const string DiskNumberForSfx = "%n";
    public const string DestinationFile = "<DestinationFile>";
    internal const string DestinationFileForSfx = "%f";
    public const string DestinationFolder = "<DestinationFolder>";
    internal const string DestinationFolderForSfx = "%d";
    public const string SfxFolder = "<SfxFolder>";
    internal const string SfxFolderForSfx = "%e";
    public const string WindowsFolder = "<WindowsFolder>";
    internal const string WindowsFolderForSfx = "%w";
    public const string SystemFolder = "<SystemFolder>";
    internal const string SystemFolderForSfx = "%s";
    public const string TempFolder = "<TempFolder>";
    internal const string TempFolderForSfx = "%t";
    public const string RandomFolder = "<RandomFolder>";
    internal const string RandomFolderForSfx = "%r";
    public const string ProgramFilesFolder = "<ProgramFilesFolder>";
    internal const string ProgramFilesFolderForSfx = "%p";
    /// <summary>
    /// Last pair: the drive token and its internal code.
    /// </summary>
    public const string SystemDrive = "<SystemDrive>";
    internal const string SystemDriveForSfx = "%v";
  }
}

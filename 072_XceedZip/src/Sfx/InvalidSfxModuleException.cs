namespace Xceed.Zip.Sfx
{
  /// <summary>
  /// The exception that is thrown when a file isn't recognized as a valid Xceed Sfx module.
  /// </summary>
  public class InvalidSfxModuleException: ZipException
  {
    /// <summary>
    /// Used when no message is given.
    /// </summary>
    const string m_defaultMessage = "The binary could was not recognized as an Xceed SFX binary.";

    /// <summary>
    /// Initializes a new instance of the class with the default error message.
    /// </summary>
    public InvalidSfxModuleException()
      : base( m_defaultMessage )
    {
    }

    /// <summary>
    /// Initializes a new instance of the class with the specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public InvalidSfxModuleException( string message )
      : base( message )
    {
    }
  }
}

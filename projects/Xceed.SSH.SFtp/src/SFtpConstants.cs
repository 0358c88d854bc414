using System;

namespace Xceed.SSH.SFtp
{
  /// <summary>
  /// The numbers of the SFTP protocol (draft-ietf-secsh-filexfer 02 to 13, versions 3 to 6). The
  /// flag enumerations hold the values of version 6; Attrs and SFtp map them to the older layouts.
  /// </summary>
  public static class SFtpConstants
  {
    public enum PacketType : byte
    {
      Init = 1,
      Version = 2,
      Open = 3,
      Close = 4,
      Read = 5,
      Write = 6,
      LStat = 7,
      FStat = 8,
      SetStat = 9,
      FSetStat = 10,
      OpenDir = 11,
      ReadDir = 12,
      Remove = 13,
      MkDir = 14,
      RmDir = 15,
      RealPath = 16,
      Stat = 17,
      Rename = 18,
      ReadLink = 19,
      Symlink = 20,
      Status = 101,
      Handle = 102,
      Data = 103,
      Name = 104,
      Attrs = 105,
      Extended = 200,
      ExtendedReply = 201
    }

    [Flags]
    public enum ValidAttributeFlags : uint
    {
      None = 0,
      SizeIsValid = 0x00000001,
      SSH2_FILEXFER_ATTR_SIZE = SizeIsValid,
      // Version 3 only: numeric owner and group.
      UidGidAreValid = 0x00000002,
      PermissionsAndTypeAreValid = 0x00000004,
      // Version 3 sends the access and modify times together under this bit.
      AccessDateTimeIsValid = 0x00000008,
      CreateDateTimeIsValid = 0x00000010,
      ModifyDateTimeIsValid = 0x00000020,
      AclIsValid = 0x00000040,
      OwnerGroupAreValid = 0x00000080,
      SubsecondTimesAreValid = 0x00000100,
      AttributeBitsAreValid = 0x00000200,
      AllocationSizeIsValid = 0x00000400,
      TextHintIsValid = 0x00000800,
      MimeTypeIsValid = 0x00001000,
      LinkCountIsValid = 0x00002000,
      UntranslatedNameIsValid = 0x00004000,
      ChangeDateTimeIsValid = 0x00008000,
      ExtendedIsValid = 0x80000000
    }

    [Flags]
    public enum FileAttributeBits : uint
    {
      None = 0,
      IsReadOnly = 0x00000001,
      IsSystem = 0x00000002,
      IsHidden = 0x00000004,
      IsCaseInsensitive = 0x00000008,
      IsArchive = 0x00000010,
      IsEncrypted = 0x00000020,
      IsCompressed = 0x00000040,
      IsSparse = 0x00000080,
      IsAppendOnly = 0x00000100,
      IsImmutable = 0x00000200,
      IsSync = 0x00000400,
      TranslationError = 0x00000800
    }

    /// <summary>
    /// The type byte of version 4 and later; version 3 takes it from the permission bits.
    /// NoSuchFile is this library's own value for an item that the server doesn't have.
    /// </summary>
    public enum ItemType : byte
    {
      NoSuchFile = 0,
      Regular = 1,
      File = Regular,
      Directory = 2,
      Symlink = 3,
      Special = 4,
      Unknown = 5,
      Socket = 6,
      CharDevice = 7,
      BlockDevice = 8,
      Fifo = 9
    }

    [Flags]
    public enum RenameFlags : uint
    {
      None = 0,
      Overwrite = 0x00000001,
      Atomic = 0x00000002,
      Native = 0x00000004
    }

    /// <summary>
    /// The open flags of version 5 and later: a disposition in the low three bits, then the flags.
    /// </summary>
    [Flags]
    public enum OpenFileFlags : uint
    {
      CreateNew = 0x00000000,
      CreateTruncate = 0x00000001,
      OpenExisting = 0x00000002,
      OpenOrCreate = 0x00000003,
      TruncateExisting = 0x00000004,
      DispositionMask = 0x00000007,
      Append = 0x00000008,
      AppendAtomic = 0x00000010,
      TextMode = 0x00000020,
      DenyRead = 0x00000040,
      DenyWrite = 0x00000080,
      DenyDelete = 0x00000100
    }

    /// <summary>
    /// The desired access of version 5 and later (ACE mask bits).
    /// </summary>
    [Flags]
    public enum AccessFlags : uint
    {
      Read = 0x00000001,
      Write = 0x00000002,
      Append = 0x00000004,
      ReadAttributes = 0x00000080,
      WriteAttributes = 0x00000100
    }

    /// <summary>
    /// The open flags of versions 3 and 4.
    /// </summary>
    [Flags]
    public enum OpenFlagsV3 : uint
    {
      Read = 0x00000001,
      Write = 0x00000002,
      Append = 0x00000004,
      Create = 0x00000008,
      Truncate = 0x00000010,
      Exclusive = 0x00000020
    }

    public enum StatusResponse : uint
    {
      Ok = 0,
      Eof = 1,
      NotFound = 2,
      PermissionDenied = 3,
      Failure = 4,
      BadMessage = 5,
      NoConnection = 6,
      ConnectionLost = 7,
      OperationUnsupported = 8,
      InvalidHandle = 9,
      NoSuchPath = 10,
      FileAlreadyExists = 11,
      WriteProtect = 12,
      NoMedia = 13,
      NoSpaceOnFileSystem = 14,
      QuotaExceeded = 15,
      UnknownPrincipal = 16,
      LockConflict = 17,
      DirectoryNotEmpty = 18,
      NotADirectory = 19,
      InvalidFileName = 20,
      LinkLoop = 21,
      CannotDelete = 22,
      InvalidParameter = 23,
      FileIsADirectory = 24,
      ByteRangeLockConflict = 25,
      ByteRangeLockRefused = 26,
      DeletePending = 27,
      FileCorrupt = 28,
      OwnerInvalid = 29,
      GroupInvalid = 30,
      NoMatchingByteRangeLock = 31
    }

    /// <summary>
    /// The control byte of a version 6 realpath request: Absolute only resolves the path,
    /// DesiredAttributes also returns the item's attributes when it exists.
    /// </summary>
    public enum RealPathControl : byte
    {
      Absolute = 1,
      DesiredAttributes = 2,
      StatAlways = 3
    }
  }
}

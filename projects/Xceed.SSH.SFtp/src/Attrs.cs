using System;
using System.Collections.Generic;

namespace Xceed.SSH.SFtp
{
  /// <summary>
  /// The attributes of a file or folder (the ATTRS structure). Version 3 holds size, numeric owner
  /// and group, permissions (with the item type in their S_IFMT bits) and access/modify times in
  /// seconds; version 4 adds the type byte, owner and group names, 64-bit times with nanoseconds
  /// and the creation time; version 5 the attribute bits; version 6 the allocation size, change
  /// time, valid attribute bits, text hint, mime type, link count and untranslated name.
  /// </summary>
  public class Attrs
  {
    /// <summary>
    /// The top four bits of the 16-bit mode give the item type, the rest the permissions. For
    /// example, 0x81A4 splits into type 0x8000 and permissions 0x1A4.
    /// </summary>
    private const int PermissionTypeMask = 0xF000;
    /// <summary>
    /// Wire times are seconds from this UTC epoch.
    /// </summary>
    private static readonly DateTime Epoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

    public Attrs()
    {
      this.Clear();
    }

    /// <summary>The protocol version whose layout was read; also the one written by default.</summary>
    public int Version { get; set; }

    /// <summary>The attributes present in the structure read from the server.</summary>
    public SFtpConstants.ValidAttributeFlags ValidAttributeFlags { get; set; }

    /// <summary>When set, the attributes sent to the server; otherwise those that have a value.</summary>
    public SFtpConstants.ValidAttributeFlags? ForcedValidAttributeFlags { get; set; }

    public SFtpConstants.ItemType Type { get; set; }
    public long? Size { get; set; }
    public long? AllocationSize { get; set; }
    public int? UserID { get; set; }
    public int? GroupID { get; set; }
    public string Owner { get; set; }
    public string Group { get; set; }
    /// <summary>The Unix permission bits, without the type bits.</summary>
    public int? Permissions { get; set; }
    public DateTime? AccessDateTime { get; set; }
    public DateTime? CreateDateTime { get; set; }
    public DateTime? ModifyDateTime { get; set; }
    public DateTime? ChangeDateTime { get; set; }
    public byte[] Acl { get; set; }
    public SFtpConstants.FileAttributeBits? FileAttributes { get; set; }
    public SFtpConstants.FileAttributeBits? ValidFileAttributes { get; set; }
    public byte? TextHint { get; set; }
    public string MimeType { get; set; }
    public int? LinkCount { get; set; }
    public string UntranslatedName { get; set; }
    public IList<KeyValuePair<string, string>> Extended { get; set; }

    public void Clear()
    {
      this.ValidAttributeFlags = SFtpConstants.ValidAttributeFlags.None;
      this.ForcedValidAttributeFlags = null;
      this.Type = SFtpConstants.ItemType.Unknown;
      this.Size = this.AllocationSize = null;
      this.UserID = this.GroupID = this.Permissions = this.LinkCount = null;
      this.Owner = this.Group = this.MimeType = this.UntranslatedName = null;
      this.AccessDateTime = this.CreateDateTime = this.ModifyDateTime = this.ChangeDateTime = null;
      this.Acl = null;
      this.FileAttributes = this.ValidFileAttributes = null;
      this.TextHint = null;
      this.Extended = null;
    }

    /// <summary>
    /// Fields follow the flags word in a fixed order, and only those whose bit is set are present.
    /// Versions up to 3 have no type byte; later ones always have one right after the flags.
    /// </summary>
    internal static Attrs Read( SFtpPacketReader reader, int version )
    {
      Attrs attrs = new Attrs();
      attrs.Version = version;

      uint flags = reader.ReadUInt32();

      if( version <= 3 )
      {
        if( ( flags & 0x1 ) != 0 )
          attrs.Size = reader.ReadUInt64();

        if( ( flags & 0x2 ) != 0 )
        {
          // IDs above int.MaxValue come out negative here. Write casts them back to uint, so they
          // round-trip.
          attrs.UserID = ( int )reader.ReadUInt32();
          attrs.GroupID = ( int )reader.ReadUInt32();
        }

        if( ( flags & 0x4 ) != 0 )
        {
          // With 0x81A4, Permissions becomes 0x1A4 and Type becomes Regular.
          int mode = ( int )reader.ReadUInt32();
          attrs.Permissions = mode & ~PermissionTypeMask;
          attrs.Type = Attrs.TypeFromMode( mode );
        }

        if( ( flags & 0x8 ) != 0 )
        {
          // Version 3 times are 32-bit seconds with no fraction.
          attrs.AccessDateTime = Attrs.FromUnixTime( reader.ReadUInt32(), 0 );
          attrs.ModifyDateTime = Attrs.FromUnixTime( reader.ReadUInt32(), 0 );
          // Version 3's single time bit stands for both times.
          flags |= ( uint )SFtpConstants.ValidAttributeFlags.ModifyDateTimeIsValid;
        }
      }
      else
      {
        attrs.Type = ( SFtpConstants.ItemType )reader.ReadByte();
        // One flag decides whether every time field carries a nanosecond word.
        bool subseconds = ( flags & ( uint )SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid ) != 0;

        if( ( flags & 0x1 ) != 0 )
          attrs.Size = reader.ReadUInt64();

        // Allocation size only exists from version 6. An older peer's bit is not read as a field.
        if( ( version >= 6 ) && ( ( flags & 0x400 ) != 0 ) )
          attrs.AllocationSize = reader.ReadUInt64();

        if( ( flags & 0x80 ) != 0 )
        {
          attrs.Owner = reader.ReadString();
          attrs.Group = reader.ReadString();
        }

        // The type came in its own byte, so the type bits of the mode are dropped.
        if( ( flags & 0x4 ) != 0 )
          attrs.Permissions = ( int )reader.ReadUInt32() & ~PermissionTypeMask;

        if( ( flags & 0x8 ) != 0 )
          attrs.AccessDateTime = Attrs.ReadTime( reader, subseconds );

        if( ( flags & 0x10 ) != 0 )
          attrs.CreateDateTime = Attrs.ReadTime( reader, subseconds );

        if( ( flags & 0x20 ) != 0 )
          attrs.ModifyDateTime = Attrs.ReadTime( reader, subseconds );

        if( ( version >= 6 ) && ( ( flags & 0x8000 ) != 0 ) )
          attrs.ChangeDateTime = Attrs.ReadTime( reader, subseconds );

        if( ( flags & 0x40 ) != 0 )
          attrs.Acl = reader.ReadBytes();

        if( ( version >= 5 ) && ( ( flags & 0x200 ) != 0 ) )
        {
          attrs.FileAttributes = ( SFtpConstants.FileAttributeBits )reader.ReadUInt32();
          // Version 5 has no valid-bits word: every bit it knows is meaningful.
          attrs.ValidFileAttributes = ( version >= 6 ) ? ( SFtpConstants.FileAttributeBits )reader.ReadUInt32() : ( SFtpConstants.FileAttributeBits )0xFFF;
        }

        if( version >= 6 )
        {
          if( ( flags & 0x800 ) != 0 )
            attrs.TextHint = reader.ReadByte();

          if( ( flags & 0x1000 ) != 0 )
            attrs.MimeType = reader.ReadString();

          if( ( flags & 0x2000 ) != 0 )
            attrs.LinkCount = ( int )reader.ReadUInt32();

          if( ( flags & 0x4000 ) != 0 )
            attrs.UntranslatedName = reader.ReadString();
        }
      }

      // The extension pairs are counted by a 32-bit word. A count larger than the data stops at
      // the packet's end, where the reader throws.
      if( ( flags & 0x80000000 ) != 0 )
      {
        uint count = reader.ReadUInt32();
        attrs.Extended = new List<KeyValuePair<string, string>>();

        for( uint i = 0; i < count; i++ )
          attrs.Extended.Add( new KeyValuePair<string, string>( reader.ReadString(), reader.ReadString() ) );
      }

      // This is the received word, with the modify bit added for version 3.
      attrs.ValidAttributeFlags = ( SFtpConstants.ValidAttributeFlags )flags;

      return attrs;
    }

    /// <summary>
    /// Writes the attributes that ForcedValidAttributeFlags (or, without it, ValidAttributeFlags
    /// and the type) name and that have a value, in the layout of the given version.
    /// </summary>
    internal void Write( SFtpPacketWriter writer, int version )
    {
      // Wants also needs a value, so a requested attribute without one is left out rather than
      // dereferencing a null.
      SFtpConstants.ValidAttributeFlags wanted = this.ForcedValidAttributeFlags ?? this.ValidAttributeFlags;
      uint flags = 0;

      if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.SizeIsValid, this.Size.HasValue ) )
        flags |= 0x1;

      if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.PermissionsAndTypeAreValid, this.Permissions.HasValue ) )
        flags |= 0x4;

      if( version <= 3 )
      {
        // The version 3 layout carries both IDs or neither.
        if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.UidGidAreValid, this.UserID.HasValue && this.GroupID.HasValue ) )
          flags |= 0x2;

        // One bit carries both times; a time that isn't known takes the other's value.
        bool times = this.Wants( wanted, SFtpConstants.ValidAttributeFlags.AccessDateTimeIsValid, this.AccessDateTime.HasValue )
                  || this.Wants( wanted, SFtpConstants.ValidAttributeFlags.ModifyDateTimeIsValid, this.ModifyDateTime.HasValue );

        if( times )
          flags |= 0x8;

        writer.WriteUInt32( flags );

        if( ( flags & 0x1 ) != 0 )
          writer.WriteUInt64( this.Size.Value );

        if( ( flags & 0x2 ) != 0 )
        {
          writer.WriteUInt32( ( uint )this.UserID.Value );
          writer.WriteUInt32( ( uint )this.GroupID.Value );
        }

        // The type bits go back into the mode: 0x1A4 | 0x8000 = 0x81A4. Types other than regular,
        // directory and symlink add no type bits.
        if( ( flags & 0x4 ) != 0 )
          writer.WriteUInt32( ( uint )( this.Permissions.Value | Attrs.ModeFromType( this.Type ) ) );

        if( times )
        {
          // When times is set, at least one of the two times has a value, so the Value here can't
          // be reached with both null.
          DateTime access = this.AccessDateTime ?? this.ModifyDateTime.Value;
          DateTime modify = this.ModifyDateTime ?? access;

          // Only times from 1970 up to 2106 fit this unsigned 32-bit field.
          writer.WriteUInt32( ( uint )Attrs.ToUnixTime( access ) );
          writer.WriteUInt32( ( uint )Attrs.ToUnixTime( modify ) );
        }

        return;
      }

      // From version 4, owner and group go by name, and numeric IDs aren't sent.
      if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.OwnerGroupAreValid, ( this.Owner != null ) && ( this.Group != null ) ) )
        flags |= 0x80;

      if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.AccessDateTimeIsValid, this.AccessDateTime.HasValue ) )
        flags |= 0x8;

      if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.CreateDateTimeIsValid, this.CreateDateTime.HasValue ) )
        flags |= 0x10;

      if( this.Wants( wanted, SFtpConstants.ValidAttributeFlags.ModifyDateTimeIsValid, this.ModifyDateTime.HasValue ) )
        flags |= 0x20;

      // 0x38 covers the access, create and modify bits. The sub-second flag is copied only when at
      // least one time is written.
      if( ( flags & 0x38 ) != 0 )
        flags |= ( uint )( wanted & SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid );

      if( ( version >= 5 ) && this.Wants( wanted, SFtpConstants.ValidAttributeFlags.AttributeBitsAreValid, this.FileAttributes.HasValue ) )
        flags |= 0x200;

      bool subseconds = ( flags & 0x100 ) != 0;

      writer.WriteUInt32( flags );
      // Versions 4 and later always carry the type byte, whatever the flags say.
      writer.WriteByte( ( byte )( ( this.Type == SFtpConstants.ItemType.NoSuchFile ) ? SFtpConstants.ItemType.Unknown : this.Type ) );

      if( ( flags & 0x1 ) != 0 )
        writer.WriteUInt64( this.Size.Value );

      if( ( flags & 0x80 ) != 0 )
      {
        writer.WriteString( this.Owner );
        writer.WriteString( this.Group );
      }

      // From version 4 the type has its own byte, so the mode goes without type bits.
      if( ( flags & 0x4 ) != 0 )
        writer.WriteUInt32( ( uint )this.Permissions.Value );

      if( ( flags & 0x8 ) != 0 )
        Attrs.WriteTime( writer, this.AccessDateTime.Value, subseconds );

      if( ( flags & 0x10 ) != 0 )
        Attrs.WriteTime( writer, this.CreateDateTime.Value, subseconds );

      if( ( flags & 0x20 ) != 0 )
        Attrs.WriteTime( writer, this.ModifyDateTime.Value, subseconds );

      // Version 6 adds a valid-bits word. Without one, the bits that are set are sent as the valid
      // ones.
      if( ( flags & 0x200 ) != 0 )
      {
        writer.WriteUInt32( ( uint )this.FileAttributes.Value );

        if( version >= 6 )
          writer.WriteUInt32( ( uint )( this.ValidFileAttributes ?? this.FileAttributes.Value ) );
      }
    }

    private bool Wants( SFtpConstants.ValidAttributeFlags wanted, SFtpConstants.ValidAttributeFlags flag, bool hasValue )
    {
      return ( ( wanted & flag ) != 0 ) && hasValue;
    }

    private static SFtpConstants.ItemType TypeFromMode( int mode )
    {
      switch( mode & PermissionTypeMask )
      {
        case 0x8000: return SFtpConstants.ItemType.Regular;
        case 0x4000: return SFtpConstants.ItemType.Directory;
        case 0xA000: return SFtpConstants.ItemType.Symlink;
        case 0xC000: return SFtpConstants.ItemType.Socket;
        case 0x2000: return SFtpConstants.ItemType.CharDevice;
        case 0x6000: return SFtpConstants.ItemType.BlockDevice;
        case 0x1000: return SFtpConstants.ItemType.Fifo;
        default: return SFtpConstants.ItemType.Unknown;
      }
    }

    private static int ModeFromType( SFtpConstants.ItemType type )
    {
      switch( type )
      {
        case SFtpConstants.ItemType.Regular: return 0x8000;
        case SFtpConstants.ItemType.Directory: return 0x4000;
        case SFtpConstants.ItemType.Symlink: return 0xA000;
        default: return 0;
      }
    }

    /// <summary>
    /// Nanoseconds become 100 ns ticks, dropping the rest: 1,234,567 ns gives 12,345 ticks. The
    /// result is in local time.
    /// </summary>
    private static DateTime FromUnixTime( long seconds, uint nanoseconds )
    {
      return Epoch.AddSeconds( seconds ).AddTicks( nanoseconds / 100 ).ToLocalTime();
    }

    private static long ToUnixTime( DateTime value )
    {
      // Floor rounds times before the epoch down (-0.5 s gives -1), so the remainder WriteTime
      // computes is never negative.
      return ( long )Math.Floor( ( value.ToUniversalTime() - Epoch ).TotalSeconds );
    }

    private static DateTime ReadTime( SFtpPacketReader reader, bool subseconds )
    {
      // Values of 2^63 and above come back negative.
      long seconds = reader.ReadUInt64();
      return Attrs.FromUnixTime( seconds, subseconds ? reader.ReadUInt32() : 0 );
    }

    private static void WriteTime( SFtpPacketWriter writer, DateTime value, bool subseconds )
    {
      long seconds = Attrs.ToUnixTime( value );
      writer.WriteUInt64( seconds );

      if( subseconds )
        writer.WriteUInt32( ( uint )( ( value.ToUniversalTime() - Epoch.AddSeconds( seconds ) ).Ticks * 100 ) );
    }
  }
}

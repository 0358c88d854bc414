/*
 * Builds the encryption dictionary for the standard security handler and derives the keys stored
 * on an Encryptor. CreateKeys pads both passwords to 32 bytes. It then builds the owner key from
 * them. Next it hashes the padded user password, the owner key and the permission flags into the
 * master key. Last, it encrypts the padding into the user key. WriteBody later reads the owner and
 * user keys back from the stream's Encryptor, so CreateKeys must already have run on that
 * encryptor, and both methods must compute the flags the same way.
 */
using System;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Encryption;

namespace Xceed.Pdf
{
	// Encrypt dictionary.
	// (Standard security handler).
	internal class Encrypt : Object
	{
		internal Encrypt()
		{
			_owner = null;
			_user = null;
			_permissions = (DocumentPermission)0;
		}

		// Properties:
		// Owner password. Null or an empty string means that only the padding is used.
		internal string Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
			}
		}

		// User password.
		// Ascii string is required.
		internal string User
		{
			get
			{
				return _user;
			}
			set
			{
				_user = value;
			}
		}

		// Permissions.
		internal DocumentPermission Permissions
		{
			get
			{
				return _permissions;
			}
			set
			{
				_permissions = value;
			}
		}

		internal void CreateKeys(Encryptor encryptor)
		{
			// A null encryptor returns without setting any keys.
			if (encryptor == null)
			{
				return;
			}
			int length;
			if (_user != null)
			{
				length = _user.Length;
			}
			else
			{
				length = 0;
			}
			// Padding rule: take up to 32 ASCII bytes of the password, then fill to 32 from the
			// padding. For example, a 5-char password fills bytes 0-4 and 27 padding bytes follow.
			// Longer passwords are cut at 32, and ASCII gives one byte per char, so the char count
			// matches the byte count.
			byte[] userPadded = new byte[32];
			if (length > 0)
			{
				System.Array.Copy(System.Text.Encoding.ASCII.GetBytes(this._user), 0, userPadded, 0, System.Math.Min(length, 32));
				if (length < 32)
				{
					System.Array.Copy(_padding, 0, userPadded, length, 32 - length);
				}
			}
			else
			{
				System.Array.Copy(_padding, 0, userPadded, 0, 32);
			}
			byte[] ownerPadded = new byte[32];
			if (_owner != null)
			{
				length = _owner.Length;
			}
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				System.Array.Copy(System.Text.Encoding.ASCII.GetBytes(this._owner), 0, ownerPadded, 0, System.Math.Min(length, 32));
				if (length < 32)
				{
					System.Array.Copy(_padding, 0, ownerPadded, length, 32 - length);
				}
			}
			else
			{
				System.Array.Copy(_padding, 0, ownerPadded, 0, 32);
			}
			MD5 md5 = encryptor.MD5;
			RC4Encryptor rc4 = encryptor.RC4Encryptor;
			// The owner key is the padded user password, RC4-encrypted under the MD5 of the padded
			// owner password, with Encryptor.MasterKeyLength passed as the key length.
			byte[] hashValue = md5.ComputeHash(ownerPadded);
			encryptor.OwnerKey = rc4.Encrypt(userPadded, hashValue, Encryptor.MasterKeyLength);
			// The flags start with the low six bits clear and all higher bits set, and each
			// granted permission adds one bit. For Print plus Copy: 0xFFFFFFC0 | 4 | 16 =
			// 0xFFFFFFD4.
			uint flags = 4294967232u;
			if ((this._permissions & DocumentPermission.Print) == DocumentPermission.Print)
			{
				flags |= 4u;
			}
			if ((this._permissions & DocumentPermission.Modify) == DocumentPermission.Modify)
			{
				flags |= 8u;
			}
			if ((this._permissions & DocumentPermission.Copy) == DocumentPermission.Copy)
			{
				flags |= 16u;
			}
			if ((this._permissions & DocumentPermission.Add) == DocumentPermission.Add)
			{
				flags |= 32u;
			}
			// The master key input is the padded user password, then the owner key computed above,
			// then the flags low byte first. OwnerKey must already be assigned at this point.
			Xceed.Pdf.Utils.OutputStream outputStream = new Xceed.Pdf.Utils.OutputStream();
			outputStream.Write(userPadded);
			outputStream.Write(encryptor.OwnerKey);
			outputStream.Write((byte)flags);
			outputStream.Write((byte)(flags >> 8));
			outputStream.Write((byte)(flags >> 16));
			outputStream.Write((byte)(flags >> 24));
			hashValue = md5.ComputeHash(outputStream.Buffer, 0, outputStream.Size);
			// Only the first MasterKeyLength bytes of the digest are copied into the encryptor's
			// existing MasterKey array.
			System.Array.Copy(hashValue, 0, encryptor.MasterKey, 0, Encryptor.MasterKeyLength);
			encryptor.UserKey = rc4.Encrypt(_padding, hashValue, Encryptor.MasterKeyLength);
		}

		// Overrides Object.
		protected override void WriteBody(IOutputStream stream)
		{
			// Form dictionary.
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;

			// Dictionary entries.
			Dictionary.EntryCollection entries = dictionary.Content;
			entries.Add(new Name("Filter"), new Name("Standard"));
			entries.Add(new Name("Length"), new Integer(40));
			entries.Add(new Name("R"), new Integer(2));
			entries.Add(new Name("V"), new Integer(1));
			// This must match the flags hashed in CreateKeys. It is written as a signed int, so
			// 0xFFFFFFD4 appears as -44.
			uint flags = 4294967232u;
			if ((this._permissions & DocumentPermission.Print) == DocumentPermission.Print)
			{
				flags |= 4u;
			}
			if ((this._permissions & DocumentPermission.Modify) == DocumentPermission.Modify)
			{
				flags |= 8u;
			}
			if ((this._permissions & DocumentPermission.Copy) == DocumentPermission.Copy)
			{
				flags |= 16u;
			}
			if ((this._permissions & DocumentPermission.Add) == DocumentPermission.Add)
			{
				flags |= 32u;
			}
			entries.Add(new Name("P"), new Integer((int)flags));
			Encryptor encryptor = stream.Encryptor;
			// O and U are present only when the stream carries an encryptor.
			if (encryptor != null)
			{
				entries.Add(new Name("O"), new Literal(encryptor.OwnerKey));
				entries.Add(new Name("U"), new Literal(encryptor.UserKey));
			}

			// Write encryption dictionary.
			dictionary.Write(stream);
		}

		// Members.
		private string _owner;

		private string _user;

		private DocumentPermission _permissions;

		private static byte[] _padding = new byte[]
		{
			40,
			191,
			78,
			94,
			78,
			117,
			138,
			65,
			100,
			0,
			78,
			86,
			255,
			250,
			1,
			8,
			46,
			46,
			0,
			182,
			208,
			104,
			62,
			128,
			47,
			12,
			169,
			254,
			100,
			83,
			105,
			122
		};
	}
}

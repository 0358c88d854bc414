using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Xceed.Ftp
{
	/// <summary>
	/// Accumulates the header lines of an HTTP proxy reply one at a time; the reply stays
	/// Incomplete until an empty line ends the header, then its Type is fixed from the reply code.
	/// </summary>
	public class HttpReply
	{
		internal HttpReply()
		{
		}

		public byte[] Content
		{
			get
			{
				return m_content;
			}
		}

		public int ContentLength
		{
			get 
			{
				return m_contentLength;
			}
		}

		public string ContentType
		{
			get
			{
				return m_contentType;
			}
		}

		public StringList Lines
		{
			get
			{
				// Hands out a frozen copy so callers can neither resize nor edit the reply's own
				// lines.
				StringList copy = new StringList( m_lines );
				
				copy.Freeze();

				return copy;
			}
		}
		
		public string ReasonPhrase
		{
			get
			{
				return m_reasonPhrase;
			}
		}

		public int ReplyCode
		{
			get
			{
				return m_replyCode;
			}
		}

		public HttpReplyType Type
		{
			get
			{
				return m_type;
			}
		}

		public override string ToString()
		{
			return m_lines.ToString();
		}

		/// <summary>
		/// Appends by reallocating, so every call copies all bytes received so far; a count of zero
		/// still replaces the array with a same-length copy.
		/// </summary>
		internal void AddContent( byte[] content, int offset, int count )
		{
			int existingLength = 0;

			if( m_content != null )
			{
				existingLength = m_content.Length;
			}

			byte[] newContent = new byte[ existingLength + count ];

			if( existingLength > 0 )
			{
				Buffer.BlockCopy( m_content, 0, newContent, 0, existingLength );
			}

			if( count > 0 )
			{
				Buffer.BlockCopy( content, offset, newContent, existingLength, count );
			}

			m_content = new byte[ newContent.Length ];
			newContent.CopyTo( m_content, 0 );
		}

		/// <summary>
		/// Each line is tested against the status, Content-Type and Content-Length patterns in that
		/// order, and at most one of them is captured per line; a header already matched is not
		/// looked for again.
		/// </summary>
		internal void AddLine( string line )
		{
			bool done = false;


			// Throws once the empty line has set the type, so no lines can be added after the
			// header ends.
			CheckType( HttpReplyType.Incomplete );
			

			if( !done )
			{
				if( m_replyExpressionMatch == null || m_replyExpressionMatch.Success == false )
				{
					// Look if this is the expected reply.
					m_replyExpressionMatch = m_replyExpressionRegex.Match( line );

					if( m_replyExpressionMatch.Success == true )
					{
						// Validate the useful captures.
						Group replyCode = m_replyExpressionMatch.Groups[ "ReplyCode" ];
						Group reasonPhrase = m_replyExpressionMatch.Groups[ "ReasonPhrase" ];

						try
						{
							if( replyCode.Success == true )
							{
								// NumberStyles.None rejects signs and spaces; a code that fails to
								// parse or overflows leaves m_replyCode at 0, which later yields
								// HttpReplyType.Invalid.
								m_replyCode = int.Parse( replyCode.Value, NumberStyles.None, CultureInfo.InvariantCulture );
							}

							if( reasonPhrase.Success == true )
							{
								m_reasonPhrase = reasonPhrase.Value;
							}
						}
						catch
						{
							// trap all non-breaking errors.
						}

						done = true;
					}
					else if( m_lines.Count == 0 )
					{
						throw new FtpInternalException( "The reply does not seem to be an HTTP reply." );
					}
				}
			}

			if( !done )
			{
				if( m_contentTypeMatch == null || m_contentTypeMatch.Success == false )
				{
					// Look if this is the content type line.
					m_contentTypeMatch = m_contentTypeRegex.Match( line );

					if( m_contentTypeMatch.Success == true )
					{
						// Validate the useful captures.
						Group contentType = m_contentTypeMatch.Groups[ "ContentType" ];

						if( contentType.Success == true )
						{
							m_contentType = contentType.Value;
						}

						done = true;
					}
				}
			}

			if( !done )
			{
				if( m_contentLengthMatch == null || m_contentLengthMatch.Success == false )
				{
					// Look if this is the content length line.
					m_contentLengthMatch = m_contentLengthRegex.Match( line );

					if( m_contentLengthMatch.Success == true )
					{
						// Validate the useful captures.
						Group contentLength = m_contentLengthMatch.Groups[ "ContentLength" ];

						if( contentLength.Success == true )
						{
							try
							{
								// A value that is not all digits, such as one with a trailing
								// space, leaves the length at 0.
								m_contentLength = int.Parse( contentLength.Value, NumberStyles.None, CultureInfo.InvariantCulture );
							}
							catch
							{
								// trap all non-breaking errors.
							}
						}

						done = true;
					}
				}
			}

			// Every line, recognized or not, is kept so ToString can rebuild the reply text.
			m_lines.AddOne( line );

			// The empty line separating HTTP headers from the body closes the reply.
			if( line.Length == 0 )
			{
				SetType();
			}
		}


		 // Verify if this HttpReply has the expected type.
		private void CheckType( HttpReplyType expectedType )
		{
			if( m_type != expectedType )
			{
				throw new FtpInvalidStateException( "This HttpReply's type is not as expected for this operation." );
			}
		}


		/// <summary>
		/// Maps the reply code by its hundreds digit, for example 407 gives ClientError; anything
		/// outside 100 to 599, including an unparsed 0, gives Invalid.
		/// </summary>
		private void SetType()
		{
			CheckType( HttpReplyType.Incomplete );


			// This is the ReplyCode from the previous reply received.
			if( m_replyCode >= 500 && m_replyCode <= 599 )
			{
				m_type = HttpReplyType.ServerError;
			}
			else if( m_replyCode >= 400 && m_replyCode <= 499 )
			{
				m_type = HttpReplyType.ClientError;
			}
			else if( m_replyCode >= 300 && m_replyCode <= 399 )
			{
				m_type = HttpReplyType.Redirection;
			}
			else if( m_replyCode >= 200 && m_replyCode <= 299 )
			{
				m_type = HttpReplyType.Success;
			}
			else if( m_replyCode >= 100 && m_replyCode <= 199 )
			{
				m_type = HttpReplyType.Informational;
			}
			else
			{
				m_type = HttpReplyType.Invalid;
			}
		}


		// The list of all the lines comprising this reply.
		private StringList m_lines = new StringList();

		// The reply code (ex: 200, 301, etc.)
		private int m_replyCode;

		// The reason phrase describing the reply code (ex: "OK", "Not found", etc.)
		private string m_reasonPhrase = string.Empty;

		// The content type of the reply.
		private string m_contentType = string.Empty;

		// The type of this reply.
		private HttpReplyType m_type;

		// The content contained in the reply.
		private byte[] m_content = null;

		// The length of the content contained in the reply.
		private int m_contentLength;


		// Reply expression's Regex and Match
		private const string ReplyExpression = @"(?i-msnx:HTTP)/(?<HttpVer>\d+[.]\d+)\s(?<ReplyCode>\d+)\s(?<ReasonPhrase>.+)";
		/// <summary>
		/// The status pattern is not anchored, so the status text may appear anywhere in the line.
		/// </summary>
		private static Regex m_replyExpressionRegex = new Regex( ReplyExpression, RegexOptions.Compiled | RegexOptions.IgnoreCase );
		private Match m_replyExpressionMatch = null;


		// Content type expression's Regex and Match
		private const string ContentTypeExpression = @"^Content-Type:\s(?<ContentType>.+)";
		private static Regex m_contentTypeRegex = new Regex( ContentTypeExpression, RegexOptions.Compiled | RegexOptions.IgnoreCase );
		private Match m_contentTypeMatch = null;


		// Content length expression's Regex and Match
		private const string ContentLengthExpression = @"^Content-Length:\s(?<ContentLength>.+)";
		private static Regex m_contentLengthRegex = new Regex( ContentLengthExpression, RegexOptions.Compiled | RegexOptions.IgnoreCase );
		private Match m_contentLengthMatch = null;
	}
}

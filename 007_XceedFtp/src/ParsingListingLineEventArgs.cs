using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// This EventArg class is used when the ParsingListingLine event is raised.
	/// </summary>
	public class ParsingListingLineEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the item for which the listing is currently being parsed.
		/// </summary>
		public FtpItemInfo Item
		{
			get
			{
				return m_item;
			}
		}

		/// <summary>
		/// Gets the line that is being parsed for the specified item.
		/// </summary>
		public string Line
		{
			get
			{
				return m_line;
			}
		}


		/// <summary>
		/// Gets or sets a value that indicates whether the line has been succesfully parsed or not.
		/// </summary>
		public bool Valid
		{
			get
			{
				return m_valid;
			}
			set
			{
				m_valid = value;
			}
		}


		/// <summary>
		/// Item and line must not be null; Valid carries the caller's initial verdict, and handlers
		/// may overwrite it.
		/// </summary>
		internal ParsingListingLineEventArgs( FtpItemInfo item, string line, bool valid )
		{
			if( item == null )
				throw new ArgumentNullException( "item" );

			if( line == null )
				throw new ArgumentNullException( "line" );

			m_item = item;
			m_line = line;
			m_valid = valid;
		}


		// The item currently being parsed.
		private Xceed.Ftp.FtpItemInfo m_item;

		// The parsed line.
		private string m_line = string.Empty; // no null

		// Indicates whether the line has been succesfully parsed or not.
		private bool m_valid;
	}
}

/*
 * Holds a link target for text or images, either an href string or a Destination. The
 * parameterless constructor sets an empty href, and the Destination constructor leaves href null.
 */
namespace Xceed.Pdf.Layout.Text
{
	public class Hyperlink
	{
		public Hyperlink()
			: this("")
		{
		}

		public Hyperlink(string href)
		{
			_href = href;
		}

		public Hyperlink(Xceed.Pdf.Atoms.Destination destination)
		{
			_hdest = destination;
		}

		internal string HRef
		{
			get
			{
				return _href;
			}
			set
			{
				_href = value;
			}
		}

		internal Xceed.Pdf.Atoms.Destination HDest
		{
			get
			{
				return _hdest;
			}
			set
			{
				_hdest = value;
			}
		}

		private string _href;
		private Xceed.Pdf.Atoms.Destination _hdest;
	}
}

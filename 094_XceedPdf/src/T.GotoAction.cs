/*
 * Writes a PDF GoTo action dictionary that sends the viewer to the stored destination, which is
 * set through the constructor or the Destination property.
 */
using System;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	internal class GotoAction : Action
	{
		private Destination _destination;

		internal GotoAction() : this( null )
		{
		}

		/// <summary>
		/// The parameterless constructor passes null here, leaving the destination to be set
		/// through the property.
		/// </summary>
		internal GotoAction( Destination destination ) : base()
		{
			_destination = destination;
		}

		internal Xceed.Pdf.Atoms.Destination Destination
		{
			get{ return _destination; }
			set{ _destination = value; }
		}

		protected override void WriteBody( IOutputStream stream )
		{
			Dictionary dict = new Dictionary();

			// wrap bound
			dict.WrapBound = 1;

			// build the dictionary
			Atoms.Dictionary.EntryCollection content = dict.Content;
			content.Add(new Atoms.Name("Type"), new Atoms.Name("Action"));
			content.Add(new Atoms.Name("S"), new Atoms.Name("GoTo"));
			content.Add(new Atoms.Name("D"), _destination);

			// write it
			dict.Write( stream );
		}
	}
}

/*
 * Holds the stroke and nonstroke opacity for one graphics state and writes them as a dictionary,
 * with CA for stroking and ca for nonstroking. The resource name comes only from the index, so two
 * states with the same index get the same name.
 */
using System;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Encryption;

namespace Xceed.Pdf
{
	// The ExtGState class (named resource).
	internal class ExtGState : Object
	{
		// Default constructor. Creates new default ExtGState.
		internal ExtGState()
			: this(0)
		{
		}

		internal ExtGState(int index)
		{
			_index = index;
			// Both opacities start at 1f until a caller sets them.
			_strokeOpacity = 1f;
			_nonstrokeOpacity = 1f;
		}

		// Properties:
		// Stroke opacity.
		internal float StrokeOpacity
		{
			get
			{
				return _strokeOpacity;
			}
			set
			{
				_strokeOpacity = value;
			}
		}

		// Nonstroke opacity.
		internal float NonstrokeOpacity
		{
			get
			{
				return _nonstrokeOpacity;
			}
			set
			{
				_nonstrokeOpacity = value;
			}
		}

		// Index.
		internal int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}

		// Methods:
		// External.
		internal string ResourceName()
		{
			// For example, index 3 gives "GS3".
			return "GS" + _index.ToString();
		}

		// PdfObject.WriteBody
		protected override void WriteBody(IOutputStream stream)
		{
			// Creates graphic state dictionary.
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			// Adds entries.
			Dictionary.EntryCollection entries = dictionary.Content;
			entries.Add(new Name("Type"), new Name("ExtGState"));
			entries.Add(new Name("CA"), new Real(_strokeOpacity));
			entries.Add(new Name("ca"), new Real(_nonstrokeOpacity));
			dictionary.Write(stream);
		}

		// Members.
		private int _index;

		private float _strokeOpacity;

		private float _nonstrokeOpacity;
	}
}

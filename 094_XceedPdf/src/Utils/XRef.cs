/*
 * Holds one cross-reference entry, a byte offset and a generation number, and formats it as a line
 * of a PDF xref table.
 */
namespace Xceed.Pdf.Utils
{

    internal class XRef
    {
        private long _offset;
        private int _generationId;

        internal XRef()
            : this(0L, 0)
        {
        }

        internal XRef(long offset)
            : this(offset, 0)
        {
        }

        internal XRef(long offset, int generationId)
        {
            _offset = offset;
            _generationId = generationId;
        }

        internal long Offset {
            get {
                return _offset;
            }
            set {
                _offset = value;
            }
        }

        internal int GenerationId {
            get {
                return _generationId;
            }
            set {
                _generationId = value;
            }
        }

        internal string ResourceName()
        {
            string s1 = _offset.ToString();
            string s2 = _generationId.ToString();
            // Pads the offset to 10 digits and the generation to 5, so offset 1234 with generation
            // 0 gives 0000001234 00000 n. An offset longer than 10 digits or a generation longer
            // than 5 makes the padding count negative, and the string constructor then throws.
            string separator = new string('0', 10 - s1.Length) + s1 + " " + new string('0', 5 - s2.Length) + s2;
            // Generation 65535 marks a free entry with f; any other value marks an entry in use
            // with n.
            if (_generationId == 65535) {
                separator += " f ";
            } else {
                separator += " n ";
            }
            return separator;
        }
    } //Class
}     //Namespace

/*
 * Writes graphics-state operators: q and Q to save and restore the state, gs to apply a named
 * ExtGState resource, and cm to concatenate a transformation matrix. Each method writes only while
 * the inherited _active flag is set, and each write sets _empty to false.
 */
namespace Xceed.Pdf.Utils
{

    internal class StateOperator : Operator
    {
        internal StateOperator()
        {
        }

        internal void Save()
        {
            if (_active) {
                _stream.Write("q ");
                _stream.Write((byte)'\n');
                _empty = false;
            }
        }

        internal void Restore()
        {
            if (_active) {
                _stream.Write("Q ");
                _stream.Write((byte)'\n');
                _empty = false;
            }
        }

        internal void Apply(ExtGState state)
        {
            if (state != null) {
                if (_active) {
                    _stream.Write("/");
                    _stream.Write(state.ResourceName());
                    _stream.Write(" gs ");
                    _stream.Write((byte)'\n');
                    _empty = false;
                }
            }
        }

        /// <summary>
        /// The six values are written in PDF's a b c d e f order, so XScale and YScale of 2 with
        /// position (50, 100) and zero Rotate and Skew give 2 0 0 2 50 100 cm; cm multiplies into
        /// the current matrix rather than replacing it.
        /// </summary>
        internal void Transform(Matrix matrix)
        {
            if (matrix != null) {
                if (_active) {
                    _stream.Write(matrix.XScale);
                    _stream.Write(" ");
                    _stream.Write(matrix.Rotate);
                    _stream.Write(" ");
                    _stream.Write(matrix.Skew);
                    _stream.Write(" ");
                    _stream.Write(matrix.YScale);
                    _stream.Write(" ");
                    _stream.Write(matrix.XPos);
                    _stream.Write(" ");
                    _stream.Write(matrix.YPos);
                    _stream.Write(" cm ");
                    _stream.Write((byte)'\n');
                    _empty = false;
                }
            }
        }
    } //Class
}     //Namespace

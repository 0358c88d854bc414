/*
 * Keeps at most one Operator open at a time. Selecting a different operator closes the current one
 * if it is open, passes the Content of the assigned Stream, when both exist, to its FlushWrite,
 * and opens the new one if it is not already open. Selecting the operator that is already current
 * does nothing. Selecting null closes the current operator and leaves none selected.
 */
namespace Xceed.Pdf.Utils
{

    internal class Semaphore
    {
        private Operator _activeOperator;
        private Stream _stream;

        internal Semaphore()
        {
            _activeOperator = null;
            _stream = null;
        }

        internal Stream Stream {
            get {
                return _stream;
            }
            set {
                _stream = value;
            }
        }

        internal void Select(Operator op)
        {
            if ((object)_activeOperator != (object)op) {
                if (_activeOperator != null) {
                    if (_activeOperator.Active) {
                        // Close runs before FlushWrite, so anything Close emits, such as the ET of
                        // a text operator, is written before the flush.
                        _activeOperator.Close();
                        if (_stream != null) {
                            OutputStream stream = _stream.Content;
                            if (stream != null) {
                                _activeOperator.FlushWrite(stream);
                            }
                        }
                    }
                }
                if (op != null) {
                    if (!op.Active) {
                        op.Open();
                    }
                }
                _activeOperator = op;
            }
        }
    } //Class
}     //Namespace

/*
 * Places a named template resource on the page: Position stores an offset, and OutTemplate writes
 * a cm translation by that offset followed by Do, which paints the resource.
 */
namespace Xceed.Pdf.Utils
{

    internal class TemplateOperator : Operator
    {
        private float _xPos;
        private float _yPos;

        internal TemplateOperator()
        {
            _xPos = 0f;
            _yPos = 0f;
        }

        internal void Position(float x, float y)
        {
            _xPos = x;
            _yPos = y;
        }

        internal void OutTemplate(Template template)
        {
            if (_active) {
                if (template != null) {
                    // Because cm multiplies into the current matrix, the translation stays in
                    // effect after Do unless the caller restores an earlier saved state.
                    _stream.Write("1 0 0 1");
                    _stream.Write(" ");
                    _stream.Write(_xPos);
                    _stream.Write(" ");
                    _stream.Write(_yPos);
                    _stream.Write(" ");
                    _stream.Write("cm ");
                    _stream.Write("/");
                    _stream.Write(template.ResourceName());
                    _stream.Write(" Do");
                    _stream.Write((byte)'\n');
                    _empty = false;
                }
            }
        }
    } //Class
}     //Namespace

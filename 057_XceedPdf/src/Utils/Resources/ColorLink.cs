/*
 * Binds a name to a System.Drawing color. Equals matches a link by its name.
 */
using System;
using System.Drawing;


namespace Xceed.Pdf.Utils.Resources
{
    internal class ColorLink
    {
        private string _name;
        private Color _color;


        /// <summary>
        /// Starts with an empty name and Color.Transparent.
        /// </summary>
        internal ColorLink()
            : this(string.Empty, Color.Transparent)
        {
        }

        internal ColorLink(string name, Color color)
        {
            _name = name;
            _color = color;
        }


        #region Properties

        internal string Name
        {
            get
            {
                return (_name);
            }

            set
            {
                _name = value;
            }
        }

        internal Color Color
        {
            get
            {
                return (_color);
            }

            set
            {
                _color = value;
            }
        }
        #endregion

        #region Equals

        /// <summary>
        /// This is an ordinal, case-sensitive string comparison. It gives false when this link's
        /// name is null, and also when name is null. It overloads rather than overrides
        /// object.Equals.
        /// </summary>
        internal bool Equals(string name)
        {
            if ((_name != null) && (_name.Equals(name)))
            {
                return (true);
            }

            return (false);
        }
        #endregion
    }
}

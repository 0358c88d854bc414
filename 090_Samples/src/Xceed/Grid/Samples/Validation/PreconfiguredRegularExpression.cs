/*
 * Holds a named regular expression together with an example string. XmlSerializer writes the three
 * public properties as XML attributes and uses the public parameterless constructor to rebuild
 * instances. ToString gives the display text.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Validation;


namespace Xceed.Grid.Samples.Validation
{
    [Serializable]
    public class PreconfiguredRegularExpression
    {
        // Private members

        [XmlIgnore]
        private string m_regexName;

        [XmlIgnore]
        private string m_regex;

        [XmlIgnore]
        private string m_example;


        // Constructors

        public PreconfiguredRegularExpression()
        {
            // Needed for serialization.
        }

        /// <summary>
        /// Stores the values exactly as given. Null is accepted, and ToString prints it as empty
        /// text.
        /// </summary>
        public PreconfiguredRegularExpression( string regexName, string regex, string example )
        {
            m_regexName = regexName;
            m_regex = regex;
            m_example = example;
        }


        // Attributes

        [XmlAttribute]
        public string RegexName
        {
            get
            {
                return m_regexName;
            }
            set
            {
                m_regexName = value;
            }
        }

        /// <summary>
        /// The pattern text is kept as is; nothing here compiles or checks it.
        /// </summary>
        [XmlAttribute]
        public string Regex
        {
            get
            {
                return m_regex;
            }
            set
            {
                m_regex = value;
            }
        }

        [XmlAttribute]
        public string Example
        {
            get
            {
                return m_example;
            }
            set
            {
                m_example = value;
            }
        }

        public override string ToString()
        {
            // For example, name "Zip" with example "12345" gives "Zip ( 12345 ) ", including the
            // trailing space.
            return ( m_regexName + " ( " + Example + " ) " );
        }
    }
}

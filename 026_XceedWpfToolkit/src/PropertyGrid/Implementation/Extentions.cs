/*
 * Deep-copies an object by XML-serializing it into memory and reading it back, so only state that
 * XmlSerializer handles survives the copy.
 */
using System.IO;
using System.Xml.Serialization;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation
{
    public static class Extentions
    {
        public static object CloneXml(this object o)
        {
            // o must not be null, since its runtime type picks the serializer; the typed overload
            // below just casts the result.
            XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());
            MemoryStream memoryStream = new MemoryStream();
            xmlSerializer.Serialize(memoryStream, o);
            memoryStream.Position = 0;
            return xmlSerializer.Deserialize(memoryStream);
        }

        public static T CloneXml<T>(this object o)
        {
            return (T)o.CloneXml();
        }
    }
}

/*
 * Turns objects into XML text and back with XmlSerializer; the crypted file store uses it on each
 * side of encryption.
 */
using System.Xml.Serialization;
using System.IO;

namespace Galrivan.Mcn.Utils.UserAuthentification.Utils
{
    public static class XmlSerializerHelper
    {
        public static string ObjectToXmlText(object toSerialize)
        {
            // Uses the runtime type, so a derived instance writes its own extra public properties.
            var serialzer = new XmlSerializer(toSerialize.GetType());

            using (var writer = new StringWriter())
            {
                serialzer.Serialize(writer, toSerialize);

                return writer.ToString();
            }
        }

        public static T XmlTextToObject<T>(string xmlText)
        {
            // Reads as the requested T; XML written for an unrelated type fails to deserialize.
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xmlText))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }

}

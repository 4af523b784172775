/*
 * Reads an object of the given type back from an XML file with XmlSerializer; the using block
 * closes the file even when deserialization throws.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace SolvoRio.VPN.Common
{
    public class XMLSerializer
    {
        public object DeserializeFromFile(string filename, Type type)
        {
            using (FileStream stream = File.OpenRead(filename))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}

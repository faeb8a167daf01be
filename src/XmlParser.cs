/*
 * Serializes objects to and from XML files under Plugins/SanAndreasTrashMaster/ with
 * XmlSerializer. Each file name is relative to that root and gets .xml appended, so "Save/Save" is
 * Plugins/SanAndreasTrashMaster/Save/Save.xml. I/O and format errors are not caught here and reach
 * the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace San_Andreas_TrashMaster
{
    public static class XMLParser
    {
        private static readonly string sPath = "Plugins/SanAndreasTrashMaster/";
        /// <summary>
        /// Expects the file's root to be a serialized List of T.
        /// </summary>
        public static List<T> LoadListFromXML<T>(string fileName)
        {
            var serializer = new XmlSerializer(typeof(List<T>));
            using (TextReader fileStream = new StreamReader(sPath + fileName + ".xml"))
            {
                return (List<T>)serializer.Deserialize(fileStream);
            }
        }
        public static void SaveToXML<T>(T objectToSave, string fileName)
        {
            var serializer = new XmlSerializer(typeof(T));
            // StreamWriter creates the file or overwrites it.
            using (TextWriter fileStream = new StreamWriter(sPath + fileName + ".xml"))
            {
                serializer.Serialize(fileStream, objectToSave);
            }
        }

        public static T LoadFromXML<T>(string fileName)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var fileStream = new StreamReader(sPath + fileName + ".xml"))
            {
                return (T)serializer.Deserialize(fileStream);
            }
        }
    }
}

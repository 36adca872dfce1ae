/*
 * Holds one integer and writes it to an XML file with XmlSerializer, or reads it back. Save
 * overwrites the file, and Load throws if the file is missing.
 */
using System.IO;
using System.Xml.Serialization;

namespace FullVirusPanic
{
    public class HighScore
    {
        /// <summary>
        /// Public so XmlSerializer can write and read it.
        /// </summary>
        public int highScore;
        public void Save(string filename)
        {
            Stream stream = File.Create(filename);
            XmlSerializer serializer = new XmlSerializer(typeof(HighScore));
            serializer.Serialize(stream, this);
            stream.Close();
        }
        public static HighScore Load(string filename)
        {
            using (Stream stream = File.OpenRead(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(HighScore));
                return (HighScore)serializer.Deserialize(stream);
            }
        }
    }
}

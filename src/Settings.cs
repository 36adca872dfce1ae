/*
 * Holds the key bindings, defaulting to Space, Down and P, and saves or loads them as XML. When a
 * file lacks an element, XmlSerializer leaves that field at its default.
 */
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Xml.Serialization;



namespace FullVirusPanic
{
    public class Settings
    {
        public Keys Player1A = Keys.Space;
        public Keys Player1B = Keys.Down;
        public Keys Pause = Keys.P;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before
        /// filling fields.
        /// </summary>
        public Settings()
        {
        }
        public void Save(string filename)
        {
            Stream stream = File.Create(filename);
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            serializer.Serialize(stream, this);
            stream.Close();
        }
        public static Settings Load(string filename)
        {
            using (Stream stream = File.OpenRead(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                return (Settings)serializer.Deserialize(stream);
            }
        }
    }
}

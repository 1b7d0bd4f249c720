/*
 * Describes one move entry from the XML as a source path and a destination name, and classifies a
 * path as a directory ("d"), a file ("f") or missing (null).
 */
using System.IO;
using System.Xml.Serialization;

namespace Synero.PrepareProject.Model
{
    [XmlType(TypeName = "move")]
    public class Rename
    {
        [XmlAttribute("src")]
        public string Source { get; set; }

        [XmlAttribute("dest")]
        public string Destination { get; set; }


        public static string GetElementType(string path)
        {
            if (Directory.Exists(path))
            {
                return "d";
            }
            if (File.Exists(path))
            {
                return "f";
            }
            return null;
        }

    }
}

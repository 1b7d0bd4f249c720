using System.Xml.Serialization;

namespace Synero.PrepareProject.Model
{
    [XmlType(TypeName = "cmd")]
    public class FindReplace
    {

        [XmlAttribute("find")]
        public string Find { get; set; }

        [XmlAttribute("replace")]
        public string Replace { get; set; }

        /// <summary>
        /// Counts overlapping matches: "aa" in "aaa" gives 2, while string.Replace substitutes only
        /// 1, so the count can exceed the replacements made. An empty needle matches at every index
        /// and the end, then throws when the position passes the end.
        /// </summary>
        public static int CountOccurences(string needle, string haystack)
        {
            var count = 0;
            var position = 0;
            while ((position = haystack.IndexOf(needle, position)) != -1)
            {
                count++;
                // Advancing by one, not the needle length, is what makes matches overlap.
                position ++; // slow but enough for prepare project
            }
            return count;
        }
    }
}

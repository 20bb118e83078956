using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace MiraLor.Promotions
{
    /// <summary>
    /// Reads and writes the promotions file, &lt;Promotions&gt;&lt;Promotion&gt;...&lt;/Promotion&gt;&lt;/Promotions&gt;;
    /// the promotions feed uses the same XML.
    /// </summary>
    public class PromotionsXmlSerializer
    {
        // Built once: serializers made with a root attribute are not cached by the framework.
        private static readonly XmlSerializer serializer =
            new XmlSerializer(typeof(List<Promotion>), new XmlRootAttribute("Promotions"));

        private readonly object sync = new object();
        private readonly string filePath;

        public PromotionsXmlSerializer(string filePath)
        {
            this.filePath = filePath;
        }

        public static List<Promotion> Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (List<Promotion>) serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// No file yet gives an empty list.
        /// </summary>
        public List<Promotion> Read()
        {
            lock (sync)
            {
                if (!File.Exists(filePath))
                {
                    return new List<Promotion>();
                }
                using (var stream = File.OpenRead(filePath))
                {
                    return (List<Promotion>) serializer.Deserialize(stream);
                }
            }
        }

        public void Write(IEnumerable<Promotion> promotions)
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                using (var stream = File.Create(filePath))
                {
                    serializer.Serialize(stream, promotions.ToList());
                }
            }
        }

        /// <summary>
        /// Reads the file, lets change edit the list and writes it back, all under one lock.
        /// </summary>
        public void Modify(Action<List<Promotion>> change)
        {
            lock (sync)
            {
                List<Promotion> promotions = Read();
                change(promotions);
                Write(promotions);
            }
        }
    }
}

// Stand-in for the Windows Runtime XmlDocument that carries toast XML (Windows shell toast notifications): wraps System.Xml.XmlDocument.
namespace Windows.Data.Xml.Dom
{
    public class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            document.LoadXml(xml);
        }

        public string GetXml()
        {
            return document.OuterXml;
        }
    }
}

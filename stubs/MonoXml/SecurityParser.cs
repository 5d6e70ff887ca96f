// Stand-in for Mono.Xml.SecurityParser (Mono's small XML reader, not served by any registry):
// parses XML text into System.Security.SecurityElement trees with System.Xml.
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        SecurityElement m_Root;

        public void LoadXml(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            m_Root = Convert(document.DocumentElement);
        }

        public SecurityElement ToXml() { return m_Root; }

        static SecurityElement Convert(XmlElement element)
        {
            var result = new SecurityElement(element.Name);
            foreach (XmlAttribute attribute in element.Attributes) result.AddAttribute(attribute.Name, SecurityElement.Escape(attribute.Value));
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement) result.AddChild(Convert((XmlElement)child));
                else if (child is XmlText || child is XmlCDataSection) result.Text = SecurityElement.Escape(child.Value.Trim());
            }
            return result;
        }
    }
}

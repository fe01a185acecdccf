/*
 * Loads XML text into an XmlDocument and copies it into an AgXmlNode tree, keeping attributes and
 * element children and dropping text, comments and all other node kinds.
 */
using System.Xml;

namespace Velrivex.Xml {
    /// Parses XML text into a document node whose children are the top-level elements.
    public class AgXmlReader {
        public AgXmlNode Read(string xmlText) {
            XmlDocument document = new XmlDocument();
            // Malformed text makes LoadXml throw an XmlException; nothing is returned then.
            document.LoadXml(xmlText);
            // The returned node stands for the document itself and has an empty tag. Its only
            // child is the root element.
            return Convert(document, "");
        }

        private static AgXmlNode Convert(XmlNode source, string tagName) {
            AgXmlNode node = new AgXmlNode(tagName);
            // The XmlDocument node has no Attributes collection (null), so this check is what lets
            // the first call through.
            if (source.Attributes != null) {
                foreach (XmlAttribute attribute in source.Attributes) {
                    node.SetAttribute(attribute.Name, attribute.Value);
                }
            }
            foreach (XmlNode child in source.ChildNodes) {
                if (child.NodeType == XmlNodeType.Element) {
                    node.Children.Add(Convert(child, child.Name));
                }
            }
            return node;
        }
    }
}

/*
 * Base class for nodes in the condition tree. Each node holds a true branch and a false branch.
 * Subclasses supply the test and a type tag. CheckCondition chooses the branch that
 * ConditionsTree.Run visits next, and SaveToFile writes the node and its subtrees as nested XML.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AI
{
    public abstract class ConditionsTreeNode
    {
        ConditionsTreeNode _falseResultNode;
        ConditionsTreeNode _trueResultNode;

        protected abstract ConditionsTreeNodeType GetNodeType();
        protected abstract bool CheckInternalCondition();

        protected ConditionsTreeNode()
        {
            _falseResultNode = null;
            _trueResultNode = null;
        }

        /// <summary>
        /// Returns null when the chosen branch is unset, and that ends the walk.
        /// </summary>
        public ConditionsTreeNode CheckCondition(ConditionsTreeResult result)
        {
            if (CheckInternalCondition())
            {
                return _trueResultNode;
            }

            return _falseResultNode;
        }

        public void SaveToFile(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Node");
            // Writes the enum name, for example "AtWar", as the type attribute.
            xmlWriter.WriteAttributeString("type", GetNodeType().ToString());

            // Unset branches are left out, so a leaf is written as a single Node element.
            if (_trueResultNode != null)
            {
                xmlWriter.WriteStartElement("TrueNode");
                _trueResultNode.SaveToFile(xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (_falseResultNode != null)
            {
                xmlWriter.WriteStartElement("FalseNode");
                _falseResultNode.SaveToFile(xmlWriter);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
        }
    }
}

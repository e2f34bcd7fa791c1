/*
 * Represents one configuration element as a key, a text value, a list of attributes and a list of
 * child nodes, and converts it to and from System.Xml elements. Writing builds only this node's
 * own element, with its text and attributes. Reading fills the key, the text and, for the XmlNode
 * overload, the attributes from an existing node. It creates no child nodes.
 */
using System.Linq;
using System.Xml;

namespace telvenia.data {
    /// <summary>
    /// 配置节点类
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    public class IXmlNode : IXmlItem {
        //属性列表
        private telvenia.collections.ItemCollection m_atts;
        //子节点，配置目录，字典列表
        private IXmlNodeCollection m_items;

        //创建配置节点
        internal IXmlNode(string _key, string _value, string _description):base(_key, _value, _description) {
            // Both lists start empty, so Attributes and Items are non-null until Dispose.
            m_atts = new collections.ItemCollection();
            m_items = new IXmlNodeCollection();
        }
        //释放配置节点
        public override void Dispose() {
            // Disposing the child collection disposes every child node it holds. After this, Items
            // returns null, while Attributes stays in place.
            m_items.Dispose();
            m_items = null;

            base.Dispose();
        }

        //属性列表
        public collections.ItemCollection Attributes { get { return m_atts; } }
        //子节点，配置目录，字典列表
        public IXmlNodeCollection Items { get { return m_items; } }
        //添加属性
        public void AddAttrib(string _name, string _text) {
            if (string.IsNullOrEmpty(_name)) { return; }
            //添加属性，如果已经存在，就更新属性文本
            if (m_atts.ContainsKey(_name)) { m_atts[_name].Text = _text; }
            else {   m_atts.Add(new collections.Item(0, _name, _text)); }
        }
        //填写指定的文档结构，返回xml节点
        internal XmlNode ToXmlNodeInternal(XmlDocument _doc) {
            //创建xml节点
            XmlElement element = _doc.CreateElement(this.Key);
            // An empty Text writes no inner text; the attributes are written either way.
            if (!string.IsNullOrEmpty(this.Text)) {
                //内容节点
                if (this.Items.Count == 0) {
                    // Text is written as inner text only for a leaf; a node with children writes
                    // just its attributes here.
                    element.InnerText = this.Text;
                }
            }
            //设置属性
            XmlAttribute attribute;
            for (int i = 0; i < m_atts.Count; i++) {
                attribute = _doc.CreateAttribute(m_atts[i].Key);
                attribute.Value = m_atts[i].Text;
                element.Attributes.Append(attribute);
            }
            return element;
        }
        //加载XML节点
        internal void FromXmlNodeInternal(XmlNode _element) {
            // Attributes are appended as they are read, with no check for names already in the
            // list, so calling this on a node that already has attributes adds duplicates.
            this.Key = _element.Name;
            string key, value;
            for (int i = 0; i < _element.Attributes.Count; i++) {
                key = _element.Attributes[i].Name;
                value = _element.Attributes[i].Value;
                m_atts.Add(new collections.Item(key, value));
            }
            //没有子节点，用内部文本作为值
            if (_element.ChildNodes.Count == 0) {
                this.Text = _element.InnerText;
            }
        }
        //加载节点
        internal void FromXmlNodeInternal(XmlElement _element) {
            // Unlike the XmlNode overload, this one copies no attributes. For an element with
            // children, its first attribute's value becomes Text, e.g. <db name="main"><x/></db>
            // gives Text "main".
            this.Key = _element.Name;
            //没有子节点，用内部文本作为值
            if (_element.ChildNodes.Count == 0) {
                this.Text = _element.InnerText;
            } else {
                if (_element.Attributes.Count > 0) {
                    this.Text = _element.Attributes[0].Value;
                }
            }
        }//func-end
    }//cls-end
}

/*
 * A QBXML document loaded for reading: Load parses it, MoveTo moves to the element a path names
 * ("/QBXML/QBXMLMsgsRs/[1]" is the first element in QBXMLMsgsRs, "Name[2]" the second Name) and
 * the other members read that element: its attributes, its children as QbNodes, its name, text
 * and XML.
 */
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace DataAccess
{
	internal class QbXmlDocument
	{
		private XDocument document;
		private XContainer current;
		private string path = "/";
		private bool ignoreWhitespace;

		/// <summary>The element MoveTo moved to.</summary>
		public QbNode CurrentNode
		{
			get { return new QbNode((XElement)this.current); }
		}

		/// <summary>Empties the document.</summary>
		public void Clear()
		{
			this.document = null;
			this.current = null;
			this.path = "/";
		}

		/// <summary>Whether Load drops the white space between elements.</summary>
		public void SetIgnoreWhitespace(bool ignoreWhitespace)
		{
			this.ignoreWhitespace = ignoreWhitespace;
		}

		public void Load(string xml)
		{
			try
			{
				this.document = XDocument.Parse(xml, this.ignoreWhitespace ? LoadOptions.None : LoadOptions.PreserveWhitespace);
			}
			catch (XmlException e)
			{
				throw new QbParseException(901, "Error in XML Parser: " + e.Message);
			}
			this.current = this.document;
			this.path = "/";
		}

		/// <summary>Moves to the element of the path, from the top for a path that starts with '/'.</summary>
		public void MoveTo(string path)
		{
			XContainer found = this.Find(path);
			if (found == null)
			{
				throw new QbParseException(902, "XPath not found: " + path);
			}
			this.current = found;
			this.path = path.StartsWith("/") ? path : this.path.TrimEnd('/') + "/" + path;
		}

		public bool HasPath(string path)
		{
			return this.Find(path) != null;
		}

		private XContainer Find(string path)
		{
			XContainer node = path.StartsWith("/") ? this.document : this.current;
			foreach (string step in path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				if (node == null)
				{
					return null;
				}
				int open = step.IndexOf('[');
				string name = open == -1 ? step : step.Substring(0, open);
				int index = open == -1 ? 1 : int.Parse(step.Substring(open + 1, step.Length - open - 2));
				XContainer next = null;
				foreach (XElement child in node.Elements())
				{
					if ((name.Length == 0 || child.Name.LocalName == name) && --index == 0)
					{
						next = child;
						break;
					}
				}
				node = next;
			}
			return node;
		}

		/// <summary>The path MoveTo moved to.</summary>
		public string GetPath()
		{
			return this.path;
		}

		/// <summary>The number of attributes of the element.</summary>
		public int GetAttributeCount()
		{
			int count = 0;
			foreach (XAttribute attribute in ((XElement)this.current).Attributes())
			{
				count++;
			}
			return count;
		}

		public string GetAttributeName(int index)
		{
			return this.Attribute(index).Name.LocalName;
		}

		public string GetAttributeValue(int index)
		{
			return this.Attribute(index).Value;
		}

		private XAttribute Attribute(int index)
		{
			XAttribute attribute = ((XElement)this.current).FirstAttribute;
			for (; index > 0; index--)
			{
				attribute = attribute.NextAttribute;
			}
			return attribute;
		}

		/// <summary>The value of the element's attribute, or "" without one.</summary>
		public string GetAttribute(string name)
		{
			XAttribute attribute = ((XElement)this.current).Attribute(name);
			return attribute == null ? "" : attribute.Value;
		}

		/// <summary>The XML inside the element.</summary>
		public string GetInnerXml()
		{
			return Inner(this.current);
		}

		/// <summary>The child elements, as QbNodes.</summary>
		public ObjectList GetChildren()
		{
			return QbNode.Children(this.current);
		}

		/// <summary>The node's XML, its own tags included.</summary>
		public string GetOuterXml(QbNode node)
		{
			return node.Element.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>The XML inside the node.</summary>
		public string GetInnerXml(QbNode node)
		{
			return Inner(node.Element);
		}

		public int GetChildCount()
		{
			return this.GetChildren().Size();
		}

		public string GetValue()
		{
			return ((XElement)this.current).Value;
		}

		public string GetName()
		{
			return ((XElement)this.current).Name.LocalName;
		}

		/// <summary>Decodes the XML entities of a text.</summary>
		public static string DecodeEntities(string text)
		{
			return WebUtility.HtmlDecode(text);
		}

		private static string Inner(XContainer node)
		{
			string xml = "";
			foreach (XNode child in node.Nodes())
			{
				xml += child.ToString(SaveOptions.DisableFormatting);
			}
			return xml;
		}
	}

	/// <summary>An element of a QbXmlDocument.</summary>
	internal class QbNode
	{
		internal readonly XElement Element;

		public QbNode(XElement element)
		{
			this.Element = element;
		}

		public string GetName()
		{
			return this.Element.Name.LocalName;
		}

		public string GetValue()
		{
			return this.Element.Value;
		}

		/// <summary>The number of child elements.</summary>
		public int GetChildCount()
		{
			return this.GetChildren().Size();
		}

		public ObjectList GetChildren()
		{
			return Children(this.Element);
		}

		internal static ObjectList Children(XContainer node)
		{
			ObjectList children = new ObjectList();
			foreach (XElement child in node.Elements())
			{
				children.Add(new QbNode(child));
			}
			return children;
		}
	}
}

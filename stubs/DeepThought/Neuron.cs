// Stand-in for the outside DeepThought library: a Neuron tree read from XML text. An element's
// attributes become its first child neurons, typed by the attribute name, with the attribute's
// text as value; its child elements follow.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DeepThought
{
	public class NeuronValue
	{
		readonly string _text;
		public NeuronValue(string text) { _text = text; }
		public string String { get { return _text; } }
		public string getText() { return _text; }
		public bool getBoolean() { return _text == "1" || string.Equals(_text, "true", StringComparison.OrdinalIgnoreCase); }
		public double getNumber() { return double.Parse(_text, CultureInfo.InvariantCulture); }
	}

	public class Neuron : IEnumerable<Neuron>
	{
		public static bool cheapMode;

		readonly string _type;
		readonly NeuronValue _value;
		readonly List<Neuron> _children = new List<Neuron>();

		public Neuron(string type, string value)
		{
			_type = type;
			_value = value != null ? new NeuronValue(value) : null;
		}

		/// <summary>The root element of the XML text, or null where the text does not parse.</summary>
		public static Neuron generate(string xml)
		{
			XmlDocument doc = new XmlDocument();
			try { doc.LoadXml(xml); }
			catch (XmlException) { return null; }
			return FromElement(doc.DocumentElement);
		}

		static Neuron FromElement(XmlElement element)
		{
			string text = null;
			foreach (XmlNode node in element.ChildNodes)
				if (node is XmlText || node is XmlCDataSection) text = (text ?? "") + node.Value;
			Neuron neuron = new Neuron(element.Name, text);
			foreach (XmlAttribute attribute in element.Attributes) neuron._children.Add(new Neuron(attribute.Name, attribute.Value));
			foreach (XmlNode node in element.ChildNodes)
				if (node is XmlElement) neuron._children.Add(FromElement((XmlElement)node));
			return neuron;
		}

		public string getType() { return _type; }
		public NeuronValue getValue() { return _value; }
		public NeuronValue Value { get { return _value; } }
		public int numChildren { get { return _children.Count; } }

		public Neuron tryGetChild(string type)
		{
			foreach (Neuron child in _children) if (child._type == type) return child;
			return null;
		}

		/// <summary>Depth-first, in document order.</summary>
		public Neuron tryFind(string type)
		{
			foreach (Neuron child in _children)
			{
				if (child._type == type) return child;
				Neuron found = child.tryFind(type);
				if (found != null) return found;
			}
			return null;
		}

		public IEnumerator<Neuron> GetEnumerator() { return _children.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Registers the node type names that neurons are made for.</summary>
	public static class NeuronFactoryStore
	{
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		public static void add<T>(string typeName) where T : Neuron { _types[typeName] = typeof(T); }
		public static bool has(string typeName) { return _types.ContainsKey(typeName); }
	}
}

// Stand-in for the method editor host's library Brimerel.MethodEditor.Link.Toolbox (with .Serialization):
// the toolbox, the method the user builds, and saving and opening it as XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Link.Toolbox
{
  /// <summary>The services of the editor that the nodes use.</summary>
  public interface IToolbox
  {
    /// <summary>The instrument values.</summary>
    object InstrumentValues { get; }
    /// <summary>Writes and reads values.</summary>
    ISerializeToolbox SerializeToolbox { get; }
    /// <summary>Makes child a child of parent.</summary>
    void EstablishLink(IAction parent, IAction child, IAction third);
    /// <summary>Creates a presenter of time ranges.</summary>
    IUiRange CreateTimeRangePresenter(decimal minimum, decimal maximum, int fractionalDigits, decimal minimumDuration, bool p5 = false, string unit = null, IList<IValueReplacement> p7 = null, IList<IValueReplacement> p8 = null);
    /// <summary>Creates a unit list from a text such as "s;ms=0.001".</summary>
    IList<IUnit> CreateUnitList(string units);
    /// <summary>Creates a presenter of ranges.</summary>
    IUiRange CreateRangePresenter(decimal minimum, decimal maximum, int fractionsRange, decimal p4, bool p5, IList<IUnit> units, IList<IValueReplacement> minimumReplacements, IList<IValueReplacement> maximumReplacements, object p9, object p10);
    /// <summary>Creates a range.</summary>
    IRange CreateRange(decimal start, decimal end);
  }

  /// <summary>The toolbox of the stand-in editor.</summary>
  public class MethodToolbox : IToolbox
  {
    /// <summary>Creates the toolbox for the given instrument values.</summary>
    public MethodToolbox(InstrumentValues instrumentValues)
    {
      InstrumentValues = instrumentValues;
      SerializeToolbox = new SerializeToolbox();
    }
    /// <inheritdoc />
    public object InstrumentValues { get; private set; }
    /// <inheritdoc />
    public ISerializeToolbox SerializeToolbox { get; private set; }
    /// <inheritdoc />
    public void EstablishLink(IAction parent, IAction child, IAction third)
    {
      ((PrometheusAction)child).Parent = parent;
      ((PrometheusAction)parent).Children.Add(child);
    }
    /// <inheritdoc />
    public IUiRange CreateTimeRangePresenter(decimal minimum, decimal maximum, int fractionalDigits, decimal minimumDuration, bool p5 = false, string unit = null, IList<IValueReplacement> p7 = null, IList<IValueReplacement> p8 = null)
    {
      return new RangePresenter(() => minimum, () => maximum, () => maximum, () => minimumDuration, fractionalDigits, 0, CreateUnitList(unit ?? ""), p7, p8);
    }
    /// <inheritdoc />
    public IList<IUnit> CreateUnitList(string units) { return Unit.ParseUnits(units); }
    /// <inheritdoc />
    public IUiRange CreateRangePresenter(decimal minimum, decimal maximum, int fractionsRange, decimal p4, bool p5, IList<IUnit> units, IList<IValueReplacement> minimumReplacements, IList<IValueReplacement> maximumReplacements, object p9, object p10)
    {
      return new RangePresenter(() => minimum, () => maximum, () => maximum, () => p4, fractionsRange, 0, units, minimumReplacements, maximumReplacements);
    }
    /// <inheritdoc />
    public IRange CreateRange(decimal start, decimal end) { return new Range(start, end); }
  }

  /// <summary>A toolbox entry that the user does not see; the editor creates loaded nodes from it.</summary>
  public class HiddenTool : INodeInfo
  {
    /// <summary>Creates the entry.</summary>
    public HiddenTool(INode node) { Node = node; }
    /// <inheritdoc />
    public INode Node { get; private set; }
  }

  /// <summary>A toolbox entry in a template group.</summary>
  public class ToolTemplate : INodeInfo
  {
    /// <summary>Creates the entry.</summary>
    public ToolTemplate(INode node, string templates) { Node = node; Templates = templates; }
    /// <inheritdoc />
    public INode Node { get; private set; }
    /// <summary>The template group.</summary>
    public string Templates { get; private set; }
  }

  /// <summary>The method that the user builds: the host's part of adding, saving and opening experiments.</summary>
  public class MethodDocument
  {
    private readonly List<PrometheusAction> m_experiments = new List<PrometheusAction>();

    /// <summary>Creates an empty method for the given toolbox and its entries.</summary>
    public MethodDocument(IToolbox toolbox, IList<INodeInfo> tools)
    {
      Toolbox = toolbox;
      Tools = tools;
    }

    /// <summary>The toolbox.</summary>
    public IToolbox Toolbox { get; private set; }
    /// <summary>The toolbox entries.</summary>
    public IList<INodeInfo> Tools { get; private set; }
    /// <summary>The top-level experiments of the method.</summary>
    public IList<PrometheusAction> Experiments { get { return m_experiments; } }
    /// <summary>The instrument values.</summary>
    public InstrumentValues InstrumentValues { get { return (InstrumentValues)Toolbox.InstrumentValues; } }

    /// <summary>Adds a new experiment made from the template, with its children.</summary>
    public PrometheusAction Add(INodeInfo template)
    {
      PrometheusAction ret_val = CreateFrom((PrometheusAction)template.Node);
      m_experiments.Add(ret_val);
      return ret_val;
    }

    private PrometheusAction CreateFrom(PrometheusAction prototype)
    {
      PrometheusAction node = prototype.CreateNewInstanceForHost();
      node.New();
      foreach (PrometheusAction child in prototype.Children.ToList())
      {
        Toolbox.EstablishLink(node, CreateFrom(child), null);
      }
      return node;
    }

    /// <summary>Saves the global settings and the experiments to an XML file.</summary>
    public void Save(string path)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement root = doc.CreateElement("Method");
      doc.AppendChild(root);
      XmlElement settings = doc.CreateElement("GlobalSettings");
      root.AppendChild(settings);
      ISerializationDictionary values = InstrumentValues.GetSegmentSettings(0);
      if (values != null) Toolbox.SerializeToolbox.Serialize(settings, ((SerializationDictionary)values).Items);
      XmlElement experiments = doc.CreateElement("Experiments");
      root.AppendChild(experiments);
      List<PrometheusAction> nodes = AllNodes().ToList();
      Counter counter = new Counter();
      foreach (PrometheusAction node in nodes) node.SerializationPrepare(counter);
      foreach (PrometheusAction node in nodes) node.Serialize(experiments);
      doc.Save(path);
    }

    /// <summary>Replaces the method by the one in the XML file.</summary>
    public void Open(string path)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(path);
      XmlNode settings = doc.SelectSingleNode("/Method/GlobalSettings");
      XmlNode experiments = doc.SelectSingleNode("/Method/Experiments");
      if (settings == null || experiments == null) throw new InvalidDataException("The file " + path + " holds no method.");
      List<PrometheusAction> nodes = new List<PrometheusAction>();
      foreach (XmlElement element in experiments.ChildNodes.OfType<XmlElement>())
      {
        PrometheusAction prototype = Tools.OfType<HiddenTool>().Select(t => t.Node as PrometheusAction).FirstOrDefault(n => n != null && n.XmlNameForHost == element.Name);
        if (prototype == null) throw new InvalidDataException("The method names an unknown experiment: " + element.Name);
        PrometheusAction node = prototype.CreateNewInstanceForHost();
        node.DeserializeForHost(element);
        nodes.Add(node);
      }
      InstrumentValues.SetSegmentSettings(0, InstrumentValues.SetSegmentSettingsPrepare(settings.ChildNodes.OfType<XmlNode>().ToList()));
      foreach (PrometheusAction node in nodes)
      {
        PrometheusAction parent = nodes.FirstOrDefault(n => n != node && node.DdMasterIdForHost != 0 && n.MasterId == node.DdMasterIdForHost);
        if (parent != null) Toolbox.EstablishLink(parent, node, null);
      }
      foreach (PrometheusAction node in nodes) node.FinishDeserialization();
      m_experiments.Clear();
      m_experiments.AddRange(nodes.Where(n => n.Parent == null));
    }

    /// <summary>Every node of the method, each parent before its children.</summary>
    public IEnumerable<PrometheusAction> AllNodes()
    {
      Stack<PrometheusAction> open = new Stack<PrometheusAction>(Enumerable.Reverse(m_experiments));
      while (open.Count > 0)
      {
        PrometheusAction node = open.Pop();
        yield return node;
        foreach (PrometheusAction child in node.Children.Reverse()) open.Push(child);
      }
    }
  }
}

namespace Brimerel.MethodEditor.Link.Toolbox.Serialization
{
  /// <summary>Gives the numbers of the nodes when a method is saved.</summary>
  public interface ICounter
  {
    /// <summary>The next number.</summary>
    int Next();
  }

  /// <summary>Attributes of a stored value.</summary>
  public interface ISerializationAttributes
  {
  }

  /// <summary>One stored value.</summary>
  public interface ISerializationObject
  {
    /// <summary>The name of the value.</summary>
    string Name { get; }
    /// <summary>The value as text.</summary>
    string Value { get; }
  }

  /// <summary>The stored values of a node or of the global settings.</summary>
  public interface ISerializationDictionary
  {
    /// <summary>Reads the first value of the key as a number.</summary>
    decimal RetrieveDecimal(string key, out ISerializationAttributes attributes, IList<IUnit> units);
    /// <summary>Whether the key is stored.</summary>
    bool Contains(string key);
    /// <summary>All values of the key, in their order.</summary>
    IList<string> RetrieveStrings(string key);
  }

  /// <summary>Writes and reads stored values.</summary>
  public interface ISerializeToolbox
  {
    /// <summary>Makes a stored value.</summary>
    ISerializationObject Encapsulate(string name, decimal value);
    /// <summary>Writes the values as child elements of parent.</summary>
    void Serialize(XmlNode parent, IEnumerable<ISerializationObject> items);
    /// <summary>Makes a dictionary of the values.</summary>
    ISerializationDictionary ToDictionary(IEnumerable<ISerializationObject> items);
    /// <summary>Reads the values of the given elements.</summary>
    ISerializationDictionary Deserialize(IEnumerable<XmlNode> nodes);
  }

  /// <summary>A unit in which values are entered, such as "ms" with factor 0.001.</summary>
  public interface IUnit
  {
    /// <summary>The name of the unit.</summary>
    string Name { get; }
    /// <summary>The factor to the first unit of the list.</summary>
    decimal Factor { get; }
  }

  /// <summary>A plain unit.</summary>
  public class Unit : IUnit
  {
    /// <summary>Creates the unit.</summary>
    public Unit(string name, decimal factor) { Name = name; Factor = factor; }
    /// <inheritdoc />
    public string Name { get; private set; }
    /// <inheritdoc />
    public decimal Factor { get; private set; }

    /// <summary>Parses a unit list such as "s;ms=0.001;min=60"; a unit without a factor has factor 1.</summary>
    public static IList<IUnit> ParseUnits(string units)
    {
      List<IUnit> ret_val = new List<IUnit>();
      foreach (string part in units.Split(';'))
      {
        string[] pair = part.Split('=');
        ret_val.Add(new Unit(pair[0].Trim(), pair.Length > 1 ? decimal.Parse(pair[1], CultureInfo.InvariantCulture) : 1m));
      }
      return ret_val;
    }

    /// <summary>Reads a number with an optional unit of units, such as "0.5 s", in the first unit of the list.</summary>
    public static decimal ParseValue(string text, IList<IUnit> units, CultureInfo culture)
    {
      Match match = Regex.Match(text, @"^\s*([-+]?[\d.,]+(?:[eE][-+]?\d+)?)\s*(\S*)\s*$");
      decimal value;
      if (!match.Success || !decimal.TryParse(match.Groups[1].Value, NumberStyles.Number | NumberStyles.AllowExponent, culture, out value)) throw new FormatException("'" + text + "' is not a number.");
      IUnit unit = units.FirstOrDefault(u => string.Equals(u.Name, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
      if (unit == null && match.Groups[2].Value.Length > 0) throw new FormatException("'" + match.Groups[2].Value + "' is not a known unit.");
      return value * (unit != null ? unit.Factor : 1m);
    }
  }

  /// <summary>A plain counter.</summary>
  public class Counter : ICounter
  {
    private int m_last;
    /// <inheritdoc />
    public int Next() { return ++m_last; }
  }

  /// <summary>A plain stored value.</summary>
  public class SerializationObject : ISerializationObject
  {
    /// <summary>Creates the value.</summary>
    public SerializationObject(string name, string value) { Name = name; Value = value; }
    /// <inheritdoc />
    public string Name { get; private set; }
    /// <inheritdoc />
    public string Value { get; private set; }
  }

  /// <summary>A plain dictionary of stored values.</summary>
  public class SerializationDictionary : ISerializationDictionary
  {
    /// <summary>Creates the dictionary.</summary>
    public SerializationDictionary(IEnumerable<ISerializationObject> items) { Items = items.ToList(); }
    /// <summary>The values, in their order.</summary>
    public IList<ISerializationObject> Items { get; private set; }
    /// <inheritdoc />
    public bool Contains(string key) { return Items.Any(i => i.Name == key); }
    /// <inheritdoc />
    public IList<string> RetrieveStrings(string key) { return Items.Where(i => i.Name == key).Select(i => i.Value).ToList(); }
    /// <inheritdoc />
    public decimal RetrieveDecimal(string key, out ISerializationAttributes attributes, IList<IUnit> units)
    {
      attributes = null;
      ISerializationObject item = Items.FirstOrDefault(i => i.Name == key);
      if (item == null) throw new KeyNotFoundException("The stored values hold no " + key + ".");
      return decimal.Parse(item.Value, NumberStyles.Number, CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Writes values as elements that hold their text, and reads them back.</summary>
  public class SerializeToolbox : ISerializeToolbox
  {
    /// <inheritdoc />
    public ISerializationObject Encapsulate(string name, decimal value)
    {
      return new SerializationObject(name, value.ToString(CultureInfo.InvariantCulture));
    }
    /// <inheritdoc />
    public void Serialize(XmlNode parent, IEnumerable<ISerializationObject> items)
    {
      XmlDocument doc = parent.OwnerDocument ?? (XmlDocument)parent;
      foreach (ISerializationObject item in items)
      {
        XmlElement element = doc.CreateElement(item.Name);
        element.InnerText = item.Value;
        parent.AppendChild(element);
      }
    }
    /// <inheritdoc />
    public ISerializationDictionary ToDictionary(IEnumerable<ISerializationObject> items) { return new SerializationDictionary(items); }
    /// <inheritdoc />
    public ISerializationDictionary Deserialize(IEnumerable<XmlNode> nodes)
    {
      return new SerializationDictionary(nodes.OfType<XmlElement>().Select(e => new SerializationObject(e.Name, e.InnerText)));
    }
  }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Brimerel.MethodEditor.Freya;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.Toolbox;
using Xunit;

// One thread, as in the editor: the runtime's first lookup of a type's description provider is not thread-safe.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Freya.Tests
{
  /// <summary>Does the host's part, as the example host does: loads the plug-in and builds a method.</summary>
  internal class Host
  {
    public Host()
    {
      Values = new UhmrValues(string.Empty, null);
      Toolbox = new MethodToolbox(Values);
      IFactory factory = Factories.Get().SelectMany(p => p.MethodEditorFactories).Single();
      factory.Toolbox = Toolbox;
      Nodes = factory.GetNodes();
      Method = new MethodDocument(Toolbox, Nodes);
    }

    public UhmrValues Values { get; private set; }
    public MethodToolbox Toolbox { get; private set; }
    public IList<INodeInfo> Nodes { get; private set; }
    public MethodDocument Method { get; private set; }

    public ToolTemplate Template(string name)
    {
      return Nodes.OfType<ToolTemplate>().Single(t => ((PrometheusAction)t.Node).PublicName == name);
    }

    /// <summary>Adds a new experiment from the template with the given name.</summary>
    public PrometheusAction Add(string name) { return Method.Add(Template(name)); }

    public const string FullMs = "Full MS — SIM";
    public const string Aif = "AIF — MS/MS";
    public const string TopN = "Full MS / dd-MS² (TopN)";
  }

  /// <summary>Reads and writes a view's properties as the property grid does, by display name and through the property's converter.</summary>
  internal class Grid : ITypeDescriptorContext
  {
    private Grid(object instance, PropertyDescriptor property) { Instance = instance; PropertyDescriptor = property; }

    public object Instance { get; private set; }
    public PropertyDescriptor PropertyDescriptor { get; private set; }
    public IContainer Container { get { return null; } }
    public object GetService(Type serviceType) { return null; }
    public void OnComponentChanged() { }
    public bool OnComponentChanging() { return true; }

    public static PropertyDescriptor Property(object view, string displayName)
    {
      return TypeDescriptor.GetProperties(view).Cast<PropertyDescriptor>().First(p => p.DisplayName == displayName && !p.IsReadOnly);
    }

    public static string Get(object view, string displayName)
    {
      PropertyDescriptor property = Property(view, displayName);
      return property.Converter.ConvertToString(new Grid(view, property), CultureInfo.InvariantCulture, property.GetValue(view));
    }

    public static void Set(object view, string displayName, string text)
    {
      PropertyDescriptor property = Property(view, displayName);
      property.SetValue(view, property.Converter.ConvertFromString(new Grid(view, property), CultureInfo.InvariantCulture, text));
    }

    public static object View(PrometheusAction node) { return node.PropertyContent; }
  }
}

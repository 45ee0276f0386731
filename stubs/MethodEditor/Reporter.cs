// Stand-in for the method editor host's library Brimerel.MethodEditor.Generic.Reporter: reporters that
// write one line per reported value.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.MethodEditor.Generic.Reporter
{
  /// <summary>Collects the values that a view reports, one line per value: group, display name, value.</summary>
  public abstract class Reporter
  {
    private readonly Stack<string> m_groups = new Stack<string>();

    /// <summary>Whether the reporter keeps a CFR 21 record.</summary>
    public abstract bool SupportsCfr21 { get; }
    /// <summary>The culture of the report.</summary>
    public virtual CultureInfo Culture { get { return CultureInfo.CurrentCulture; } }
    /// <summary>The view whose values are reported where no source is given.</summary>
    protected object Source { get; set; }
    /// <summary>Writes one reported value.</summary>
    protected abstract void Write(string group, string displayName, string value);

    /// <summary>Opens a group.</summary>
    public void StackNewGroups(string group) { m_groups.Push(group); }
    /// <summary>Closes the current group and opens the given one.</summary>
    public void PopStackNewGroups(string group)
    {
      if (m_groups.Count > 0) m_groups.Pop();
      m_groups.Push(group);
    }

    /// <summary>Reports a property of the view.</summary>
    public void AddValue(string property, PrometheusElements element) { AddValue(Source, property, element); }
    /// <summary>Reports a property of the view with its limits.</summary>
    public void AddValue(string property, PrometheusElements element, decimal minimum, decimal maximum) { AddValue(Source, property, element); }
    /// <summary>Reports a property of a view, or of a node's view.</summary>
    public void AddValue(object source, string property, PrometheusElements element) { AddValue(source, property, (decimal?)null, null); }
    /// <summary>Reports a property of a view, or of a node's view, with its limits.</summary>
    public void AddValue(object source, string property, PrometheusElements element, decimal minimum, decimal maximum) { AddValue(source, property, element); }
    /// <summary>Reports a value handed in, shown as the property shows it; where none is, the property's own.</summary>
    public void AddValue(object source, string property, decimal? value, decimal? backupValue, decimal? minimum = null, decimal? maximum = null)
    {
      object view;
      PropertyDescriptor descriptor = Find(source, property, out view);
      Write(descriptor.DisplayName, descriptor.Converter.ConvertToString(null, Culture, value.HasValue ? value.Value : descriptor.GetValue(view)));
    }
    /// <summary>Reports a value as its display text.</summary>
    public void AddValue(object source, string property, string displayValue, string displayBackup, string value, string backupValue)
    {
      object view;
      Write(Find(source, property, out view).DisplayName, displayValue);
    }

    private void Write(string displayName, string value) { Write(m_groups.Count > 0 ? m_groups.Peek() : "", displayName, value); }

    private static PropertyDescriptor Find(object source, string property, out object view)
    {
      PrometheusAction node = source as PrometheusAction;
      view = node != null ? node.PropertyContent : source;
      PropertyDescriptor ret_val = TypeDescriptor.GetProperties(view)[property];
      if (ret_val == null) throw new ArgumentException("The view has no property " + property + ".", "property");
      return ret_val;
    }
  }

  /// <summary>A reporter that writes text lines, "group: name = value".</summary>
  public class TextReporter : Reporter
  {
    private readonly List<string> m_lines = new List<string>();

    /// <inheritdoc />
    public override bool SupportsCfr21 { get { return false; } }
    /// <summary>The lines of the report.</summary>
    public IList<string> Lines { get { return m_lines; } }

    /// <summary>Reports the values of the node's view.</summary>
    public void Report(PrometheusAction node)
    {
      Source = node.PropertyContent;
      ((PrometheusActionView)Source).Inform(this);
    }

    /// <inheritdoc />
    protected override void Write(string group, string displayName, string value) { m_lines.Add(group + ": " + displayName + " = " + value); }
  }
}

// Stand-in for the method editor host's library Brimerel.MethodEditor.Link.PropertyGrids (and
// Brimerel.MethodEditor.Generic.PropertyGrids): the grid attributes (the view description in Generic.cs
// honours ShowIf, NumericCheck and NumericSelection), and the range presenters that show and read ranges as text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Link.PropertyGrids
{
  /// <summary>Gives the order of the grid categories, separated by ';'.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class CategorySortAttribute : Attribute
  {
    /// <summary>Creates the attribute.</summary>
    public CategorySortAttribute(string order) { Order = order; }
    /// <summary>The order.</summary>
    public string Order { get; private set; }
  }

  /// <summary>Names the member that gives the default value of a property.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class DefaultValueForAttribute : Attribute
  {
    /// <summary>Creates the attribute.</summary>
    public DefaultValueForAttribute(Type type, string memberName) { Type = type; MemberName = memberName; }
    /// <summary>The type of the value.</summary>
    public Type Type { get; private set; }
    /// <summary>The member name.</summary>
    public string MemberName { get; private set; }
    /// <summary>Whether the value is given for each element of a list.</summary>
    public bool Indirect { get; set; }
  }

  /// <summary>The description of a property, looked up by its key in an <see cref="InstrumentDescriptions"/> type.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class DescriptionNameAttribute : DescriptionAttribute
  {
    private readonly string m_key;
    private readonly Type m_descriptions;

    /// <summary>Creates the attribute with the host's own descriptions.</summary>
    public DescriptionNameAttribute(string key) : this(key, typeof(InstrumentDescriptions)) { }
    /// <summary>Creates the attribute with the given descriptions type.</summary>
    public DescriptionNameAttribute(string key, Type descriptions) { m_key = key; m_descriptions = descriptions; }
    /// <summary>The text that the descriptions type gives for the key.</summary>
    public override string Description
    {
      get { return ((InstrumentDescriptions)Activator.CreateInstance(m_descriptions)).Lookup(m_key); }
    }
  }

  /// <summary>Lends a property to the view of the given type.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class LendAttribute : Attribute
  {
    /// <summary>Creates the attribute.</summary>
    public LendAttribute(Type owner) { Owner = owner; }
    /// <summary>The view type.</summary>
    public Type Owner { get; private set; }
    /// <summary>Whether the parent view collects the property.</summary>
    public bool ParentCollect { get; set; }
  }

  /// <summary>The limits of a numeric property: numbers or names of members that give them.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class NumericCheckAttribute : Attribute
  {
    /// <summary>Creates the attribute.</summary>
    public NumericCheckAttribute(string minimum, string maximum, int fractionalDigits) : this(minimum, maximum, fractionalDigits, null, null) { }
    /// <summary>Creates the attribute with increments.</summary>
    public NumericCheckAttribute(string minimum, string maximum, int fractionalDigits, string increment, string minimumIncrement)
    {
      Minimum = minimum; Maximum = maximum; FractionalDigits = fractionalDigits; Increment = increment; MinimumIncrement = minimumIncrement;
    }
    /// <summary>The minimum.</summary>
    public string Minimum { get; private set; }
    /// <summary>The maximum.</summary>
    public string Maximum { get; private set; }
    /// <summary>The fractional digits.</summary>
    public int FractionalDigits { get; private set; }
    /// <summary>The increment.</summary>
    public string Increment { get; private set; }
    /// <summary>The minimum increment.</summary>
    public string MinimumIncrement { get; private set; }
    /// <summary>The units.</summary>
    public string Units { get; set; }
    /// <summary>The texts shown for the minimum.</summary>
    public string MinimumSubstitutes { get; set; }
    /// <summary>Texts that stand for values.</summary>
    public string Substitutes { get; set; }
    /// <summary>The number format.</summary>
    public string Format { get; set; }
  }

  /// <summary>One value offered for a property, with its display format.</summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
  public class NumericSelectionAttribute : Attribute
  {
    /// <summary>Creates the attribute.</summary>
    public NumericSelectionAttribute(long value, string text) : this(value.ToString(CultureInfo.InvariantCulture), text) { }
    /// <summary>Creates the attribute.</summary>
    public NumericSelectionAttribute(string value, string text) { Value = value; Text = text; }
    /// <summary>The value.</summary>
    public string Value { get; private set; }
    /// <summary>The display format.</summary>
    public string Text { get; private set; }
    /// <summary>Attributes that allow several instances need their own identity.</summary>
    public override object TypeId { get { return this; } }
  }

  /// <summary>How a <see cref="ShowIfAttribute"/> compares.</summary>
  public enum ShowIfComparison
  {
    /// <summary>Equal.</summary>
    Equal,
    /// <summary>Not equal.</summary>
    NotEqual
  }

  /// <summary>Shows a property only while a member has a value.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class ShowIfAttribute : Attribute
  {
    /// <summary>Creates the attribute for a boolean member.</summary>
    public ShowIfAttribute(string propertyName) : this(propertyName, ShowIfComparison.Equal, "True") { }
    /// <summary>Creates the attribute for a comparison.</summary>
    public ShowIfAttribute(string propertyName, ShowIfComparison comparison, string value) { PropertyName = propertyName; Comparison = comparison; Value = value; }
    /// <summary>The member name.</summary>
    public string PropertyName { get; private set; }
    /// <summary>The comparison.</summary>
    public ShowIfComparison Comparison { get; private set; }
    /// <summary>The value compared with.</summary>
    public string Value { get; private set; }
  }

  /// <summary>The object that the grid shows for the global settings.</summary>
  public interface IParentNode
  {
    /// <summary>The node it belongs to.</summary>
    object Node { get; }
  }

  /// <summary>A name that stands for a range, such as "Off" for -1..-1.</summary>
  public interface IRangeReplacement
  {
    /// <summary>The name.</summary>
    string Name { get; }
    /// <summary>How the name is compared.</summary>
    StringComparison NameComparer { get; }
    /// <summary>The start of the range.</summary>
    decimal Start { get; }
    /// <summary>The end of the range.</summary>
    decimal End { get; }
  }

  /// <summary>A text that stands for a value at a range's bound.</summary>
  public interface IValueReplacement
  {
    /// <summary>The text.</summary>
    string Text { get; }
    /// <summary>The value.</summary>
    decimal Value { get; }
  }

  /// <summary>Gives the limit of a range.</summary>
  public delegate decimal ValueProxy();

  /// <summary>A range as the grid shows it; it also creates such ranges from the node's ranges.</summary>
  [TypeConverter(typeof(UiRangeConverter))]
  public interface IUiRange : IRange
  {
    /// <summary>Creates a range for the grid that holds the values of range.</summary>
    IUiRange CreateFrom(IRange range);
    /// <summary>The names that stand for ranges.</summary>
    IList<IRangeReplacement> GetRangeNames();
  }

  /// <summary>A range presenter: it formats a range as text and reads text within its limits.</summary>
  [TypeConverter(typeof(UiRangeConverter))]
  public class RangePresenter : Range, IUiRange
  {
    private readonly Func<decimal> m_minimum, m_maximum, m_lowerCutOff, m_minimumWidth;
    private readonly int m_fractions;
    private readonly int m_ratioMaximum;
    private readonly IList<IUnit> m_units;
    private readonly IList<IValueReplacement> m_minimumReplacements, m_maximumReplacements;
    private List<IRangeReplacement> m_names = new List<IRangeReplacement>();

    /// <summary>Creates the presenter; a ratio maximum of 0 means no ratio limit.</summary>
    public RangePresenter(Func<decimal> minimum, Func<decimal> maximum, Func<decimal> lowerCutOff, Func<decimal> minimumWidth, int fractions, int ratioMaximum,
      IList<IUnit> units, IList<IValueReplacement> minimumReplacements, IList<IValueReplacement> maximumReplacements) : base(0, 0)
    {
      m_minimum = minimum; m_maximum = maximum; m_lowerCutOff = lowerCutOff; m_minimumWidth = minimumWidth;
      m_fractions = fractions; m_ratioMaximum = ratioMaximum; m_units = units ?? new List<IUnit>();
      m_minimumReplacements = minimumReplacements ?? new List<IValueReplacement>();
      m_maximumReplacements = maximumReplacements ?? new List<IValueReplacement>();
    }

    /// <inheritdoc />
    public IUiRange CreateFrom(IRange range)
    {
      RangePresenter ret_val = (RangePresenter)MemberwiseClone();
      ret_val.Set(range);
      return ret_val;
    }

    /// <inheritdoc />
    public IList<IRangeReplacement> GetRangeNames() { return m_names; }

    /// <summary>Replaces the names that stand for ranges.</summary>
    public void SetRangeNames(IRangeReplacement[] names) { m_names.Clear(); m_names.AddRange(names); }

    /// <summary>The range as text, such as "2000-10000" or a range name.</summary>
    public string Format(CultureInfo culture)
    {
      IRangeReplacement name = m_names.FirstOrDefault(n => n.Start == Start && n.End == End);
      if (name != null) return name.Name;
      string unit = m_units.Count > 0 && m_units[0].Name.Length > 0 ? " " + m_units[0].Name : "";
      return Format(Start, m_minimumReplacements, culture) + "-" + Format(End, m_maximumReplacements, culture) + unit;
    }

    private string Format(decimal value, IList<IValueReplacement> replacements, CultureInfo culture)
    {
      IValueReplacement replacement = replacements.FirstOrDefault(r => r.Value == value);
      return replacement != null ? replacement.Text : Math.Round(value, m_fractions).ToString("0." + new string('#', m_fractions), culture);
    }

    /// <summary>Reads a range from text such as "2000-10000", "5 s" or a range name; text outside the limits is refused.</summary>
    public IUiRange Parse(string text, CultureInfo culture)
    {
      RangePresenter ret_val = (RangePresenter)MemberwiseClone();
      text = (text ?? "").Trim();
      IRangeReplacement name = m_names.FirstOrDefault(n => string.Equals(n.Name, text, n.NameComparer));
      if (name != null)
      {
        ret_val.Set(name.Start, name.End);
        return ret_val;
      }
      string[] parts = Regex.Split(text, @"(?<=[^\s\-eE])\s*[-–]\s*");
      if (parts.Length > 2 || text.Length == 0) throw new FormatException("'" + text + "' is not a range such as 'start-end'.");
      decimal start = ParseValue(parts[0], m_minimumReplacements, culture);
      decimal end = parts.Length > 1 ? ParseValue(parts[1], m_maximumReplacements, culture) : start;
      if (start < m_minimum() || end > m_maximum() || start > m_lowerCutOff() || end - start < m_minimumWidth() || (m_ratioMaximum > 0 && start > 0 && end / start > m_ratioMaximum))
      {
        throw new ArgumentOutOfRangeException("text", "The range " + text + " is outside the limits " + Format(m_minimum(), new List<IValueReplacement>(), culture) + "-" +
          Format(m_maximum(), new List<IValueReplacement>(), culture) + " or narrower than " + Format(m_minimumWidth(), new List<IValueReplacement>(), culture) + ".");
      }
      ret_val.Set(start, end);
      return ret_val;
    }

    private decimal ParseValue(string text, IList<IValueReplacement> replacements, CultureInfo culture)
    {
      IValueReplacement replacement = replacements.FirstOrDefault(r => string.Equals(r.Text, text.Trim(), StringComparison.CurrentCultureIgnoreCase));
      if (replacement != null) return replacement.Value;
      return Math.Round(Unit.ParseValue(text, m_units, culture), m_fractions);
    }

    /// <inheritdoc />
    public override string ToString() { return Format(CultureInfo.CurrentCulture); }
  }

  /// <summary>A presenter of mass ranges whose limits are read from the proxies each time they are used.</summary>
  public class MassRangePresenterWithLowerCutOff : RangePresenter
  {
    /// <summary>Creates the presenter.</summary>
    public MassRangePresenterWithLowerCutOff(ValueProxy minimum, ValueProxy maximum, ValueProxy lowerCutOff, ValueProxy minimumWidth, int fractionsRange, int ratioMaximum, bool p7)
      : base(() => minimum(), () => maximum(), () => lowerCutOff(), () => minimumWidth(), fractionsRange, ratioMaximum, Unit.ParseUnits("m/z"), null, null)
    {
    }
  }

  /// <summary>The grid's converter of ranges: the presenter that the property holds formats and reads the text.</summary>
  public class UiRangeConverter : TypeConverter
  {
    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(string); }
    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      RangePresenter range = value as RangePresenter;
      return destinationType == typeof(string) && range != null ? range.Format(culture ?? CultureInfo.CurrentCulture) : base.ConvertTo(context, culture, value, destinationType);
    }
    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      RangePresenter current = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.GetValue(context.Instance) as RangePresenter : null;
      if (current == null || !(value is string)) return base.ConvertFrom(context, culture, value);
      return current.Parse((string)value, culture ?? CultureInfo.CurrentCulture);
    }
  }
}

namespace Brimerel.MethodEditor.Generic.PropertyGrids
{
  using Brimerel.MethodEditor.Link.PropertyGrids;

  /// <summary>A plain value replacement.</summary>
  public class ValueReplacement : IValueReplacement
  {
    /// <summary>Creates the replacement.</summary>
    public ValueReplacement(string text, decimal value) { Text = text; Value = value; }
    /// <inheritdoc />
    public string Text { get; private set; }
    /// <inheritdoc />
    public decimal Value { get; private set; }
  }
}

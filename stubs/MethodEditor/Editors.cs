// Stand-in for the method editor host's library Brimerel.MethodEditor.Generic.Editors: the grid's
// converters of collision energies and charge sets, and plain editors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Generic.Editors
{
  /// <summary>Converts collision energy text such as "35" or "20 eV" to <see cref="CollisionEnergies"/> and back, within its limits.</summary>
  public class CollisionEnergyConverter : TypeConverter
  {
    private const string AbsoluteUnit = "eV";
    private readonly IList<IUnit> m_units = Unit.ParseUnits(";" + AbsoluteUnit);

    /// <summary>Fractional digits of the energies.</summary>
    protected int FractionalDigits { get; set; }
    /// <summary>Lowest energy.</summary>
    protected decimal Minimum { get; set; }
    /// <summary>Highest energy.</summary>
    protected decimal Maximum { get; set; }
    /// <summary>Fewest energies.</summary>
    protected int CountMinimum { get; set; }
    /// <summary>Most energies.</summary>
    protected int CountMaximum { get; set; }
    /// <summary>The type of energies given without a unit.</summary>
    protected CollisionEnergies.EnergyType DefaultEnergyType { get; set; }
    /// <summary>Texts that stand for no energy; the first is how no energy is shown.</summary>
    protected string[] MissingElementsUiRepresentations { get; set; }
    /// <summary>The units that may follow an energy; "eV" means absolute.</summary>
    protected virtual IList<IUnit> Units { get { return m_units; } }

    /// <summary>Normalized where either mode is normalized, else absolute.</summary>
    protected CollisionEnergies.EnergyType CalculateDefaultEnergyType(CollisionEnergyMode mode, CollisionEnergyMode defaultMode)
    {
      return mode == CollisionEnergyMode.Normalized || defaultMode == CollisionEnergyMode.Normalized ? CollisionEnergies.EnergyType.Normalized : CollisionEnergies.EnergyType.Absolute;
    }

    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(string); }

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      CollisionEnergies energies = value as CollisionEnergies;
      if (destinationType != typeof(string) || energies == null) return base.ConvertTo(context, culture, value, destinationType);
      if (energies.Count == 0) return MissingElementsUiRepresentations != null && MissingElementsUiRepresentations.Length > 0 ? MissingElementsUiRepresentations[0] : "";
      string unit = energies.Type == CollisionEnergies.EnergyType.Absolute ? " " + AbsoluteUnit : "";
      return string.Join(", ", energies.ToArray().Select(e => e.ToString("F" + FractionalDigits, culture))) + unit;
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string text = value as string;
      if (text == null) return base.ConvertFrom(context, culture, value);
      culture = culture ?? CultureInfo.CurrentCulture;
      List<decimal> energies = new List<decimal>();
      CollisionEnergies.EnergyType? type = null;
      bool missing = (MissingElementsUiRepresentations ?? new string[0]).Any(m => string.Equals(m, text.Trim(), StringComparison.CurrentCultureIgnoreCase));
      foreach (string item in missing ? new string[0] : text.Split(new[] { culture.TextInfo.ListSeparator, ";" }, StringSplitOptions.None))
      {
        Match match = Regex.Match(item, @"^\s*([-+]?[\d.]+)\s*(\S*)\s*$");
        decimal energy;
        if (!match.Success || !decimal.TryParse(match.Groups[1].Value, NumberStyles.Number, culture, out energy)) throw new FormatException("'" + item.Trim() + "' is not a collision energy.");
        IUnit unit = Units.FirstOrDefault(u => string.Equals(u.Name, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
        if (unit == null) throw new FormatException("'" + match.Groups[2].Value + "' is not a unit of collision energies.");
        CollisionEnergies.EnergyType itemType = unit.Name.Length == 0 ? DefaultEnergyType : unit.Name == AbsoluteUnit ? CollisionEnergies.EnergyType.Absolute : CollisionEnergies.EnergyType.Normalized;
        if (type.HasValue && type != itemType) throw new FormatException("All collision energies must be of one type.");
        type = itemType;
        energy = Math.Round(energy, FractionalDigits, MidpointRounding.AwayFromZero);
        if (energy < Minimum || energy > Maximum) throw new ArgumentOutOfRangeException("value", "Collision energies must lie between " + Minimum + " and " + Maximum + ".");
        energies.Add(energy);
      }
      if (energies.Count < CountMinimum || energies.Count > CountMaximum) throw new ArgumentOutOfRangeException("value", "Give between " + CountMinimum + " and " + CountMaximum + " collision energies.");
      return new CollisionEnergies(energies.ToArray(), type ?? DefaultEnergyType);
    }
  }

  /// <summary>Converts a charge exclusion mask (bit z-1 for charge z) to a list of charges such as "1, 3" and back.</summary>
  public class ChargeSetConverter : TypeConverter
  {
    private const string NoCharge = "―";

    /// <summary>The instrument values that give the highest charge.</summary>
    protected InstrumentValues InstrumentValues { get; set; }

    private int MaximumCharge
    {
      get
      {
        int ret_val = 0;
        for (long mask = InstrumentValues.ChargeExclusionMaskMaximum; mask > 0; mask >>= 1) ret_val++;
        return ret_val;
      }
    }

    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(string); }

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType != typeof(string) || !(value is int)) return base.ConvertTo(context, culture, value, destinationType);
      int mask = (int)value;
      string[] charges = Enumerable.Range(1, MaximumCharge).Where(z => (mask & (1 << (z - 1))) != 0).Select(z => z.ToString(culture)).ToArray();
      return charges.Length == 0 ? NoCharge : string.Join(", ", charges);
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string text = value as string;
      if (text == null) return base.ConvertFrom(context, culture, value);
      int mask = 0;
      foreach (string item in text.Split(',', ';').Select(i => i.Trim()).Where(i => i.Length > 0 && i != NoCharge))
      {
        int charge;
        if (!int.TryParse(item, NumberStyles.Integer, culture, out charge)) throw new FormatException("'" + item + "' is not a charge state.");
        if (charge < 1 || charge > MaximumCharge) throw new ArgumentOutOfRangeException("value", "Charge states must lie between 1 and " + MaximumCharge + ".");
        mask |= 1 << (charge - 1);
      }
      return mask;
    }
  }

  /// <summary>The grid's editor of charge sets; plain in the stand-in.</summary>
  public class ChargeSetEditor : UITypeEditor
  {
    /// <summary>The instrument values that give the highest charge.</summary>
    protected InstrumentValues InstrumentValues { get; set; }
  }

  /// <summary>The grid's editor of collision energies; plain in the stand-in.</summary>
  public class CollisionEnergyEditor : UITypeEditor
  {
  }
}

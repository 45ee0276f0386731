// Stand-in for the method editor host's library Brimerel.MethodEditor.Generic: the instrument values,
// the global settings, the views, and the small value types that the plug-in builds on.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus.Data;

namespace Brimerel.MethodEditor.Generic
{
  #region Enumerations
  /// <summary>The polarity of the instrument.</summary>
  public enum InstrumentPolarity
  {
    /// <summary>Positive ions.</summary>
    Positive,
    /// <summary>Negative ions.</summary>
    Negative
  }

  /// <summary>The role of the user.</summary>
  public enum UserRole
  {
    /// <summary>A plain user.</summary>
    User,
    /// <summary>An expert.</summary>
    Expert,
    /// <summary>A service engineer.</summary>
    Engineer,
    /// <summary>An administrator.</summary>
    Admin,
    /// <summary>The same role as <see cref="Admin"/>.</summary>
    Administrator = Admin
  }

  /// <summary>How precursors with several charge states are handled.</summary>
  public enum MultipleChargeStatesType
  {
    /// <summary>Off.</summary>
    Off,
    /// <summary>One charge state, always adjusted.</summary>
    OneAdjustedAlways
  }

  /// <summary>How isotope patterns must match peptides.</summary>
  public enum PeptideMatchType
  {
    /// <summary>Off.</summary>
    Off,
    /// <summary>Preferred.</summary>
    Preferred
  }

  /// <summary>The global settings.</summary>
  [Flags]
  public enum GlobalSettingsElements
  {
    /// <summary>None.</summary>
    None = 0,
    /// <summary>The chromatographic peak width.</summary>
    ChromPeakWidth = 0x1
  }

  /// <summary>The parameters of an experiment, for reports and checks.</summary>
  [Flags]
  public enum PrometheusElements : long
  {
    /// <summary>None.</summary>
    None = 0,
    /// <summary>The runtime.</summary>
    Runtime = 1L << 1,
    /// <summary>The same as <see cref="Runtime"/>.</summary>
    Time = Runtime,
    /// <summary>The polarity.</summary>
    Polarity = 1L << 2,
    /// <summary>The in-source CID energy.</summary>
    InSourceCidEnergy = 1L << 3,
    /// <summary>The same as <see cref="InSourceCidEnergy"/>.</summary>
    SourceEnergy = InSourceCidEnergy,
    /// <summary>The desolvation voltage.</summary>
    DesolvationVoltage = 1L << 4,
    /// <summary>The same as <see cref="DesolvationVoltage"/>.</summary>
    SmartDesolvation = DesolvationVoltage,
    /// <summary>The HCD energies.</summary>
    HcdEnergy = 1L << 5,
    /// <summary>The microscans.</summary>
    Microscans = 1L << 6,
    /// <summary>The resolution.</summary>
    Resolution = 1L << 7,
    /// <summary>The same as <see cref="Resolution"/>.</summary>
    ResolutionSettings = Resolution,
    /// <summary>The AGC target.</summary>
    AgcTarget = 1L << 8,
    /// <summary>The same as <see cref="AgcTarget"/>.</summary>
    DetectorTargetSettings = AgcTarget,
    /// <summary>The maximum injection time.</summary>
    MaxInjectTime = 1L << 9,
    /// <summary>The same as <see cref="MaxInjectTime"/>.</summary>
    MaximumInjectTime = MaxInjectTime,
    /// <summary>The scan range.</summary>
    MassRange = 1L << 10,
    /// <summary>The same as <see cref="MassRange"/>.</summary>
    ScanRange = MassRange,
    /// <summary>The isolation range.</summary>
    IsolationRange = 1L << 11,
    /// <summary>The loop.</summary>
    TopN = 1L << 12,
    /// <summary>The isolation width.</summary>
    IsolationWidth = 1L << 13,
    /// <summary>The isolation offset.</summary>
    IsolationOffset = 1L << 14,
    /// <summary>The IRM mode.</summary>
    IrmMode = 1L << 15,
    /// <summary>The IRM spectra.</summary>
    IrmSpectra = 1L << 16,
    /// <summary>The IRM mass range.</summary>
    IrmMassRange = 1L << 17,
    /// <summary>The master id.</summary>
    MasterId = 1L << 18,
    /// <summary>Stepped collision energies.</summary>
    StepCollisionEnergies = 1L << 19,
    /// <summary>The default charge state.</summary>
    DefaultChargeState = 1L << 20,
    /// <summary>The inclusion.</summary>
    Inclusion = 1L << 21,
    /// <summary>The exclusion.</summary>
    Exclusion = 1L << 22,
    /// <summary>The loop count.</summary>
    Loop_Count = 1L << 23,
    /// <summary>The first mass.</summary>
    DdFirstMass = 1L << 24,
    /// <summary>The underfill ratio.</summary>
    UnderfillRatio = 1L << 25,
    /// <summary>The apex trigger.</summary>
    LcHoldoff = 1L << 26,
    /// <summary>The multiple charge states.</summary>
    MultipleChargeStates = 1L << 27,
    /// <summary>The peptide match.</summary>
    RequirePeptideIsodistance = 1L << 28,
    /// <summary>The isotope exclusion.</summary>
    ExcludeIsotopes = 1L << 29,
    /// <summary>The dynamic exclusion.</summary>
    DynamicExclusion = 1L << 30,
    /// <summary>Picking others when idle.</summary>
    PickOtherIfIdle = 1L << 31
  }

  /// <summary>Older names of the parameters of an experiment.</summary>
  public static class Details
  {
    /// <summary>The resolution.</summary>
    public const PrometheusElements Scan = PrometheusElements.Resolution;
    /// <summary>The in-source CID energy.</summary>
    public const PrometheusElements SourceCid = PrometheusElements.InSourceCidEnergy;
    /// <summary>The HCD energies.</summary>
    public const PrometheusElements Hcd = PrometheusElements.HcdEnergy;
    /// <summary>The desolvation voltage.</summary>
    public const PrometheusElements DesolvationVoltage = PrometheusElements.DesolvationVoltage;
    /// <summary>The transfer capillary voltage.</summary>
    public const PrometheusElements Tcv = (PrometheusElements)(1L << 34);
    /// <summary>The AGC target.</summary>
    public const PrometheusElements AgcTarget = PrometheusElements.AgcTarget;
    /// <summary>The microscans.</summary>
    public const PrometheusElements Microscans = PrometheusElements.Microscans;
    /// <summary>The isolation range.</summary>
    public const PrometheusElements Masses = PrometheusElements.IsolationRange;
    /// <summary>The scan range.</summary>
    public const PrometheusElements Range = PrometheusElements.MassRange;
    /// <summary>The maximum injection time.</summary>
    public const PrometheusElements MaximumIt = PrometheusElements.MaxInjectTime;
    /// <summary>The polarity.</summary>
    public const PrometheusElements Polarity = PrometheusElements.Polarity;
    /// <summary>The runtime.</summary>
    public const PrometheusElements TimeRange = PrometheusElements.Runtime;
    /// <summary>The system settings.</summary>
    public const PrometheusElements System = (PrometheusElements)1L;
  }
  #endregion

  /// <summary>A list of collision energies of one type.</summary>
  public class CollisionEnergies
  {
    /// <summary>How the energies are given.</summary>
    public enum EnergyType
    {
      /// <summary>Normalized energies.</summary>
      Normalized,
      /// <summary>Absolute energies in eV.</summary>
      Absolute
    }

    private readonly decimal[] m_energies;

    /// <summary>Creates the list with the instrument's default type for new data dependent nodes.</summary>
    public CollisionEnergies(InstrumentValues values, decimal[] energies)
      : this(energies, values.CollisionEnergyModeDefault == CollisionEnergyMode.Absolute ? EnergyType.Absolute : EnergyType.Normalized)
    {
    }

    /// <summary>Creates the list.</summary>
    public CollisionEnergies(decimal[] energies, EnergyType type) { m_energies = (decimal[])energies.Clone(); Type = type; }
    /// <summary>The number of energies.</summary>
    public int Count { get { return m_energies.Length; } }
    /// <summary>The energy at index.</summary>
    public decimal this[int index] { get { return m_energies[index]; } }
    /// <summary>The type of the energies.</summary>
    public EnergyType Type { get; private set; }
    /// <summary>The energies.</summary>
    public decimal[] ToArray() { return (decimal[])m_energies.Clone(); }
  }

  /// <summary>Gives the help texts of the properties.</summary>
  public class InstrumentDescriptions
  {
    /// <summary>The host has no texts of its own: the key itself is the text.</summary>
    public virtual string Lookup(string key) { return key; }
  }

  /// <summary>Formats values for summaries and lists of changes.</summary>
  public class SummaryHelper
  {
    private readonly CultureInfo m_culture;
    /// <summary>Creates the helper.</summary>
    public SummaryHelper(CultureInfo culture, IToolbox toolbox) { m_culture = culture; }
    /// <summary>The value as text.</summary>
    public string Format(decimal value) { return value.ToString("0.##", m_culture); }
  }

  #region Instrument values
  /// <summary>The global values of the method: chromatographic peak width.</summary>
  public class GlobalSettings
  {
    private const string ChromPeakWidthName = "ChromPeakWidth";
    private readonly InstrumentValues m_owner;

    /// <summary>Creates the settings of the owner.</summary>
    public GlobalSettings(InstrumentValues owner) { m_owner = owner; }
    /// <summary>The expected chromatographic peak width in s.</summary>
    public decimal ChromPeakWidth { get; set; }

    /// <summary>Copies the values into o.</summary>
    public void CopyTo(GlobalSettings o) { o.ChromPeakWidth = ChromPeakWidth; }

    /// <summary>Writes the relevant values.</summary>
    public void Serialize(IList<ISerializationObject> items, IToolbox toolbox)
    {
      if ((m_owner.RelevantGlobalSettingsForHost & GlobalSettingsElements.ChromPeakWidth) != 0) items.Add(toolbox.SerializeToolbox.Encapsulate(ChromPeakWidthName, ChromPeakWidth));
    }

    /// <summary>Reads the stored values of the elements.</summary>
    public ISerializationDictionary DeserializePrepare(IList<XmlNode> nodes, IToolbox toolbox) { return toolbox.SerializeToolbox.Deserialize(nodes); }

    /// <summary>Takes the stored values.</summary>
    public void Deserialize(ISerializationDictionary values, IToolbox toolbox)
    {
      ISerializationAttributes attributes;
      if (values.Contains(ChromPeakWidthName)) ChromPeakWidth = values.RetrieveDecimal(ChromPeakWidthName, out attributes, null);
    }

    /// <summary>Lists each value that differs from original.</summary>
    public void GetModifications(GlobalSettings original, IList<Cfr21Entry> items, SummaryHelper helper, GlobalSettingsView view)
    {
      if (original.ChromPeakWidth != ChromPeakWidth) items.Add(new Cfr21Entry(Cfr21Entry.Type.SettingChange, view.ChromPeakWidthName, helper.Format(original.ChromPeakWidth), helper.Format(ChromPeakWidth)));
    }

    /// <summary>Appends one summary line per value.</summary>
    public void Summarize(StringBuilder b, CultureInfo c, SummaryMode m, int indentionLevel, IToolbox t, GlobalSettingsView view)
    {
      b.Append(' ', indentionLevel).Append(view.ChromPeakWidthName).Append(": ").Append(new SummaryHelper(c, t).Format(ChromPeakWidth)).AppendLine(" s");
    }
  }

  /// <summary>The grid's view into the global settings.</summary>
  public class GlobalSettingsView
  {
    private readonly InstrumentValues m_parent;

    /// <summary>Creates the view.</summary>
    public GlobalSettingsView(InstrumentValues parent) { m_parent = parent; }

    /// <summary>The expected chromatographic peak width in s.</summary>
    [Category("Global settings"), DisplayName("Chrom. peak width (FWHM)"), Description("The expected chromatographic peak width in s.")]
    public decimal ChromPeakWidth { get { return m_parent.GlobalSettings.ChromPeakWidth; } set { m_parent.GlobalSettings.ChromPeakWidth = value; } }

    /// <summary>The display name of <see cref="ChromPeakWidth"/>.</summary>
    internal string ChromPeakWidthName { get { return TypeDescriptor.GetProperties(this)["ChromPeakWidth"].DisplayName; } }
  }

  /// <summary>The values and limits of an instrument, with its global settings.</summary>
  public abstract class InstrumentValues : IDisposable
  {
    /// <summary>The toolbox.</summary>
    protected IToolbox m_toolbox;
    private GlobalSettingsView m_view;
    private List<string> m_featureLoadSets = new List<string>();
    private readonly List<string> m_unlicensed = new List<string>();
    private const string FeatureLoadSetName = "FeatureLoadSet";

    /// <summary>Creates the values.</summary>
    protected InstrumentValues(InstrumentProperties p)
    {
      InstrumentProperties = p;
      GlobalSettings = new GlobalSettings(this);
    }

    #region Plumbing
    /// <summary>The toolbox.</summary>
    public IToolbox Toolbox { get { return m_toolbox; } set { m_toolbox = value; } }
    /// <summary>The global settings.</summary>
    public GlobalSettings GlobalSettings { get; private set; }
    /// <summary>The path of the tune file.</summary>
    public string SystemTemplatePath { get; set; }
    /// <summary>The instrument properties.</summary>
    public InstrumentProperties InstrumentProperties { get; private set; }
    /// <summary>The role of the user.</summary>
    public UserRole UserRole { get; set; }
    /// <summary>The grid's view into the global settings.</summary>
    public GlobalSettingsView View { get { return m_view ?? (m_view = CreateGlobalSettingsView()); } }
    /// <summary>The feature load sets that the method needs.</summary>
    public IList<string> FeatureLoadSets { get { return m_featureLoadSets; } }
    internal GlobalSettingsElements RelevantGlobalSettingsForHost { get { return RelevantGlobalSettings; } }

    /// <inheritdoc />
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>Releases the resources.</summary>
    protected virtual void Dispose(bool disposeEvenManagedStuff) { }

    /// <summary>Copies the values, the toolbox included, into o.</summary>
    protected void CopyTo(InstrumentValues o)
    {
      GlobalSettings.CopyTo(o.GlobalSettings);
      o.m_toolbox = m_toolbox;
      o.SystemTemplatePath = SystemTemplatePath;
      o.InstrumentProperties = InstrumentProperties;
      o.UserRole = UserRole;
      o.m_featureLoadSets = new List<string>(m_featureLoadSets);
    }

    /// <summary>Writes the feature load sets.</summary>
    protected void GetFeatureLoadSets(IList<ISerializationObject> items)
    {
      foreach (string name in m_featureLoadSets) items.Add(new SerializationObject(FeatureLoadSetName, name));
    }

    /// <summary>Reads the feature load sets.</summary>
    protected void SetFeatureLoadSets(ISerializationDictionary values) { m_featureLoadSets = values.RetrieveStrings(FeatureLoadSetName).ToList(); }

    /// <summary>Checks the licences of the feature load sets: the stand-in has no licence server and grants none.</summary>
    protected void CheckLicenses()
    {
      m_unlicensed.Clear();
      m_unlicensed.AddRange(m_featureLoadSets);
    }

    /// <summary>Reports each feature load set that is not licensed.</summary>
    protected void ApplyFeatureErrorConditions(IList<Cfr21Entry> items)
    {
      foreach (string name in m_unlicensed) items.Add(new Cfr21Entry(Cfr21Entry.Type.Feature, name, null, "not licensed"));
    }
    #endregion

    #region Limits of the host
    /// <summary>Fractional digits of mass ranges.</summary>
    public int MassRangeFractionsRange { get { return 2; } }
    /// <summary>Fractional digits of isolation ranges.</summary>
    public int IsolationRangeFractionsRange { get { return 2; } }
    /// <summary>Largest ratio of end to start of isolation ranges.</summary>
    public int IsolationRangeRatioMaximum { get { return 100000; } }
    /// <summary>Fractional digits of the apex trigger.</summary>
    public int LcHoldoffRangeFractionsRange { get { return 1; } }
    /// <summary>Longest method in min.</summary>
    public decimal MethodTimeMaximum { get { return 1000m; } }
    /// <summary>Shortest scan event in min.</summary>
    public decimal ScanEventTimeMinimumDuration { get { return 0.01m; } }
    /// <summary>Narrowest isolation range in m/z.</summary>
    public decimal IsolationRangeMinimumSpan { get { return 0.4m; } }
    /// <summary>Widest data dependent isolation window in m/z.</summary>
    public decimal IsolationRangeSwitchingSpan { get { return 100m; } }
    /// <summary>Lowest in-source CID energy that is on.</summary>
    public decimal SourceCidSketchMinimum { get { return 0m; } }
    /// <summary>Shortest injection time in ms.</summary>
    public decimal MaxInjectTimeMinimum { get { return 1m; } }
    /// <summary>Distance below the shortest injection time that stands for "auto".</summary>
    public decimal MaxInjectTimeEpsilon { get { return 0.001m; } }
    /// <summary>Shortest dynamic exclusion in s.</summary>
    public decimal DynamicExclusionMinimum { get { return 1m; } }
    /// <summary>Distance below the shortest dynamic exclusion that stands for "auto".</summary>
    public decimal DynamicExclusionEpsilon { get { return 0.1m; } }
    /// <summary>Longest dynamic exclusion in s.</summary>
    public decimal DynamicExclusionMaximum { get { return 3600m; } }
    /// <summary>Start of the isolation range of data dependent nodes, which keep only the window.</summary>
    public decimal IsolationWidthDummy { get { return 0m; } }
    /// <summary>Lowest first mass.</summary>
    public decimal DdFirstMassMinimum { get { return 50m; } }
    /// <summary>First mass that stands for "off".</summary>
    public decimal DdFirstMassOff { get { return 0m; } }
    /// <summary>Shortest apex trigger in s.</summary>
    public decimal LcHoldoffRangeMinimum { get { return 0m; } }
    /// <summary>Longest apex trigger in s.</summary>
    public decimal LcHoldoffRangeMaximum { get { return 60m; } }
    /// <summary>Lowest underfill ratio in %.</summary>
    public decimal UnderfillMinimum { get { return 0m; } }
    /// <summary>Highest underfill ratio in %.</summary>
    public decimal UnderfillMaximum { get { return 50m; } }
    /// <summary>Largest charge exclusion mask: bit z-1 stands for charge z, up to charge 30.</summary>
    public int ChargeExclusionMaskMaximum { get { return (1 << 30) - 1; } }
    #endregion

    #region Instrument description
    /// <summary>Instrument types of accepted tune files.</summary>
    public abstract InstrumentType[] AcceptedTuneFileInstrumentTypes { get; }
    /// <summary>Lowest mass for tuning.</summary>
    public abstract decimal MassRangeMinimumTune { get; }
    /// <summary>Lowest high edge of mass ranges.</summary>
    public abstract decimal MassRangeMinimumCutOff { get; }
    /// <summary>Narrowest mass range.</summary>
    public abstract decimal MassRangeMinimumSpan { get; }
    /// <summary>Largest ratio of end to start of mass ranges.</summary>
    public abstract int MassRangeRatioMaximum { get; }
    /// <summary>Whether the isolation follows the scan range when not fragmenting.</summary>
    public abstract bool SetIsolationToScanRangeIfNotFragmenting { get; }
    /// <summary>Whether the isolation can be turned off.</summary>
    public abstract bool CanTurnOffIsolation { get; }
    /// <summary>The instrument name in the method.</summary>
    public abstract string InstrumentNameMethod { get; }
    /// <summary>The instrument name for the user.</summary>
    public abstract string InstrumentNameUi { get; }
    /// <summary>The default resolution.</summary>
    public abstract int ResolutionDefault { get; }
    /// <summary>The default resolution of D20 instruments.</summary>
    public abstract int ResolutionD20Default { get; }
    /// <summary>The resolutions.</summary>
    public abstract NumericSelectionAttribute[] Resolutions { get; }
    /// <summary>The AGC targets.</summary>
    public abstract NumericSelectionAttribute[] AgcTargets { get; }
    /// <summary>Highest default charge state.</summary>
    public abstract int DefaultChargeStateMaximum { get; }
    /// <summary>The default charge state of new nodes.</summary>
    public abstract int DefaultChargeStateDefault { get; }
    /// <summary>Lowest mass.</summary>
    public abstract decimal MassRangeMinimum { get; }
    /// <summary>Highest mass.</summary>
    public abstract decimal MassRangeMaximum { get; }
    /// <summary>Default start of mass ranges.</summary>
    public abstract decimal MassRangeDefaultMinimum { get; }
    /// <summary>Default end of mass ranges.</summary>
    public abstract decimal MassRangeDefaultMaximum { get; }
    /// <summary>Lowest isolation mass.</summary>
    public abstract decimal IsolationRangeMinimum { get; }
    /// <summary>Lowest isolation mass for tuning.</summary>
    public abstract decimal IsolationRangeMinimumTune { get; }
    /// <summary>Highest isolation mass.</summary>
    public abstract decimal IsolationRangeMaximum { get; }
    /// <summary>Default start of isolation ranges.</summary>
    public abstract decimal IsolationRangeDefaultMinimum { get; }
    /// <summary>Default end of isolation ranges.</summary>
    public abstract decimal IsolationRangeDefaultMaximum { get; }
    /// <summary>Lowest high edge of isolation ranges.</summary>
    public abstract decimal IsolationRangeMinimumCutOff { get; }
    /// <summary>Highest start of the lower isolation range of stitched scans.</summary>
    public abstract decimal IsolationRangeLowerStitchedScanMaximum { get; }
    /// <summary>The default isolation width.</summary>
    public abstract decimal IsolationWidthDefault { get; }
    /// <summary>Largest isolation offset.</summary>
    public abstract decimal IsolationOffsetMaximum { get; }
    /// <summary>Highest in-source CID energy.</summary>
    public abstract decimal SourceCidMaximum { get; }
    /// <summary>Longest injection time.</summary>
    public abstract decimal MaxInjectTimeMaximum { get; }
    /// <summary>Lowest minimum AGC target.</summary>
    public abstract int MinimumAgcTargetMinimum { get; }
    /// <summary>Default minimum AGC target.</summary>
    public abstract int MinimumAgcTargetDefault { get; }
    /// <summary>The visible editor elements.</summary>
    public abstract EditorElements Visible { get; }
    /// <summary>The visible columns of a table.</summary>
    public virtual TableField GetVisibleTableColumns(EditorElements table, TableField standardValue) { return standardValue; }
    /// <summary>The text of a table column, or null for the standard one.</summary>
    public abstract string GetTableColumnText(CultureInfo culture, TableField field, TableColumnText portion, string standardValue);
    /// <summary>Properties of the instrument for the editor.</summary>
    public abstract EditorProperties Properties { get; }
    /// <summary>Default method duration in min.</summary>
    public abstract decimal MethodTimeDefault { get; }
    /// <summary>The collision energy mode of the instrument.</summary>
    public abstract CollisionEnergyMode CollisionEnergyMode { get; }
    /// <summary>The collision energy mode of new data dependent nodes.</summary>
    public abstract CollisionEnergyMode CollisionEnergyModeDefault { get; }
    /// <summary>Lowest collision energy.</summary>
    public abstract decimal GetCollisionEnergyMinimum(CollisionEnergyMode mode);
    /// <summary>Highest collision energy.</summary>
    public abstract decimal GetCollisionEnergyMaximum(CollisionEnergyMode mode);
    #endregion

    #region Segments
    /// <summary>The object the grid shows for the global settings of a segment.</summary>
    public abstract IParentNode GetSegmentSettingsUi(int segmentNumber, object parent);
    /// <summary>The stored values of a segment.</summary>
    public abstract ISerializationDictionary GetSegmentSettings(int segmentNumber);
    /// <summary>Reads the stored values of a segment.</summary>
    public abstract ISerializationDictionary SetSegmentSettingsPrepare(IList<XmlNode> xmlNodes);
    /// <summary>Takes the stored values of a segment.</summary>
    public abstract void SetSegmentSettings(int segmentNumber, ISerializationDictionary values);
    /// <summary>Lists the changes and errors of a segment.</summary>
    public abstract void GetStorageState(int segmentNumber, Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset);
    /// <summary>Appends the summary of a segment.</summary>
    public abstract void Summarize(int segmentNumber, StringBuilder builder, CultureInfo culture, SummaryMode summaryMode, int indentionLevel);
    /// <summary>The global settings that the instrument uses.</summary>
    protected abstract GlobalSettingsElements RelevantGlobalSettings { get; }
    /// <summary>Creates the grid's view into the global settings.</summary>
    protected abstract GlobalSettingsView CreateGlobalSettingsView();
    #endregion
  }
  #endregion

  #region Views
  /// <summary>The view of a node.</summary>
  public interface IPrometheusActionView
  {
  }

  /// <summary>The object that the grid shows for a node.</summary>
  [TypeDescriptionProvider(typeof(ViewDescriptionProvider))]
  public abstract class PrometheusActionView : IPrometheusActionView
  {
    /// <summary>Tells the reporter the values of the node.</summary>
    public abstract void Inform(Reporter.Reporter reporter);
    /// <summary>The node.</summary>
    public abstract PrometheusAction Node { get; }
  }

  /// <summary>
  /// Describes the views as the editor's grid does: a property's [Editor(typeof(X), typeof(TypeConverter))] gives its
  /// converter X, [ShowIf] its visibility, and [NumericCheck] and [NumericSelection] how its number is shown and read.
  /// </summary>
  public class ViewDescriptionProvider : TypeDescriptionProvider
  {
    /// <summary>Creates the provider over the reflected one.</summary>
    public ViewDescriptionProvider() : base(TypeDescriptor.GetProvider(typeof(object))) { }

    /// <inheritdoc />
    public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
    {
      return new ViewTypeDescriptor(base.GetTypeDescriptor(objectType, instance), instance);
    }

    /// <summary>The value of the view's property with the given name, public or not.</summary>
    private static object Member(object view, string name)
    {
      return view.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view, null);
    }

    private static decimal Number(string text) { return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); }

    private class ViewTypeDescriptor : CustomTypeDescriptor
    {
      private readonly object m_view;
      public ViewTypeDescriptor(ICustomTypeDescriptor parent, object view) : base(parent) { m_view = view; }
      public override PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
      public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
      {
        return new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>().Select(p => (PropertyDescriptor)new ViewPropertyDescriptor(p, m_view))
          .Where(p => attributes == null || p.Attributes.Contains(attributes)).ToArray());
      }
    }

    private class ViewPropertyDescriptor : PropertyDescriptor
    {
      private readonly PropertyDescriptor m_inner;
      private readonly object m_view;
      private TypeConverter m_converter;
      public ViewPropertyDescriptor(PropertyDescriptor inner, object view) : base(inner) { m_inner = inner; m_view = view; }

      /// <summary>The property's attributes; it is browsable only while its [ShowIf] holds.</summary>
      public override AttributeCollection Attributes
      {
        get
        {
          ShowIfAttribute showIf = (ShowIfAttribute)m_inner.Attributes[typeof(ShowIfAttribute)];
          return showIf == null || m_view == null || Shows(showIf) ? m_inner.Attributes : AttributeCollection.FromExisting(m_inner.Attributes, BrowsableAttribute.No);
        }
      }

      private bool Shows(ShowIfAttribute showIf)
      {
        string value = Convert.ToString(Member(m_view, showIf.PropertyName), CultureInfo.InvariantCulture);
        decimal left, right;
        int comparison = decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out left) && decimal.TryParse(showIf.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out right)
          ? left.CompareTo(right) : string.Compare(value, showIf.Value, StringComparison.OrdinalIgnoreCase);
        return showIf.Comparison == ShowIfComparison.Equal ? comparison == 0 : comparison != 0;
      }

      public override TypeConverter Converter
      {
        get
        {
          if (m_converter == null)
          {
            EditorAttribute editor = m_inner.Attributes.OfType<EditorAttribute>().FirstOrDefault(e => Type.GetType(e.EditorBaseTypeName) == typeof(TypeConverter));
            NumericCheckAttribute check = (NumericCheckAttribute)m_inner.Attributes[typeof(NumericCheckAttribute)];
            NumericSelectionAttribute[] selections = m_inner.Attributes.OfType<NumericSelectionAttribute>().OrderBy(a => Number(a.Value)).ToArray();
            m_converter = editor != null ? (TypeConverter)Activator.CreateInstance(Type.GetType(editor.EditorTypeName), true)
              : check != null || selections.Length > 0 ? new NumericConverter(m_view, PropertyType, check, selections) : m_inner.Converter;
          }
          return m_converter;
        }
      }
      public override Type ComponentType { get { return m_inner.ComponentType; } }
      public override bool IsReadOnly { get { return m_inner.IsReadOnly; } }
      public override Type PropertyType { get { return m_inner.PropertyType; } }
      public override bool CanResetValue(object component) { return false; }
      public override object GetValue(object component) { return m_inner.GetValue(component); }
      public override void ResetValue(object component) { }
      public override void SetValue(object component, object value) { m_inner.SetValue(component, value); }
      public override bool ShouldSerializeValue(object component) { return false; }
    }

    /// <summary>Shows and reads the number of a view property as its [NumericCheck] and [NumericSelection] describe.</summary>
    private class NumericConverter : TypeConverter
    {
      private readonly object m_view;
      private readonly Type m_type;
      private readonly NumericCheckAttribute m_check;
      private readonly NumericSelectionAttribute[] m_selections;
      private readonly IList<IUnit> m_units;

      public NumericConverter(object view, Type type, NumericCheckAttribute check, NumericSelectionAttribute[] selections)
      {
        m_view = view; m_type = Nullable.GetUnderlyingType(type) ?? type; m_check = check; m_selections = selections;
        m_units = Unit.ParseUnits(check != null && check.Units != null ? check.Units : "");
      }

      private decimal Limit(string limit)
      {
        decimal ret_val;
        return decimal.TryParse(limit, NumberStyles.Float, CultureInfo.InvariantCulture, out ret_val) ? ret_val : Convert.ToDecimal(Member(m_view, limit));
      }

      /// <summary>The texts that stand for values, in the order in which they are read and shown: substitutes, the minimum's texts, the selections.</summary>
      private List<KeyValuePair<string, decimal>> Texts(CultureInfo culture)
      {
        List<KeyValuePair<string, decimal>> ret_val = new List<KeyValuePair<string, decimal>>();
        if (m_check != null && m_check.Substitutes != null)
        {
          foreach (string[] pair in m_check.Substitutes.Split(';').Select(s => s.Split('='))) ret_val.Add(new KeyValuePair<string, decimal>(pair[0], Number(pair[1])));
        }
        if (m_check != null && m_check.MinimumSubstitutes != null)
        {
          foreach (string text in m_check.MinimumSubstitutes.Split(';')) ret_val.Add(new KeyValuePair<string, decimal>(text, Limit(m_check.Minimum)));
        }
        foreach (NumericSelectionAttribute selection in m_selections)
        {
          ret_val.Add(new KeyValuePair<string, decimal>(string.Format(culture, selection.Text, Number(selection.Value), m_units[0].Name).Trim(), Number(selection.Value)));
        }
        return ret_val;
      }

      private string Format(decimal value, CultureInfo culture)
      {
        int digits = m_check != null ? m_check.FractionalDigits : 0;
        return value.ToString(m_check != null && m_check.Format == "e+" ? "0." + new string('0', digits) + "e+00" : "F" + digits, culture);
      }

      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(string); }

      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType != typeof(string) || value == null) return base.ConvertTo(context, culture, value, destinationType);
        culture = culture ?? CultureInfo.CurrentCulture;
        decimal number = Convert.ToDecimal(value);
        foreach (KeyValuePair<string, decimal> text in Texts(culture)) if (text.Value == number) return text.Key;
        return Format(number, culture);
      }

      public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
        string text = value as string;
        if (text == null) return base.ConvertFrom(context, culture, value);
        culture = culture ?? CultureInfo.CurrentCulture;
        text = text.Trim();
        foreach (KeyValuePair<string, decimal> pair in Texts(culture)) if (string.Equals(pair.Key, text, StringComparison.CurrentCultureIgnoreCase)) return Convert.ChangeType(pair.Value, m_type);
        decimal number = Math.Round(Unit.ParseValue(text, m_units, culture), m_check != null ? m_check.FractionalDigits : 0, MidpointRounding.AwayFromZero);
        if (m_check == null && !m_selections.Any(s => Number(s.Value) == number)) throw new ArgumentException("'" + text + "' is not one of the offered values.", "value");
        if (m_check != null && (number < Limit(m_check.Minimum) || number > Limit(m_check.Maximum)))
        {
          throw new ArgumentOutOfRangeException("value", "'" + text + "' lies outside " + Format(Limit(m_check.Minimum), culture) + " to " + Format(Limit(m_check.Maximum), culture) + ".");
        }
        return Convert.ChangeType(number, m_type);
      }

      public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return m_selections.Length > 0; }
      public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return m_check == null; }
      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        return new StandardValuesCollection(m_selections.Select(s => Convert.ChangeType(Number(s.Value), m_type)).ToArray());
      }
    }
  }
  #endregion

  #region Canned experiments
  /// <summary>An experiment drawn with an image through a <see cref="CannedExperimentAdapter"/>.</summary>
  public interface ICannedExperiment
  {
    /// <summary>The image of the experiment.</summary>
    Image Image { get; }
    /// <summary>The image manager of the experiment.</summary>
    IImageManager ImageManagerForAdapter { get; set; }
    /// <summary>Paints the text of the experiment.</summary>
    void PaintTextForAdapter(Graphics g, IArea inner, decimal scale);
  }

  /// <summary>Lays out and paints a canned experiment.</summary>
  public class CannedExperimentAdapter
  {
    private readonly ICannedExperiment m_owner;

    /// <summary>Creates the adapter.</summary>
    public CannedExperimentAdapter(ICannedExperiment owner) { m_owner = owner; }

    /// <summary>Drops an image manager whose image is no longer the owner's image, so that layout makes a new one.</summary>
    public void PrepareLayout()
    {
      IImageManager manager = m_owner.ImageManagerForAdapter;
      if (manager != null && manager.Image != m_owner.Image) m_owner.ImageManagerForAdapter = null;
    }

    /// <summary>Gives the owner an image manager for its image and sets size to the image's size.</summary>
    public void CreateNewImageManager(ISpan size)
    {
      Image image = m_owner.Image;
      if (image != null)
      {
        size.Width = image.Width;
        size.Height = image.Height;
      }
      m_owner.ImageManagerForAdapter = new ImageManager(image, size);
    }

    /// <summary>Paints the image in the node's area, then the owner's text.</summary>
    public void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale)
    {
      Area area = ((PrometheusAction)m_owner).BoundsForHost;
      RectangleF rectangle = area.ToRectangle(scale);
      IImageManager manager = m_owner.ImageManagerForAdapter;
      if (manager != null && manager.Image != null) g.DrawImage(manager.Image, rectangle);
      m_owner.PaintTextForAdapter(g, area, scale);
    }
  }
  #endregion
}

namespace Brimerel.MethodEditor.Generic.Services
{
  /// <summary>Anchor of the namespace, from which the plug-in uses nothing.</summary>
  public static class ServicesNamespace
  {
  }
}

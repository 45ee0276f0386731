// Stand-in for the method editor host's library Brimerel.MethodEditor.Generic: the base of the
// experiments. It holds their values, raises ContentChanged, keeps the tree, saves and reads the values
// and lays the node out in the timeline.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Generic
{
  /// <summary>The base of the experiments of an instrument.</summary>
  public abstract class PrometheusAction : IAction, IActivityNode, IDisposable
  {
    #region Fields
    private const string HcdName = "Fragmentation_HCD";
    private const string HcdTypeName = "Fragmentation_HCD_Type";
    private const string SourceEnergyName = "SourceEnergy";
    private static readonly string[] ValueNames = { "MasterId", "DdMasterId", "Polarity", "DesolvationVoltage", "Resolution", "AgcTarget", "MaxInjectTime", "Microscans",
      "Loop_Count", "Exclusion", "Inclusion", "ExcludeIsotopes", "PickOtherIfIdle", "DefaultChargeState", "MinimumAgcTarget", "ChargeExclusionMask",
      "MultipleChargeStates", "RequirePeptideIsodistance", "DdFirstMass", "IsolationOffset", "UnderfillRatio", "DynamicExclusion" };
    private readonly Dictionary<string, decimal> m_values = new Dictionary<string, decimal>();
    private readonly Dictionary<string, Range> m_ranges = new Dictionary<string, Range>();
    private readonly List<INode> m_children = new List<INode>();
    private decimal? m_sourceEnergy;
    private CollisionEnergies m_hcdEnergies = new CollisionEnergies(new decimal[0], CollisionEnergies.EnergyType.Normalized);
    private IAction m_parent;
    private int m_delayedUpdates;
    private bool m_changedWhileDelayed;
    private readonly Area m_bounds = new Area();
    private readonly Area m_coreBounds = new Area();
    #endregion

    /// <summary>Creates the node; no virtual member is called here.</summary>
    protected PrometheusAction(IToolbox toolbox, InstrumentValues instrumentValues)
    {
      Toolbox = toolbox;
      InstrumentValues = instrumentValues;
      Guid = Guid.NewGuid();
      foreach (string name in new[] { "Mass", "Isolation", "Runtime", "LcHoldoff", "IsolationBackup" })
      {
        Range range = new Range(0, 0);
        if (name != "IsolationBackup") range.Changed += (sender, e) => OnContentChanged();
        m_ranges[name] = range;
      }
      foreach (string name in ValueNames) m_values[name] = 0m;
      SetDefaults();
    }

    #region Plumbing
    /// <inheritdoc />
    public event EventHandler ContentChanged;
    /// <summary>The toolbox.</summary>
    public IToolbox Toolbox { get; private set; }
    /// <summary>The instrument values.</summary>
    public InstrumentValues InstrumentValues { get; private set; }
    /// <summary>The parameters that this node uses.</summary>
    protected PrometheusElements Relevant { get; set; }
    /// <summary>The identity of the node.</summary>
    protected Guid Guid { get; set; }
    /// <summary>The number of the node in a saved method.</summary>
    public int MasterId { get { return GetInt("MasterId"); } private set { SetValue("MasterId", value); } }
    /// <summary>The number of the node that this node depends on in a saved method.</summary>
    protected int DdMasterId { get { return GetInt("DdMasterId"); } set { SetValue("DdMasterId", value); } }
    internal int DdMasterIdForHost { get { return DdMasterId; } }
    /// <summary>Whether the values are being read from a method.</summary>
    protected bool InDeserialization { get; private set; }
    /// <summary>The units of masses.</summary>
    protected IList<IUnit> UnitsMz { get { return Unit.ParseUnits("m/z"); } }
    /// <summary>The role of the user.</summary>
    public UserRole UserRole { get { return InstrumentValues.UserRole; } }
    /// <summary>The child nodes.</summary>
    public IList<INode> Children { get { return m_children; } }
    /// <summary>The parent node.</summary>
    public virtual IAction Parent { get { return m_parent; } set { m_parent = value; } }
    /// <summary>The object that the grid shows for this node.</summary>
    public object PropertyContent { get { return CoreView; } }

    /// <summary>Holds ContentChanged back until the result is disposed, then raises it once if a value changed.</summary>
    protected IDisposable GetDelayedUpdate()
    {
      m_delayedUpdates++;
      return new DelayedUpdate(this);
    }

    private sealed class DelayedUpdate : IDisposable
    {
      private PrometheusAction m_owner;
      public DelayedUpdate(PrometheusAction owner) { m_owner = owner; }
      public void Dispose()
      {
        if (m_owner == null) return;
        PrometheusAction owner = m_owner;
        m_owner = null;
        if (--owner.m_delayedUpdates == 0 && owner.m_changedWhileDelayed)
        {
          owner.m_changedWhileDelayed = false;
          owner.OnContentChanged();
        }
      }
    }

    private void OnContentChanged()
    {
      if (m_delayedUpdates > 0) m_changedWhileDelayed = true;
      else if (ContentChanged != null) ContentChanged(this, EventArgs.Empty);
    }

    private decimal GetValue(string name) { decimal ret_val; m_values.TryGetValue(name, out ret_val); return ret_val; }
    private int GetInt(string name) { return (int)GetValue(name); }
    private void SetValue(string name, decimal value)
    {
      if (m_values[name] == value) return;
      m_values[name] = value;
      OnContentChanged();
    }

    /// <summary>Takes the values that reports compare against.</summary>
    protected void ResetModified()
    {
      IsolationRangeBackup.Set(IsolationRange);
      MinimumAgcTargetBackup = MinimumAgcTarget;
      ChargeExclusionMaskBackup = ChargeExclusionMask;
    }

    /// <summary>Copies the values into target.</summary>
    protected void CopyTo(PrometheusAction target)
    {
      foreach (KeyValuePair<string, decimal> value in m_values) target.SetValue(value.Key, value.Value);
      foreach (KeyValuePair<string, Range> range in m_ranges) target.m_ranges[range.Key].Set(range.Value);
      target.SourceEnergy = SourceEnergy;
      target.HcdEnergies = HcdEnergies;
      target.MinimumAgcTargetBackup = MinimumAgcTargetBackup;
      target.ChargeExclusionMaskBackup = ChargeExclusionMaskBackup;
    }

    /// <inheritdoc />
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>Releases the resources.</summary>
    protected virtual void Dispose(bool disposeEvenManagedStuff) { }
    #endregion

    #region Values
    /// <summary>The polarity.</summary>
    public InstrumentPolarity Polarity { get { return (InstrumentPolarity)GetInt("Polarity"); } set { SetValue("Polarity", (int)value); } }
    /// <summary>The in-source CID energy, or null.</summary>
    public decimal? SourceEnergy
    {
      get { return m_sourceEnergy; }
      set
      {
        if (m_sourceEnergy == value) return;
        m_sourceEnergy = value;
        OnContentChanged();
      }
    }
    /// <summary>The IST desolvation voltage.</summary>
    public decimal DesolvationVoltage { get { return GetValue("DesolvationVoltage"); } set { SetValue("DesolvationVoltage", value); } }
    /// <summary>The resolution.</summary>
    public int Resolution { get { return GetInt("Resolution"); } set { SetValue("Resolution", value); } }
    /// <summary>The AGC target.</summary>
    public int AgcTarget { get { return GetInt("AgcTarget"); } set { SetValue("AgcTarget", value); } }
    /// <summary>The maximum injection time in ms.</summary>
    public virtual decimal MaxInjectTime { get { return GetValue("MaxInjectTime"); } set { SetValue("MaxInjectTime", value); } }
    /// <summary>The shortest maximum injection time.</summary>
    public abstract decimal MaxInjectTimeMinimum { get; }
    /// <summary>The microscans.</summary>
    public int Microscans { get { return GetInt("Microscans"); } set { SetValue("Microscans", value); } }
    /// <summary>The HCD collision energies.</summary>
    public CollisionEnergies HcdEnergies
    {
      get { return m_hcdEnergies; }
      set
      {
        m_hcdEnergies = value;
        OnContentChanged();
      }
    }
    /// <summary>The scan range.</summary>
    public IRange MassRange { get { return m_ranges["Mass"]; } }
    /// <summary>The isolation range.</summary>
    public IRange IsolationRange { get { return m_ranges["Isolation"]; } }
    /// <summary>The isolation range when the values were last taken as unmodified.</summary>
    public IRange IsolationRangeBackup { get { return m_ranges["IsolationBackup"]; } }
    /// <summary>The runtime in min.</summary>
    public IRange Runtime { get { return m_ranges["Runtime"]; } }
    /// <summary>The apex trigger in s.</summary>
    public IRange LcHoldoff { get { return m_ranges["LcHoldoff"]; } }
    /// <summary>The loop count.</summary>
    public int Loop_Count { get { return GetInt("Loop_Count"); } set { SetValue("Loop_Count", value); } }
    /// <summary>The exclusion list use.</summary>
    public int Exclusion { get { return GetInt("Exclusion"); } set { SetValue("Exclusion", value); } }
    /// <summary>The inclusion list use.</summary>
    public int Inclusion { get { return GetInt("Inclusion"); } set { SetValue("Inclusion", value); } }
    /// <summary>The isotope exclusion.</summary>
    public int ExcludeIsotopes { get { return GetInt("ExcludeIsotopes"); } set { SetValue("ExcludeIsotopes", value); } }
    /// <summary>Whether others are picked when idle.</summary>
    public int PickOtherIfIdle { get { return GetInt("PickOtherIfIdle"); } set { SetValue("PickOtherIfIdle", value); } }
    /// <summary>The default charge state.</summary>
    public int DefaultChargeState { get { return GetInt("DefaultChargeState"); } set { SetValue("DefaultChargeState", value); } }
    /// <summary>The minimum AGC target.</summary>
    public int MinimumAgcTarget { get { return GetInt("MinimumAgcTarget"); } set { SetValue("MinimumAgcTarget", value); } }
    /// <summary>The minimum AGC target when the values were last taken as unmodified.</summary>
    public int MinimumAgcTargetBackup { get; private set; }
    /// <summary>The excluded charges: bit z-1 stands for charge z.</summary>
    public int ChargeExclusionMask { get { return GetInt("ChargeExclusionMask"); } set { SetValue("ChargeExclusionMask", value); } }
    /// <summary>The excluded charges when the values were last taken as unmodified.</summary>
    public int ChargeExclusionMaskBackup { get; private set; }
    /// <summary>How several charge states are handled.</summary>
    public MultipleChargeStatesType MultipleChargeStates { get { return (MultipleChargeStatesType)GetInt("MultipleChargeStates"); } set { SetValue("MultipleChargeStates", (int)value); } }
    /// <summary>The peptide match.</summary>
    public PeptideMatchType RequirePeptideIsodistance { get { return (PeptideMatchType)GetInt("RequirePeptideIsodistance"); } set { SetValue("RequirePeptideIsodistance", (int)value); } }
    /// <summary>The fixed first mass.</summary>
    public decimal DdFirstMass { get { return GetValue("DdFirstMass"); } set { SetValue("DdFirstMass", value); } }
    /// <summary>The isolation offset.</summary>
    public decimal IsolationOffset { get { return GetValue("IsolationOffset"); } set { SetValue("IsolationOffset", value); } }
    /// <summary>The underfill ratio in %.</summary>
    public decimal UnderfillRatio { get { return GetValue("UnderfillRatio"); } private set { SetValue("UnderfillRatio", value); } }
    /// <summary>The underfill ratio as the grid edits it.</summary>
    public decimal UnderfillRatioGui { get { return UnderfillRatio; } set { UnderfillRatio = value; } }
    /// <summary>The dynamic exclusion in s.</summary>
    public virtual decimal DynamicExclusion { get { return GetValue("DynamicExclusion"); } set { SetValue("DynamicExclusion", value); } }
    /// <summary>The shortest dynamic exclusion.</summary>
    public abstract decimal DynamicExclusionMinimum { get; }
    #endregion

    #region Description of the node
    /// <summary>The element name of the node in a saved method.</summary>
    protected abstract string XmlName { get; }
    internal string XmlNameForHost { get { return XmlName; } }
    /// <summary>The view that the grid shows.</summary>
    public abstract IPrometheusActionView CoreView { get; }
    /// <summary>Whether the node takes its master id from its parent.</summary>
    protected abstract bool InheritParentsMasterId { get; }
    /// <summary>The parameters checked in a complete validation.</summary>
    public abstract PrometheusElements Check { get; }
    /// <summary>Creates a new node of the same kind.</summary>
    protected abstract PrometheusAction CreateNewInstance();
    internal PrometheusAction CreateNewInstanceForHost() { return CreateNewInstance(); }
    /// <summary>Whether the node can collapse.</summary>
    public abstract bool CanCollapse();
    /// <summary>Whether the node can expand.</summary>
    public abstract bool CanExpand();
    /// <summary>Whether orphan may be added as a compound child.</summary>
    public abstract bool AcceptsInCompound(IAction orphan);
    /// <summary>Whether the node may hang under parentCandidate.</summary>
    public abstract bool CanLinkTo(IAction parentCandidate);
    /// <summary>Whether orphan may become a child.</summary>
    public abstract bool Accepts(INode orphan);
    /// <summary>The name of the node.</summary>
    public abstract string PublicName { get; }
    /// <summary>A description text of the node; the public name where no other is given.</summary>
    public virtual string Get(DescriptionType description) { return PublicName; }

    /// <summary>Sets the instrument's defaults of a new node.</summary>
    public virtual void New()
    {
      using (GetDelayedUpdate()) SetDefaults();
    }

    private void SetDefaults()
    {
      Runtime.Set(0, InstrumentValues.MethodTimeDefault);
      Resolution = InstrumentValues.ResolutionDefault;
      SetValue("MaxInjectTime", InstrumentValues.MaxInjectTimeMinimum);
      Microscans = 1;
      MassRange.Set(InstrumentValues.MassRangeDefaultMinimum, InstrumentValues.MassRangeDefaultMaximum);
      IsolationRange.Set(InstrumentValues.IsolationRangeDefaultMinimum, InstrumentValues.IsolationRangeDefaultMaximum);
      DefaultChargeState = InstrumentValues.DefaultChargeStateDefault;
      MinimumAgcTarget = InstrumentValues.MinimumAgcTargetDefault;
      ResetModified();
    }
    #endregion

    #region Saving and opening
    /// <summary>Numbers the node before it is saved.</summary>
    public virtual void SerializationPrepare(ICounter counter)
    {
      PrometheusAction parent = Parent as PrometheusAction;
      MasterId = InheritParentsMasterId && parent != null ? parent.MasterId : counter.Next();
    }

    /// <summary>Writes an element named <see cref="XmlName"/> with one child element per value.</summary>
    public virtual XmlNode Serialize(XmlNode parent)
    {
      ISerializeToolbox serializer = Toolbox.SerializeToolbox;
      XmlNode ret_val = (parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(XmlName);
      parent.AppendChild(ret_val);
      List<ISerializationObject> items = m_values.Select(v => serializer.Encapsulate(v.Key, v.Value)).ToList();
      if (SourceEnergy.HasValue) items.Add(serializer.Encapsulate(SourceEnergyName, SourceEnergy.Value));
      foreach (KeyValuePair<string, Range> range in m_ranges.Where(r => r.Key != "IsolationBackup"))
      {
        items.Add(serializer.Encapsulate(range.Key + "_low", range.Value.Start));
        items.Add(serializer.Encapsulate(range.Key + "_high", range.Value.End));
      }
      items.Add(serializer.Encapsulate(HcdTypeName, (int)HcdEnergies.Type));
      items.AddRange(HcdEnergies.ToArray().Select(e => serializer.Encapsulate(HcdName, e)));
      serializer.Serialize(ret_val, items);
      return ret_val;
    }

    /// <summary>Reads the values back from the stored values.</summary>
    protected virtual void DeserializeValues(ISerializationDictionary values)
    {
      ISerializationAttributes attributes;
      foreach (string name in m_values.Keys.ToList())
      {
        if (values.Contains(name)) SetValue(name, values.RetrieveDecimal(name, out attributes, null));
      }
      SourceEnergy = values.Contains(SourceEnergyName) ? values.RetrieveDecimal(SourceEnergyName, out attributes, null) : (decimal?)null;
      foreach (KeyValuePair<string, Range> range in m_ranges.Where(r => values.Contains(r.Key + "_low")))
      {
        range.Value.Set(values.RetrieveDecimal(range.Key + "_low", out attributes, null), values.RetrieveDecimal(range.Key + "_high", out attributes, null));
      }
      CollisionEnergies.EnergyType type = values.Contains(HcdTypeName) ? (CollisionEnergies.EnergyType)values.RetrieveDecimal(HcdTypeName, out attributes, null) : HcdEnergies.Type;
      HcdEnergies = new CollisionEnergies(values.RetrieveStrings(HcdName).Select(e => decimal.Parse(e, NumberStyles.Number, CultureInfo.InvariantCulture)).ToArray(), type);
      ResetModified();
    }

    /// <summary>Reads the node from its element; the node stays in deserialization until <see cref="FinishDeserialization"/>.</summary>
    internal void DeserializeForHost(XmlElement element)
    {
      InDeserialization = true;
      New();
      DeserializeValues(Toolbox.SerializeToolbox.Deserialize(element.ChildNodes.OfType<XmlNode>()));
    }

    /// <summary>Ends the reading of a method, after the nodes were linked.</summary>
    public virtual bool FinishDeserialization()
    {
      InDeserialization = false;
      return true;
    }
    #endregion

    #region Timeline
    /// <summary>The area of the node in the timeline.</summary>
    protected IArea Bounds { get { return m_bounds; } }
    /// <summary>The area of the node's own drawing.</summary>
    protected IArea CoreBounds { get { return m_coreBounds; } }
    internal Area BoundsForHost { get { return m_bounds; } }
    /// <summary>The image manager.</summary>
    protected IImageManager ImageManager { get; set; }

    /// <summary>Lays the node out at upperLeft, at the size of its image manager, which is made where there is none.</summary>
    public virtual void Layout(IPosition upperLeft)
    {
      if (ImageManager == null) CreateNewImageManager(new Span(100, 40));
      ISpan size = ImageManager.Size;
      m_bounds.RangeX = new Range(upperLeft.X, upperLeft.X + size.Width);
      m_bounds.RangeY = new Range(upperLeft.Y, upperLeft.Y + size.Height);
      m_coreBounds.RangeX = m_bounds.RangeX;
      m_coreBounds.RangeY = m_bounds.RangeY;
    }

    /// <summary>Creates an image manager without an image at the given size.</summary>
    protected virtual void CreateNewImageManager(ISpan size) { ImageManager = new ImageManager(null, size); }
    /// <summary>Paints the node in the timeline.</summary>
    public virtual void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale) { }
    /// <summary>Paints the link between parent and child.</summary>
    public virtual void PaintLink(Graphics g, IActivityNode parent, IActivityNode child, Region region, decimal scale) { }
    /// <summary>Paints the icon of the node.</summary>
    public virtual void PaintIcon(Graphics g, IActivityNode node, IArea position, INodeVisualState state, decimal scale) { }
    /// <summary>Paints the text of the node.</summary>
    protected virtual void PaintText(Graphics g, IArea inner, decimal scale) { }
    #endregion
  }
}

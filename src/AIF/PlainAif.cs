using System;
using System.Xml;
using Brimerel.Componentized.Infrastructure.Factory;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus;

namespace Brimerel.MethodEditor.Freya.AIF {
  /// <summary> CannedExperiment for the HR-Aif </summary>
  [UhmrExperiment]
  class PlainAif : CannedExperiment {
    private PlainAifView m_view;

    internal const string ExperimentName = "AIF — MS/MS";
    /// <summary>
    /// Starting normalized collision energy written by New().
    /// </summary>
    internal const decimal DefaultCe = 100; //HCD Normalized, technically.
    internal const string Templates = "UHMR";

    protected internal PlainAif(IToolbox toolbox, InstrumentValues instrumentValues) :
      base(toolbox, instrumentValues, Brimerel.Prometheus.Resources.MethodAif) {
      // Same relevant detail flags as the full-scan experiment.
      Relevant = Details.Scan | Details.SourceCid | Details.Hcd | Details.DesolvationVoltage | Details.AgcTarget | Details.Microscans | Details.Masses | Details.Range | Details.MaximumIt | Details.Polarity | Details.TimeRange;
      m_view = new PlainAifView(this);
    }

    ///<summary>INode's Xml element name</summary>
    protected override string XmlName { get { return "Aif.1"; } }
    ///<summary>Returns the View to present to the interface</summary>
    public override IPrometheusActionView CoreView { get { return m_view; } }
    ///<summary>Decides whether to inherit child masterIds from parental masterId</summary>
    protected override bool InheritParentsMasterId { get { return false; } }
    ///<summary>Decides which properties to compare in order to consider an INode modified
    ///<remarks>Can be used to exclude properties from comparing</remarks></summary> 
    public override PrometheusElements Check { get { return Relevant & ~Details.System; } }
    ///<summary>Creates a new instance of the encapsulating class</summary>
    ///<returns>New instance of this class</returns>
    protected override PrometheusAction CreateNewInstance() { return new PlainAif(Toolbox, InstrumentValues); }

    /// <summary>
    /// Serializes the experiment to the XmlNode
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    public override XmlNode Serialize(XmlNode parent) {
      var result = base.Serialize(parent);
      // An empty HCD list is still written out, as a single Fragmentation_HCD entry of 0, so the
      // saved method always carries an HCD value.
      if(HcdEnergies.Count == 0) {
        var fragmentation = Toolbox.SerializeToolbox.Encapsulate("Fragmentation_HCD", 0M);
        Toolbox.SerializeToolbox.Serialize(result, new[] { fragmentation });
      }
      return result;
    }

    /// <summary>
    /// Deserializes the contained values of the protocol (MSType)
    /// </summary>
    /// <param name="values"></param>
    protected override void DeserializeValues(ISerializationDictionary values) {
      base.DeserializeValues(values);
      // A stored source energy is clamped into [SourceCidSketchMinimum, SourceCidMaximum]; a null
      // value is left as it is.
      if(SourceEnergy.HasValue) SourceEnergy = Math.Min(InstrumentValues.SourceCidMaximum, Math.Max(InstrumentValues.SourceCidSketchMinimum, SourceEnergy.Value)); //Assymmetric treatment garantees exactly one off value - on the server.
      // The reverse of Serialize: a lone 0 energy is read back as an empty list, and its energy
      // type is kept.
      if(HcdEnergies.Count == 1 && HcdEnergies[0] == 0) HcdEnergies = new CollisionEnergies(new decimal[0], HcdEnergies.Type);
      // Reclamp the microscan count against the limits implied by the loaded resolution and
      // injection time.
      m_view.ReassignMicroScans();
    }
    ///<summary>Gets the minimum for the property MaxInjectTime</summary>
    public override decimal MaxInjectTimeMinimum { get { return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon; } }
    ///<summary>(Overridden) Gets or Sets the MaxInjectTime represented in the Protocol</summary>
    public override decimal MaxInjectTime { get { return MaxInjectTimeAuto; } set { MaxInjectTimeAuto = value; } }
    ///<summary>Allows collapsing and expanding this experiment regardless of an attached measurement</summary>
    public override bool CanCollapse() { return true; }
    ///<summary>Returns true if this experiment has a measurement attached (the Uhmr never has)</summary>
    public override bool CanExpand() { return false; }
    ///<summary>Assures that no foreign children are accepted</summary>
    ///<param name="orphan">Orphan to check if to accept it when dropped</param>
    ///<returns>Always false</returns>
    public override bool AcceptsInCompound(IAction orphan) { return false; }
    ///<summary>Decides whether the given parentCandidate may be the parent of this experiment</summary>
    ///<param name="parentCandidate">The desired parent</param>
    ///<returns>True if parentCandidate is either a Template or Segment, otherwise false</returns>
    public override bool CanLinkTo(IAction parentCandidate) { return parentCandidate is ISegment || parentCandidate is ITemplate; }
    /// <summary>Reject all children, it has none;</summary>
    /// <param name="orphan">Anything...</param>
    /// <returns>Always false</returns>
    public override bool Accepts(INode orphan) { return false; }
    /// <summary>Constructs a new instance, defaults to a sensible value</summary>
    public override void New() {
      using(GetDelayedUpdate()) {
        base.New();
        // Unlike the full scan, AIF starts with one normalized energy of DefaultCe.
        HcdEnergies = new CollisionEnergies(new[] { DefaultCe }, CollisionEnergies.EnergyType.Normalized);
        Resolution = 70000;
        AgcTarget = 1000000;
        MaxInjectTime = 200;
        DesolvationVoltage = UhmrValues.DefaultDesolvation;
        MassRange.Set(2000, 10000);
        // The range -1..-1 is the one the isolation presenter displays as "Off".
        IsolationRange.Set(-1, -1);
        // The defaults just assigned must not count as user edits.
        ResetModified();
      }
    }
    public override string PublicName { get { return ExperimentName; } }
    public override string Get(DescriptionType description) {
      return description == DescriptionType.Summary || description == DescriptionType.Full ? "All Ion Fragmentation or MS/MS scan" : base.Get(description);
    }
  }
}

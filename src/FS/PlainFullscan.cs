using System;
using Brimerel.Componentized.Infrastructure.Factory;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Freya.FS {
  /// <summary> Description of PlainFullscan. </summary>
  [UhmrExperiment]
  class PlainFullscan : CannedExperiment {
    private PlainFullscanView m_view;

    /// <summary>
    /// Display name shown to the user through PublicName.
    /// </summary>
    internal const string ExperimentName = "Full MS — SIM";
    internal const string Templates = "UHMR";

    /// <summary>
    /// The resource argument is handed to the base class together with the toolbox and the
    /// instrument limits.
    /// </summary>
    protected internal PlainFullscan(IToolbox toolbox, InstrumentValues instrumentValues) :
      base(toolbox, instrumentValues, Prometheus.Resources.MethodFullMs) {
      // Relevant lists the detail flags this experiment reports and compares; Check narrows it
      // further by removing Details.System.
      Relevant = Details.Scan | Details.SourceCid | Details.Hcd | Details.DesolvationVoltage | Details.AgcTarget | Details.Microscans | Details.Masses | Details.Range | Details.MaximumIt | Details.Polarity | Details.TimeRange;
      // The view is built last because its constructor reads InstrumentValues and Toolbox through
      // this instance.
      m_view = new PlainFullscanView(this);
    }
    ///<summary>INode's Xml element name</summary>
    protected override string XmlName { get { return "Fullscan.1"; } }
    ///<summary>Returns the View to present to the interface</summary>
    public override IPrometheusActionView CoreView { get { return m_view; } }
    ///<summary>Decides whether to inherit child masterIds from parental masterId</summary>
    protected override bool InheritParentsMasterId { get { return false; } }
    ///<summary>Decides which properties to compare in order to consider an INode modified
    ///<remarks>Can be used to exclude properties from comparing</remarks></summary> 
    public override PrometheusElements Check { get { return Relevant & ~Details.System; } }
    ///<summary>Creates a new instance of the encapsulating class</summary>
    ///<returns>New instance of this class</returns>
    protected override PrometheusAction CreateNewInstance() { return new PlainFullscan(Toolbox, InstrumentValues); }

    /// <summary>
    /// Deserializes the contained values of the protocol (MSType)
    /// </summary>
    /// <param name="values"></param>
    protected override void DeserializeValues(ISerializationDictionary values) {
      // Clamping and microscan limits need the deserialized values, so the base call comes first.
      base.DeserializeValues(values);
      // A stored source energy is clamped into [SourceCidSketchMinimum, SourceCidMaximum]; a null
      // value is left as it is.
      if (SourceEnergy.HasValue) SourceEnergy = Math.Min(InstrumentValues.SourceCidMaximum, Math.Max(InstrumentValues.SourceCidSketchMinimum, SourceEnergy.Value)); //Asymmetric treatment guarantees exactly one off value - on the server.
      // The stored microscan count may exceed the limit implied by the loaded resolution and
      // injection time, so it is reduced here.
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
      // The delayed update groups all the default assignments below into one update.
      using(GetDelayedUpdate()) {
        base.New();
        // The HCD energy list starts with a single zero entry.
        HcdEnergies = new CollisionEnergies(InstrumentValues, new[] { 0M });
        Resolution = 70000;
        AgcTarget = 1000000;
        MaxInjectTime = 200;
        DesolvationVoltage = UhmrValues.DefaultDesolvation;
        // Resolution here is the stored value; the grid shows it multiplied by 5/7, so 70000
        // appears as 50,000.
        MassRange.Set(2000, 10000);
        // The range -1..-1 is the one the isolation presenter displays as "Off".
        IsolationRange.Set(-1, -1);
        // The defaults just assigned must not count as user edits.
        ResetModified();
      }
    }
    public override string PublicName { get { return ExperimentName; } }

    public override string Get(DescriptionType description) {
      return description == DescriptionType.Summary || description == DescriptionType.Full ? "Full MS or SIM scan" : base.Get(description);
    }
  }
}

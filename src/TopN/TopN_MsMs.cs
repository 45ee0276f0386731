/*
 * Holds the settings of the dependent MS² scan of a TopN method, which may only link under a
 * TopN_Fullscan parent. Whenever that parent reports a content change, it copies the parent's
 * polarity, source energy and desolvation voltage. It asks its view to recheck when the isolation
 * range changes and after values load. It draws nothing and lays itself out with the same -1..0
 * range on both axes. On save, an empty HCD energy list is written as one legacy zero value, which
 * is read back as an empty list.
 */
using System;
using System.Drawing;
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Freya.TopN
{
  internal class TopN_MsMs : UhmrAction
  {
    #region CollisionEnergyType


    /// <summary>
    /// The single HCD energy that New puts into a fresh energy list.
    /// </summary>
    internal const decimal DefaultNce = 30m;


    #endregion
    #region Constructors, Destructor


    internal TopN_MsMs(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
    {
      // Relevant is the set of element flags this action handles; Check and Serialize derive their
      // masks from it.
      Relevant = PrometheusElements.TopN
           | PrometheusElements.IsolationWidth
           | PrometheusElements.IsolationOffset
           | PrometheusElements.IrmMode
           | PrometheusElements.IrmSpectra
           | PrometheusElements.IrmMassRange
           | PrometheusElements.MasterId
           ;
      // The view is created before the Changed subscription because Range_Changed calls Recheck
      // without a null check.
      m_view = new TopN_MsMsView(this);
      IsolationRange.Changed += Range_Changed;
      // Runs the initial sync; values are copied only if Parent is already a TopN_Fullscan at this
      // point.
      Parent_ContentChanged();
    }


    /// <summary>
    /// Converts an existing instance into a derived type. It copies the values and Guid, then
    /// disposes the source, so the source must not be used afterwards.
    /// </summary>
    internal TopN_MsMs(TopN_MsMs source) :
      this(source.Toolbox, source.InstrumentValues)
    {
      // Throws when both runtime types match, e.g. a plain TopN_MsMs passed while building a plain
      // TopN_MsMs.
      if (source.GetType() == GetType()) throw new ArgumentException("Parameter must be of a derived class type.", "source");
      source.CopyTo(this);
      Guid     = source.Guid;
      source.Dispose();
    }


    protected override void Dispose(bool disposeEvenManagedStuff)
    {
      if (disposeEvenManagedStuff)
      {
        // An exception while unsubscribing is swallowed so that base.Dispose still runs.
        try
        {
          IsolationRange.Changed -= Range_Changed;
        }
        // ReSharper disable EmptyGeneralCatchClause
        catch
        // ReSharper restore EmptyGeneralCatchClause
        {
        }
      }
      base.Dispose(disposeEvenManagedStuff);
    }


    private void Range_Changed(object sender, EventArgs e)
    {
      // Ignored while loading; DeserializeValues calls Recheck itself once the values are in
      // place.
      if (InDeserialization) return;
      m_view.Recheck();
    }


    private void Parent_ContentChanged()
    {
      if (InDeserialization) return;
      if (m_view != null) m_view.Recheck();
      // Only a TopN_Fullscan parent supplies values; with no parent or another parent type, the
      // current values stay unchanged.
      var fullScan = Parent as TopN_Fullscan;
      if (fullScan != null)
      {
        Polarity             = fullScan.Polarity;
        SourceEnergy         = fullScan.SourceEnergy;
        DesolvationVoltage   = fullScan.DesolvationVoltage;
      }
    }


    private void Parent_ContentChanged(object sender, EventArgs e)
    {
      Parent_ContentChanged();
    }


    #endregion
    #region Properties


    public override Decimal MaxInjectTimeMinimum
    {
      get
      {
        // The lower limit sits one epsilon below the instrument minimum; with a minimum of 1 and
        // an epsilon of 0.001 it is 0.999.
        return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon;
      }
    }


    public override Decimal MaxInjectTime
    {
      // Maps the inject time onto MaxInjectTimeAuto.
      get { return MaxInjectTimeAuto; }
      set { MaxInjectTimeAuto = value; }
    }
    #endregion
    #region Xml
    protected override String XmlName { get { return "TopN_MsMs.1"; } }
    #endregion
    #region UI
    public override IPrometheusActionView CoreView { get { return m_view; } }
    #endregion
    #region Methods
    #region Prototype
    /// <summary>
    /// The parent's MasterId is not inherited; SerializationPrepare copies it into DdMasterId
    /// instead.
    /// </summary>
    protected override Boolean InheritParentsMasterId { get { return false; } }
    /// <summary>
    /// Masks AgcTarget and MaxInjectTime out of Relevant, so those two are never checked even if
    /// they are added to Relevant.
    /// </summary>
    public override PrometheusElements Check { get { return Relevant & ~PrometheusElements.AgcTarget & ~PrometheusElements.MaxInjectTime; } }
    protected override PrometheusAction CreateNewInstance() { return new TopN_MsMs(Toolbox, InstrumentValues); }
    public override Boolean CanCollapse() { return true; }
    public override Boolean CanExpand() { return false; }
    #endregion
    #region Linkable
    public override Boolean AcceptsInCompound(IAction orphan) { return false; }
    public override Boolean CanLinkTo(IAction parentCandidate)
    {
      if (parentCandidate == null) return false;
      if (parentCandidate is TopN_Fullscan) return true;
      return false;
    }

    public override Boolean Accepts(INode orphan)
    {
      return false; // Don't allow inserts in compounds!
    }

    public override IAction Parent
    {
      get { return base.Parent; }
      set
      {
        // Detaches from the old parent first, so that parent's later changes no longer overwrite
        // these values. The new parent is then attached and synced at once.
        if (Parent != null) Parent.ContentChanged -= Parent_ContentChanged;
        base.Parent = value;
        if (Parent != null)
        {
          Parent.ContentChanged += Parent_ContentChanged;
          Parent_ContentChanged();
        }
      }
    }
    #endregion
    #region Layout
    public override void Layout(IPosition upperLeft)
    {
      // The same range object is assigned to both axes of the core and outer bounds, whatever
      // upperLeft is.
      IRange r = Toolbox.CreateRange(-1m, 0m);
      CoreBounds.RangeX = r;
      CoreBounds.RangeY = r;

      base.Bounds.RangeX = r;
      base.Bounds.RangeY = r;
    }
    #endregion
    #region File Handling
    public override void New()
    {
      // Defaults are set inside one delayed-update scope, and ResetModified then marks the fresh
      // defaults as unmodified.
      using(GetDelayedUpdate())
      {
        base.New();
        HcdEnergies = new CollisionEnergies(InstrumentValues, new[] { DefaultNce });
        Resolution = 70000;
        AgcTarget = 1000000;
        MaxInjectTime = 200m;
        Loop_Count = 5;
        MassRange.Set(2000m, 10000m);
        // Start holds a dummy width and End the real default width; DeserializeValues follows the
        // same pattern.
        IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
        IsolationRange.End = InstrumentValues.IsolationWidthDefault;
        Exclusion = 1;
        MinimumAgcTarget = InstrumentValues.MinimumAgcTargetDefault;
        MultipleChargeStates = MultipleChargeStatesType.OneAdjustedAlways;
        DdFirstMass = InstrumentValues.DdFirstMassMinimum;
        ResetModified();
      }
    }

    public override String PublicName
    {
      get { return "Full MS / dd-MS² (TopN) MS² component"; }
    }

    public override void SerializationPrepare(ICounter counter)
    {
      base.SerializationPrepare(counter);
      var fullScan = Parent as TopN_Fullscan;
      if (fullScan != null) DdMasterId = fullScan.MasterId;
    }

    public override XmlNode Serialize(XmlNode parent)
    {
      // When energies exist, StepCollisionEnergies is dropped from Relevant for the base write and
      // restored at the end.
      var saved = Relevant;
      if (HcdEnergies.Count > 0) Relevant = saved & ~PrometheusElements.StepCollisionEnergies;
      XmlNode result = base.Serialize(parent);
      if (HcdEnergies.Count == 0)
      {
        // With no energies, a legacy Fragmentation_HCD value of 0 is written. DeserializeValues
        // turns that single 0 back into an empty list on load.
        var obsolete = Toolbox.SerializeToolbox.Encapsulate("Fragmentation_HCD", 0m);
        Toolbox.SerializeToolbox.Serialize(result, new[] { obsolete });
      }
      Relevant = saved;
      return result;
    }

    protected override void DeserializeValues(ISerializationDictionary values)
    {
      base.DeserializeValues(values);
      IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
      ISerializationAttributes attribs;
      IsolationRange.End = values.RetrieveDecimal("Isolation_high", out attribs, UnitsMz);
      // A loaded list of exactly [0] becomes an empty list with the same Type, the inverse of the
      // legacy value written by Serialize.
      if (HcdEnergies.Count == 1 && HcdEnergies[0] == 0.0m) HcdEnergies = new CollisionEnergies(new decimal[0], HcdEnergies.Type);
      m_view.Recheck();
    }

    public override Boolean FinishDeserialization()
    {
      base.FinishDeserialization();
      // Re-applies the parent sync after base loading; the result is true whatever base returned.
      Parent_ContentChanged();
      return true;
    }
    #endregion
    #region General Paint
    /// <summary>
    /// Every painting override is empty, so this action draws no link, item or icon.
    /// </summary>
    public override void PaintLink
    (
      Graphics       g,
      IActivityNode  parent, 
      IActivityNode  child, 
      Region         region, 
      Decimal        scale
    ) {}

    public override void PaintItem
    (
      Graphics       g,
      IActivityNode  node, 
      Region         region, 
      Decimal        scale
    ) {}

    public override void PaintIcon
    (
      Graphics g, 
      IActivityNode node,
      IArea position,
      INodeVisualState state,
      Decimal scale
    )
    {}
    #endregion
    #endregion
    #region Fields
    /// <summary>
    /// Created in the constructor and never replaced; it serves as CoreView.
    /// </summary>
    private TopN_MsMsView  m_view;
    #endregion
  }

}

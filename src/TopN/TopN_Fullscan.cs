namespace Brimerel.MethodEditor.Freya.TopN
{
  using System;

  using System.Drawing;
  using System.Text;

  using Brimerel.MethodEditor.Freya.Editors;
  using Brimerel.MethodEditor.Generic;
  using Brimerel.MethodEditor.Generic.Reporter;
  using Brimerel.MethodEditor.Link;
  using Brimerel.MethodEditor.Link.PropertyGrids;
  using Brimerel.MethodEditor.Link.Toolbox;
  using Brimerel.MethodEditor.Link.Toolbox.Serialization;
  using Brimerel.Prometheus;

  using System.ComponentModel;
  using System.Linq;

  /// <summary>
  /// TopN_Fullscan is a CannedExperiment that represents a top N experiment
  /// with a full scan (single or multiple microscans) and an MsMs scan.
  /// </summary>
  [UhmrExperiment]
  internal class TopN_Fullscan : CannedExperiment
  {
    #region Constant Defintions

    internal const string ExperimentName = "Full MS / dd-MS² (TopN)"; // TopN_FullScan defines The name of the experiment
    internal const string Templates = "UHMR"; // TopN_FullScan defines all of the supported templates

    #endregion Constant Defintions

    #region Member Variables

    private TopN_FullscanView m_view; // Pointer to the property grid implementation
    private Image m_standardImage; // Image shown for a single MsMs loop
    private Image m_multipleInstancesImage; // Image shown for multiple MsMs loops

    #endregion Member Variables

    #region Construction

    /// <summary>
    /// Initializes a new instance of the TopN_Fullscan class.
    /// </summary>
    /// <param name="toolbox">Reference to the toolbox interface.</param>
    /// <param name="instrumentValues">Reference to the instrument values.</param>
    protected internal TopN_Fullscan(IToolbox toolbox, InstrumentValues instrumentValues)
      : base(toolbox, instrumentValues, null)
    {
      // The unnamed bits (1L and 17179869184L) are used as they stand. Check removes bit 1L again,
      // so its mask must be kept in step with this one.
      Relevant = (PrometheusElements)1L | PrometheusElements.Runtime | PrometheusElements.MassRange | PrometheusElements.IsolationRange |
          PrometheusElements.Resolution | PrometheusElements.AgcTarget | PrometheusElements.HcdEnergy | PrometheusElements.InSourceCidEnergy |
          PrometheusElements.Polarity | PrometheusElements.MaxInjectTime | PrometheusElements.Microscans |
          (PrometheusElements)17179869184L | PrometheusElements.DesolvationVoltage;
      m_view = new TopN_FullscanView(this); // Create a new view for this node
    }

    #endregion Construction

    #region Public Members

    /// <summary>
    /// Gets the child TopN_MsMs node implementation.
    /// </summary>
    internal TopN_MsMs MsMs
    {
      get
      {
        if (Children.Count == 0)
        {
          return null;
        }

        // Direct cast: a first child of any other type would throw here. Accepts only lets
        // TopN_MsMs nodes in.
        return (TopN_MsMs)Children[0];
      }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Gets the experiment node image.
    /// </summary>
    public override Image Image
    {
      get
      {
        TopN_MsMs tempNode = MsMs;

        // A loop count above 1 selects the multi-loop image. Both images are fetched lazily and
        // cached.
        if (tempNode != null && tempNode.Loop_Count > 1)
        {
          if (m_multipleInstancesImage == null)
          {
            m_multipleInstancesImage = Resources.MethodTopNs;
          }

          return m_multipleInstancesImage;
        }

        if (m_standardImage == null)
        {
          m_standardImage = Resources.MethodTopN;
        }

        return m_standardImage;
      }
    }

    /// <summary>
    /// Gets the name for this experiment type stored in XML. Use a dot in the name to support versioning
    /// </summary>
    protected override string XmlName
    {
      // The text after the dot is the version of the stored XML name; changing it affects how
      // existing methods are matched when loaded.
      get { return "TopN.1"; }
    }

    /// <summary>
    /// Gets the method edits View Implementation for this experiment type.
    /// </summary>
    public override IPrometheusActionView CoreView
    {
      get { return m_view; }
    }

    /// <summary>
    /// Gets a value indicating whether this experiment inherits its Id from its parent template or segment.
    /// </summary>
    protected override bool InheritParentsMasterId
    {
      get { return false; }
    }

    /// <summary>
    /// Gets the range of relevant method parameters for this node when a complete validation is
    /// performed.
    /// </summary>
    public override PrometheusElements Check
    {
      get
      {
        // Complete validation skips the bits removed here, among them IsolationRange, HcdEnergy,
        // InSourceCidEnergy and Microscans. The microscan count is kept in range by
        // ReassignMicroScans instead.
        return Relevant & ~((PrometheusElements)1L | PrometheusElements.IsolationRange | PrometheusElements.HcdEnergy |
            PrometheusElements.InSourceCidEnergy | PrometheusElements.Microscans);
      }
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// This method is called by the method editor to create additional instances of a node when
    /// a method is loaded (each node in the loaded method marked with this experiment
    /// needs a new node instance of this class)
    /// </summary>
    /// <returns>New instance of the class.</returns>
    protected override PrometheusAction CreateNewInstance()
    {
      return new TopN_Fullscan(Toolbox, InstrumentValues);
    }

    /// <summary>
    /// Deserializes values out of the specified serialization dictionary.
    /// </summary>
    /// <param name="values">The serialization data</param>
    protected override void DeserializeValues(ISerializationDictionary values)
    {
      base.DeserializeValues(values);

      if (SourceEnergy.HasValue)
      {
        // Clamps a loaded energy into [SourceCidSketchMinimum, SourceCidMaximum], so a stored
        // value outside that range never reaches the node. A missing value stays missing.
        SourceEnergy = Math.Min(InstrumentValues.SourceCidMaximum, Math.Max(InstrumentValues.SourceCidSketchMinimum, SourceEnergy.Value));
      }

      //// we must revalidate the microscan count, because the values or maximum may have changed
      //// we don't want to generate any trouble later when parameter check ensures bounds
      m_view.ReassignMicroScans();
    }

    /// <summary>
    /// Gets the minimum value a user can select at runtime for the injection time
    /// </summary>
    public override decimal MaxInjectTimeMinimum
    {
      get
      {
        // The epsilon is taken off the minimum so that a value equal to the instrument minimum
        // still passes a lower-bound check that uses this value.
        return this.InstrumentValues.MaxInjectTimeMinimum - this.InstrumentValues.MaxInjectTimeEpsilon;
      }
    }

    /// <summary>
    /// Gets or sets the maximum time that the instrument waits to accumulate the required ion
    /// population for the full scan.
    /// </summary>
    public override decimal MaxInjectTime
    {
      get { return this.MaxInjectTimeAuto; }
      set { this.MaxInjectTimeAuto = value; }
    }

    /// <summary>
    /// Checks, if this node could collapse.
    /// </summary>
    /// <returns>Always true: collapsing is allowed.</returns>
    public override bool CanCollapse()
    {
      return true;
    }

    /// <summary>
    /// Checks, if this node could expand (that means, acts as a compound parent).
    /// </summary>
    /// <returns>A value indicating whether this node may expand, that is, is allowed
    /// act as a compound parent.</returns>
    public override bool CanExpand()
    {
      return false;
    }
    /// <summary>
    /// Checks whether the specified node can be added to this node as a compound child.
    /// </summary>
    /// <param name="orphan">The node (usually a slave) that is being added.</param>
    /// <returns> Return value indicates whether the specified node can be added at all to a parent. </returns>
    public override bool AcceptsInCompound(IAction orphan)
    {
      return false;
    }
    /// <summary>
    /// Checks whether this node can be linked to the specified parent.
    /// </summary>
    /// <param name="parentCandidate">The parent candidate.</param>
    /// <returns> Return value indicates whether this node can be added at all to a parent. </returns>
    public override bool CanLinkTo(IAction parentCandidate)
    {
      // This node may only sit directly under a segment or a template.
      return parentCandidate is ISegment || parentCandidate is ITemplate;
    }
    /// <summary>
    /// Checks whether the specified node may be attached as the single child of this node.
    /// </summary>
    /// <param name="orphan">The INode implementation that wants to be sucked into this node.</param>
    /// <returns>a value indicating whether attaching is allowed.</returns>
    public override bool Accepts(INode orphan)
    {
      if (orphan == null)
      {
        return false;
      }

      // Only one child is allowed, and it must be a TopN_MsMs. The MsMs property relies on this
      // when it casts Children[0].
      if (Children.Count > 0)
      {
        //// to be defensive: We shouldn't have (take) more than one child at a time
        return false;
      }

      if (orphan is TopN_MsMs)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Create and initialize a new node, using some reasonable values
    /// </summary>
    public override void New()
    {
      using (GetDelayedUpdate())
      {
        base.New();

        // The full scan carries a single collision energy of 0.
        HcdEnergies = new CollisionEnergies(InstrumentValues, new decimal[] { 0m });

        Resolution = 70000;

        AgcTarget = 1000000;
        MaxInjectTime = 200;
        DesolvationVoltage = UhmrValues.DefaultDesolvation;
        MassRange.Set(2000, 10000);
        // The range -1..-1 is the isolation setting that the view shows as "Off".
        IsolationRange.Set(-1, -1); // Isolation Off by default

        // Clears the modified state so the defaults set above do not count as user edits. This
        // must stay the last step inside the delayed-update block.
        ResetModified();
      }
    }

    /// <summary>
    /// Gets the public name (caption).
    /// </summary>
    public override string PublicName
    {
      get { return TopN_Fullscan.ExperimentName; }
    }

    /// <summary>
    /// Return a string that describes the experiment (shown in view tooltip)
    /// </summary>
    /// <param name="description">The description flags to select how the description will be created</param>
    /// <returns>Description as a string.</returns>
    public override string Get(DescriptionType description)
    {
      StringBuilder build = new StringBuilder();
      string loopCount = "N";

      if (this.Children.Count > 0)
      {
        TopN_MsMs msms = this.Children[0] as TopN_MsMs;

        // The tooltip and tree text fall back to "TopN" when there is no MsMs child or its loop
        // count is not positive.
        if (msms != null && msms.Loop_Count > 0)
        {
          loopCount = msms.Loop_Count.ToString();
        }
      }

      switch (description)
      {
        case DescriptionType.Caption:
          return "Full MS / data dependent TopN";

        case DescriptionType.Tooltip:
          build.Append("Full MS / data dependent Top");
          build.Append(loopCount);
          return build.ToString();

        case DescriptionType.Tree:
          build.Append("Top");
          build.Append(loopCount);
          return build.ToString();
      }

      return base.Get(description);
    }

    #endregion Overrides
  }
}

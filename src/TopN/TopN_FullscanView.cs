namespace Brimerel.MethodEditor.Freya.TopN
{
  using System;

  using System.ComponentModel;
  using System.Linq;
  using Brimerel.MethodEditor.Freya.Editors;
  using Brimerel.MethodEditor.Generic;
  using Brimerel.MethodEditor.Generic.Reporter;
  using Brimerel.MethodEditor.Link.PropertyGrids;
  using Brimerel.MethodEditor.Link.Toolbox;

  using Brimerel.MethodEditor.Link;
  using System.Globalization;

  #region Category Definitions

  // the sort order sets the actual order in the property grid. Reorder here to adjust
  // between categories. Reorder items in the code to change the order within a category
  [CategorySort(TopN_FullscanView.TM + ";" + TopN_FullscanView.GEN + ";" + TopN_FullscanView.DF + ";" + TopN_FullscanView.FS + ";" + TopN_FullscanView.MSMS + ";" + TopN_FullscanView.DD)]

  #endregion Category Definitions

  /// <summary>
  /// Implementation of the property grid for the TopN_Fullscan node.
  /// </summary>
  internal class TopN_FullscanView : PrometheusActionView
  {
    #region Category Definitions

    // category that applies to all templates and experiments. Departures from this will be noted
    // explicitly in the category labels
    internal const string TM = "General"; // Title for the Time Manager Parameters grouping.
    internal const string GEN = "General"; // Title for the general Parameters grouping.
    internal const string DF = "Desolvation / Fragmentation"; // Title for the desolvation and fragmentation Parameters grouping.
    internal const string FS = "Full MS / SIM"; // Title for the full scan Parameters grouping.
    internal const string DD = "dd Settings"; // Title for the data dependent settings grouping.
    internal const string MSMS = "dd-MS² / dd-SIM"; // Title for the MsMs Parameters grouping.

    #endregion Category Definitions

    #region Member Variables

    private TopN_Fullscan m_parent; // Node this UI represents.
    private IUiRange m_massFactory; // A UI range factory that creates a IUiRange from the mass range.
    private IUiRange m_isolationFactory; // A UI range factory that creates a IUiRange from the isolation range.
    private IUiRange m_timeFactory; // A UI range factory that creates a IUiRange from the scan range.
    /// <summary>
    /// Cached from the parent at construction; the limit and range methods below read from this.
    /// </summary>
    private InstrumentValues m_instrumentValues; // Values used by the node view
    /// <summary>
    /// the charge state converter that create and cache the list of charge states for each instrument serie
    /// </summary>
    private ChargeSetConverter m_chargeStateConverter = new ChargeSetConverter();

    #endregion Member Variables

    #region Construction

    /// <summary>
    /// Initializes a new instance of the TopN_FullscanView class.
    /// </summary>
    /// <param name="parent">Node this view represents.</param>
    internal TopN_FullscanView(TopN_Fullscan parent)
    {
      m_parent = parent;
      m_instrumentValues = m_parent.InstrumentValues;

      // Create the UI range type descriptions used by the property grid UI.
      m_massFactory = new MassRangePresenterWithLowerCutOff(MassRangeMinimum, MassRangeMaximum, new ValueProxy(this.MassRangeMaximum), new ValueProxy(this.MinimumRangeWidth),
                m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);

      MassRangePresenterWithLowerCutOff tempRangeFactory = new MassRangePresenterWithLowerCutOff(IsolationRangeMinimum, IsolationRangeMaximum,
                new ValueProxy(this.IsolationRangeMaximum), new ValueProxy(this.MinimumRangeWidth), m_instrumentValues.IsolationRangeFractionsRange, m_instrumentValues.IsolationRangeRatioMaximum, true);

      // An isolation range of -1..-1 is displayed and entered as the word "Off", matched without
      // regard to case.
      tempRangeFactory.SetRangeNames(new[] { new RangeReplacement("Off", -1m, -1m, false, StringComparison.CurrentCultureIgnoreCase) });
      m_isolationFactory = tempRangeFactory;

      // The runtime range goes from 0 to the method time maximum, with 2 decimals, a minimum
      // duration and the unit "min".
      this.m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0m, this.m_instrumentValues.MethodTimeMaximum,
          2, this.m_instrumentValues.ScanEventTimeMinimumDuration,
                false, "min");
    }

    /// <summary>
    /// Gets the minimum mass range.
    /// </summary>
    [Browsable(false)]
    private decimal MassRangeMinimum()
    {
      return m_instrumentValues.MassRangeMinimum;
    }

    /// <summary>
    /// Gets the maximum mass range.
    /// </summary>
    [Browsable(false)]
    private decimal MassRangeMaximum()
    {
      return m_instrumentValues.MassRangeMaximum;
    }

    /// <summary>
    /// Gets the minimum isolation range.
    /// </summary>
    [Browsable(false)]
    private decimal IsolationRangeMinimum()
    {
      return m_instrumentValues.IsolationRangeMinimum;
    }

    /// <summary>
    /// Gets the maximum isolation range.
    /// </summary>
    [Browsable(false)]
    private decimal IsolationRangeMaximum()
    {
      return m_instrumentValues.IsolationRangeMaximum;
    }

    /// <summary>
    /// Gets the minimum range width.
    /// </summary>
    [Browsable(false)]
    private decimal MinimumRangeWidth()
    {
      return m_instrumentValues.IsolationRangeMinimumSpan;
    }
    #endregion Construction

    #region Properties

    /// <summary>
    /// Gets or sets the time range (minutes).
    /// </summary>
    [Category(GEN)]
    [DisplayName("Runtime")]
    [DescriptionName("Runtime", typeof(UhmrDescriptions))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    public IUiRange TimeRange
    {
      get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
      set { m_parent.Runtime.Set(value); }
    }

    /// <summary>
    /// Gets or sets the polarity.
    /// </summary>
    [Category(GEN)]
    [DisplayName("Polarity")]
    [DescriptionName("Polarity", typeof(UhmrDescriptions))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public InstrumentPolarity Polarity
    {
      get { return m_parent.PolarityGui; }
      set { m_parent.PolarityGui = value; }
    }

    /// <summary>
    /// Gets or sets the in-source collision energy; 0 if no value is set.
    /// </summary>
    [Category(DF)]
    [DisplayName("In-source CID")]
    [DescriptionName("In-source CID", typeof(UhmrDescriptions))]
    [NumericCheck("0", "200", 1, Units = "eV", MinimumSubstitutes = "Off")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public decimal? SourceEnergy
    {
      // A missing in-source energy shows as 0, which the NumericCheck on this property displays as
      // "Off".
      get { return m_parent.SourceEnergyGui ?? 0; }
      set { m_parent.SourceEnergyGui = value; }
    }

    /// <summary>
    /// Gets or sets the desolvation voltage in volts.
    /// </summary>
    [Category(DF)]
    [DisplayName("IST Desolvation")]
    [DescriptionName("IST Desolvation", typeof(UhmrDescriptions))]
    [NumericCheck("-300", "300", 0, Substitutes = "Off=0;10=10;=10")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    public decimal Desolvation
    {
      get { return m_parent.DesolvationVoltageGui; }
      set { m_parent.DesolvationVoltageGui = value; }
    }

    /// <summary>
    /// Gets a value indicating whether to show the microscans in the property grid.
    /// </summary>
    [Browsable(false)]
    internal bool ShowMicroscans
    {
      // The row stays visible whenever the count is above 1, so a non-default value cannot be
      // hidden from a non-administrator.
      get { return this.Microscans > 1 || this.m_parent.UserRole == UserRole.Administrator; }
    }

    /// <summary>
    /// Gets the maximum number of microscans allowed given the current scan configuration
    /// </summary>
    [Browsable(false)]
    internal int MaxMicroscans
    {
      get
      {
        // Integer division, so the result is truncated: a node resolution of 70000 allows 80
        // microscans by resolution and 280000 allows 20; a zero resolution would throw here.
        int maximumFromResolution = 5600000 / m_parent.Resolution;
        // The inject-time limit is 20000 / MaxInjectTime rounded half away from zero, and the
        // smaller of it and the resolution limit applies, never less than 20. Example: 200 ms and
        // resolution 70000 give min(100, 80) = 80; 2000 ms gives max(10, 20) = 20. A MaxInjectTime
        // of 0 would throw a DivideByZeroException.
        return Math.Max(Math.Min((int)Math.Round((20000m / m_parent.MaxInjectTime), 0, MidpointRounding.AwayFromZero), maximumFromResolution), 20);
      }
    }

    /// <summary>
    /// Assign the valid micro scan count when the values are out of range
    /// </summary>
    internal void ReassignMicroScans()
    {
      // reassign the number of microscans due to the maximum IT change
      // since in case the allowed count is lesser, the node count
      // needs to be reassigned silently
      Microscans = Math.Min(Microscans, this.MaxMicroscans);
    }

    /// <summary>
    /// Gets or sets the number of microscans to read from each full scan before
    /// combining them into a single spectrum.
    /// </summary>
    [Category(FS)]
    [DisplayName("Microscans")]
    [DescriptionName("Microscans", typeof(UhmrDescriptions))]
    [NumericCheck("1", nameof(MaxMicroscans), 0)]
    [ShowIf(nameof(ShowMicroscans))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    public int Microscans
    {
      get { return m_parent.Microscans; }
      set { m_parent.Microscans = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating the resolution the instrument should perform its
    /// analysis at for the full scan.
    /// </summary>
    [Category(FS)]
    [DisplayName("Resolution")]
    [DescriptionName("Resolution", typeof(UhmrDescriptions))]
    [NumericSelection(1563, "{0:N0}")]
    [NumericSelection(3125, "{0:N0}")]
    [NumericSelection(6250, "{0:N0}")]
    [NumericSelection(12500, "{0:N0}")]
    [NumericSelection(25000, "{0:N0}")]
    [NumericSelection(50000, "{0:N0}")]
    [NumericSelection(100000, "{0:N0}")]
    [NumericSelection(200000, "{0:N0}")]

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    public decimal Resolution
    {
      get
      {
        // The grid shows the node resolution scaled by 0.7142857 (5/7) and rounded half away from
        // zero: a stored 70000 shows as 50000, and a stored 280000 shows as 200000.
        return Math.Round(m_parent.Resolution * 0.7142857142857142857142857143m, 0, MidpointRounding.AwayFromZero);
      }
      set
      {
        // The inverse of the getter scaling, rounded to a whole number: choosing 50000 stores
        // 70000, and choosing 1563 stores 2188 (2188.2 rounded).
        m_parent.Resolution = (int)Math.Round(value / 0.7142857142857142857142857143m, 0, MidpointRounding.AwayFromZero);
        // reassign the number of microscans due to the resolution change
        // since in case the allowed count is lesser, the node count
        // needs to be reassigned silently
        ReassignMicroScans();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the desired number of charges to collect for a scan.
    /// If this value is used, Maximum InjectTime must also be set.
    /// </summary>
    [Category(FS)]
    [DisplayName("AGC target")]
    [DescriptionName("AGC target", typeof(UhmrDescriptions))]
    [NumericSelection(20000, "{0:0e0}")]
    [NumericSelection(50000, "{0:0e0}")]
    [NumericSelection(100000, "{0:0e0}")]
    [NumericSelection(200000, "{0:0e0}")]
    [NumericSelection(500000, "{0:0e0}")]
    [NumericSelection(1000000, "{0:0e0}")]
    [NumericSelection(3000000, "{0:0e0}")]
    [NumericSelection(5000000, "{0:0e0}")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [ShowIf(nameof(Desolvation), ShowIfComparison.Equal, "0")]
    public int AgcTarget
    {
      get { return m_parent.AgcTarget; }
      set { m_parent.AgcTarget = value; }
    }

    /// <summary>
    /// serves as fixed replacement for the AGC target
    /// </summary>
    [Category(FS)]
    [ReadOnly(true)]
    [DisplayName("AGC target")]
    [DescriptionName("AGC target fixed", typeof(UhmrDescriptions))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [ShowIf(nameof(Desolvation), ShowIfComparison.NotEqual, "0")]
    public string AgcTargetFixed
    {
      get { return "fixed"; }
    }

    /// <summary>
    /// Gets the maximum value of the injection time
    /// </summary>
    [Browsable(false)]
    internal decimal MaxInjectTimeMaximum
    {
      get
      {
        return this.m_instrumentValues.MaxInjectTimeMaximum;
      }
    }

    /// <summary>
    /// Gets the minimum value of the injection time
    /// </summary>
    [Browsable(false)]
    internal decimal MaxInjectTimeMinimum
    {
      get
      {
        return m_parent.MaxInjectTimeMinimum;
      }
    }

    /// <summary>
    /// Gets or sets the MaxInjectTime.
    /// </summary>
    [Category(FS)]
    [DisplayName("Maximum IT")]
    [DescriptionName("Maximum IT", typeof(UhmrDescriptions))]
    [NumericSelection(0, "auto")]
    [NumericSelection(50, "{0:F0} {1}")]
    [NumericSelection(100, "{0:F0} {1}")]
    [NumericSelection(200, "{0:F0} {1}")]
    [NumericCheck(nameof(MaxInjectTimeMinimum), nameof(MaxInjectTimeMaximum), 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    public decimal MaxInjectTime
    {
      get { return m_parent.MaxInjectTimeAutoGui; }
      set
      {
        m_parent.MaxInjectTimeAutoGui = value;

        // reassign the number of microscans due to the maximum IT change
        // since in case the allowed count is lesser, the node count
        // needs to be reassigned silently
        ReassignMicroScans();
      }
    }

    /// <summary>
    /// Gets or sets the mass range.
    /// </summary>
    [Category(FS)]
    [DisplayName("Scan range")]
    [DescriptionName("Scan range", typeof(UhmrDescriptions))]
    public IUiRange MassRange
    {
      get { return m_massFactory.CreateFrom(m_parent.MassRange); }
      set { m_parent.MassRange.Set(value); }
    }

    /// <summary>
    /// Gets or sets the isolation range.
    /// </summary>
    [Category(FS)]
    [DisplayName("Isolation range")]
    [DescriptionName("Isolation range", typeof(UhmrDescriptions))]
    public IUiRange IsolationRange
    {
      get { return m_isolationFactory.CreateFrom(m_parent.IsolationRange); }
      set { m_parent.IsolationRange.Set(value); }
    }

    #endregion Properties

    #region Report Mechanism

    /// <summary>
    /// Called by XPathReporter and GuiReporter to create a report of their interest.
    /// </summary>
    /// <param name="reporter">Reporter mechanism that uses this method to create the interest specific report.</param>
    public override void Inform(Reporter reporter)
    {
      // for easy access store the MS2 child node providing access to all relevant getters
      TopN_MsMs child = this.m_parent.Children.FirstOrDefault() as TopN_MsMs;
      TopN_MsMsView msmsView = null;

      if (child != null)
      {
        msmsView = child.PropertyContent as TopN_MsMsView;
      }

      // Matches the ShowIf rule on the grid: a non-zero desolvation voltage fixes the AGC target,
      // so it is left out of the report.
      Boolean desolvationActive = this.m_parent.DesolvationVoltage != 0;
      Boolean msMsActive = msmsView != null;

      // The runtime is pushed and popped under TM; the polarity and the MsMs charge, inclusion and
      // exclusion values that follow are reported in that same group.
      reporter.StackNewGroups(TM);
      reporter.AddValue("TimeRange", PrometheusElements.Runtime);
      reporter.PopStackNewGroups(TM);
      reporter.AddValue("Polarity", PrometheusElements.Polarity);
      
      if (msMsActive)
      {
        // These child values are reported in the general group, before the Desolvation /
        // Fragmentation group is opened.
        reporter.AddValue(child, "DefaultChargeState", PrometheusElements.DefaultChargeState, 1m, msmsView.DefaultChargeStateMaximum);
        reporter.AddValue(child, "Inclusion", PrometheusElements.Inclusion);
        reporter.AddValue(child, "Exclusion", PrometheusElements.Exclusion);
      }
      
      reporter.PopStackNewGroups(DF);
      reporter.AddValue("SourceEnergy", PrometheusElements.InSourceCidEnergy);
      reporter.AddValue("Desolvation", PrometheusElements.DesolvationVoltage);

      reporter.PopStackNewGroups(FS);

      reporter.AddValue("Microscans", PrometheusElements.Microscans);

      reporter.AddValue("Resolution", PrometheusElements.Resolution);

      // the AGC target is fixed while desolvation is active and is not reported then
      if (!desolvationActive)
      {
        reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
      }

      reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);

      reporter.AddValue("MassRange", PrometheusElements.MassRange);

      reporter.AddValue("IsolationRange", PrometheusElements.IsolationRange);

      // Without a TopN_MsMs child that has a TopN_MsMsView, the MsMs and dd groups are left out of
      // the report.
      if (msMsActive)
      {
        // move to the next group
        reporter.PopStackNewGroups(MSMS);

        reporter.AddValue(child, "MicroscansMsMs", PrometheusElements.Microscans);
        reporter.AddValue(child, "ResolutionMsMs", PrometheusElements.Resolution);

        reporter.AddValue(child, "AgcTargetMsMs", PrometheusElements.AgcTarget);
        
        reporter.AddValue(child, "MaxInjectTimeMsMs", PrometheusElements.MaxInjectTime);
        reporter.AddValue(child, "Loop_CountMsMs", PrometheusElements.Loop_Count);
        reporter.AddValue(msmsView, "IsolationWindowMsMs", child.IsolationRange.End, child.IsolationRangeBackup.End, msmsView.IsolationWindowMinimum, msmsView.IsolationWindowMaximum);
        reporter.AddValue(child, "IsolationOffsetMsMs", PrometheusElements.IsolationOffset, msmsView.IsolationOffsetMinimum, msmsView.IsolationOffsetMaximum);
        reporter.AddValue(child, "DdFirstMassMsMs", PrometheusElements.DdFirstMass);
        reporter.AddValue(child, "HcdEnergyMsMs", PrometheusElements.HcdEnergy);
        
        reporter.PopStackNewGroups(DD);
        reporter.AddValue(msmsView, "UnderfillRatio", PrometheusElements.UnderfillRatio);
        reporter.AddValue(msmsView, "MinimumAgcTarget", child.MinimumAgcTarget, child.MinimumAgcTargetBackup);
        if (!reporter.SupportsCfr21)
        {
          // The intensity threshold is only reported when the reporter does not support CFR 21,
          // and it is passed with no values.
          reporter.AddValue(msmsView, "IntensityThreshold", default(decimal?), default(decimal?));
        }
        reporter.AddValue(child, "LcHoldoff", PrometheusElements.LcHoldoff);
        // The stored and backup masks are converted with the invariant culture, while the combined
        // view value uses the reporter culture.
        string paramsString = m_chargeStateConverter.ConvertToString(null, CultureInfo.InvariantCulture, child.ChargeExclusionMask);
        string backupString = m_chargeStateConverter.ConvertToString(null, CultureInfo.InvariantCulture, child.ChargeExclusionMaskBackup);
        string combinedString = m_chargeStateConverter.ConvertToString(null, reporter.Culture, msmsView.ChargeExclusionMask);
        reporter.AddValue(msmsView, "ChargeExclusionMask", combinedString, null, paramsString, backupString);
        reporter.AddValue(child, "MultipleChargeStates", PrometheusElements.MultipleChargeStates);
        reporter.AddValue(child, "RequirePeptideIsodistance", PrometheusElements.RequirePeptideIsodistance);
        reporter.AddValue(child, "ExcludeIsotopes", PrometheusElements.ExcludeIsotopes);
        reporter.AddValue(child, "DynamicExclusion", PrometheusElements.DynamicExclusion, 0, msmsView.DynamicExclusionMaximum);
        reporter.AddValue(child, "PickOtherIfIdle", PrometheusElements.PickOtherIfIdle);
      }
    }

    /// <summary>
    /// Public node interface.
    /// The base PrometheusActionView declares this abstract.
    /// </summary>
    [Browsable(false)]
    public override PrometheusAction Node
    {
      get { return m_parent; }
    }

    #endregion Report Mechanism
  }
}

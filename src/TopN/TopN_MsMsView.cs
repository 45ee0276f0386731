/*
 * Presents the settings of a TopN_MsMs node as properties in a property grid. Each public property
 * reads from and writes to the parent node. Attributes on each property set its category, label,
 * allowed values and visibility, and many of the bounds they name are computed from the instrument
 * limits in InstrumentValues or from other parent settings. Three presenter objects, built once in
 * the constructor, convert the parent's runtime and apex-trigger ranges into editable range
 * values. When resolution or maximum injection time changes, Recheck pulls dependent settings back
 * inside their bounds, but only while the node sits under a TopN_Fullscan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using ME.Uhmr.Extensions;
using Brimerel.MethodEditor;
using Brimerel.MethodEditor.Freya.Editors;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Generic.PropertyGrids;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Freya.TopN
{
  /// <summary>
  /// Thin view over one TopN_MsMs; Node hands that same parent back, and no setting is stored in
  /// the view itself.
  /// </summary>
  internal class TopN_MsMsView : PrometheusActionView
  {
    /// <summary>
    /// Target of every getter and setter in this class; set once in the constructor.
    /// </summary>
    private TopN_MsMs m_parent;

    /// <summary>
    /// Converts the parent's Runtime into the IUiRange shown under "Runtime".
    /// </summary>
    private IUiRange m_timeFactory;

    /// <summary>
    /// Converts the parent's LcHoldoff into the IUiRange shown under "Apex trigger".
    /// </summary>
    private IUiRange m_lcHoldoffTimeFactory;

    /// <summary>
    /// Instrument limits taken from the parent at construction; most of the bound properties below
    /// read from it.
    /// </summary>
    private InstrumentValues m_instrumentValues;

    /// <summary>
    /// Mass range presenter whose limits come from the three private methods below.
    /// </summary>
    private IUiRange m_massFactory;

    internal TopN_MsMsView(TopN_MsMs parent)
    {
      this.m_parent = parent;
      // Must be assigned before the presenters are built, because each of them reads its limits
      // from this object.
      this.m_instrumentValues = this.m_parent.InstrumentValues;
      // Runtime is limited to the span from 0 to the instrument's maximum method time, uses
      // ScanEventTimeMinimumDuration, and is shown in minutes.
      this.m_timeFactory = this.m_parent.Toolbox.CreateTimeRangePresenter(0.0M, this.m_instrumentValues.MethodTimeMaximum, 2, this.m_instrumentValues.ScanEventTimeMinimumDuration, false, "min", null, null);
      // Unit factors are relative to seconds, so an entry of 2 min is read as 120 s and 500 ms as
      // 0.5 s.
      IList<IUnit> units = this.m_parent.Toolbox.CreateUnitList("s;ms=0.001;min=60;h=3600");
      // One replacement list maps the value 0 to a dash, and it serves as both the minimum and the
      // maximum replacement.
      IList<IValueReplacement> minimumReplacements = new List<IValueReplacement>(new IValueReplacement[]
      {
        new ValueReplacement("―", 0.0M)
      });
      // Apex-trigger limits and step come entirely from the instrument values.
      this.m_lcHoldoffTimeFactory = this.m_parent.Toolbox.CreateRangePresenter(this.m_instrumentValues.LcHoldoffRangeMinimum, this.m_instrumentValues.LcHoldoffRangeMaximum, this.m_instrumentValues.LcHoldoffRangeFractionsRange, 0.0M, false, units, minimumReplacements, minimumReplacements, null, null);
      // The zero-width range at 0 gets two names: a dash and the localized "auto" text.
      this.m_lcHoldoffTimeFactory.GetRangeNames().Add(new RangeReplacement("―", 0.0M, 0.0M, false, StringComparison.CurrentCultureIgnoreCase));
      this.m_lcHoldoffTimeFactory.GetRangeNames().Add(new RangeReplacement(ME.Uhmr.Extensions.Resources.GetString("TopN_MsMs.Ui.LcHoldoffAutoTimeName"), 0.0M, 0.0M, false, StringComparison.CurrentCultureIgnoreCase));
      // The private methods are passed as delegates, not as numbers; the maximum delegate fills
      // two arguments, and the switching span serves as the minimum width.
      this.m_massFactory = new MassRangePresenterWithLowerCutOff(new ValueProxy(this.MassRangeMinimumMsMs), new ValueProxy(this.MassRangeMaximumMsMs), new ValueProxy(this.MassRangeMaximumMsMs), new ValueProxy(this.MinimumRangeWidth), this.m_instrumentValues.MassRangeFractionsRange, this.m_instrumentValues.MassRangeRatioMaximum, true);
    }

    [Browsable(false)]
    private decimal MassRangeMinimumMsMs()
    {
      return this.m_instrumentValues.MassRangeMinimum;
    }

    [Browsable(false)]
    private decimal MassRangeMaximumMsMs()
    {
      return this.m_instrumentValues.MassRangeMaximum;
    }

    [Browsable(false)]
    private decimal MinimumRangeWidth()
    {
      return this.m_instrumentValues.IsolationRangeSwitchingSpan;
    }

    /// <summary>
    /// Clamps settings whose bounds depend on resolution, injection time or mass range; it is
    /// called from the ResolutionMsMs and MaxInjectTimeMsMs setters, and it does nothing unless the
    /// parent's own parent is a TopN_Fullscan.
    /// </summary>
    internal void Recheck()
    {
      if (this.m_parent.Parent is TopN_Fullscan)
      {
        // Clamps the window into [minimum, maximum]. For example, an End of 5 with bounds 0.4 and
        // 2 gives Min(Max(5, 0.4), 2) = 2.
        this.m_parent.IsolationRange.End = Math.Min(Math.Max(this.m_parent.IsolationRange.End, this.IsolationWindowMinimum), this.IsolationWindowMaximum);
        // The "off" sentinel passes through unchanged; any other first mass is clamped, so 1200
        // with a maximum of 1000 becomes 1000.
        this.m_parent.DdFirstMass = ((this.m_parent.DdFirstMass != this.m_instrumentValues.DdFirstMassOff) ? Math.Min(Math.Max(this.m_parent.DdFirstMass, this.DdFirstMassMinimum), this.DdFirstMassMaximum) : this.m_instrumentValues.DdFirstMassOff);
        // Clamps the offset into the symmetric range ±IsolationOffsetMaximum.
        this.m_parent.IsolationOffset = Math.Max(Math.Min(this.m_parent.IsolationOffset, this.IsolationOffsetMaximum), this.IsolationOffsetMinimum);
        // Only an upper cap applies here; microscans are never raised.
        this.m_parent.Microscans = Math.Min(this.m_parent.Microscans, this.MaxMicroscansMsMs);
      }
    }

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [Category("General")]
    [DisplayName("Runtime")]
    [DescriptionName("Runtime")]
    public IUiRange TimeRange
    {
      get
      {
        // Each read builds a new range object from the parent's Runtime. The setter copies the
        // edited range back into Runtime with Set instead of replacing it.
        return this.m_timeFactory.CreateFrom(this.m_parent.Runtime);
      }
      set
      {
        this.m_parent.Runtime.Set(value);
      }
    }

    [Category("General")]
    [DisplayName("Polarity")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("Polarity")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public InstrumentPolarity Polarity
    {
      get
      {
        return this.m_parent.PolarityGui;
      }
      set
      {
        this.m_parent.PolarityGui = value;
      }
    }

    [Browsable(false)]
    internal bool ShowSourceEnergy
    {
      get
      {
        // The row stays visible while any energy is set, or for engineers. A null energy counts as
        // 0 because of the getter below.
        return this.SourceEnergy > 0.0M || this.m_parent.UserRole == UserRole.Engineer;
      }
    }

    [Category("Desolvation / Fragmentation")]
    [DescriptionName("In-source CID", typeof(UhmrDescriptions))]
    [NumericCheck("0", "200", 1, Units = "eV", MinimumSubstitutes = "Off")]
    [DisplayName("In-source CID")]
    [ShowIf("ShowSourceEnergy")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public decimal? SourceEnergy
    {
      get
      {
        // Null from the parent is reported as 0, so the grid never receives null.
        return this.m_parent.SourceEnergyGui ?? 0.0M;
      }
      set
      {
        this.m_parent.SourceEnergyGui = value;
      }
    }

    [Browsable(false)]
    internal bool ShowDesolvation
    {
      get
      {
        // The row hides only while the value is exactly 10 for a non-engineer; 10 also appears in
        // the Substitutes list of the Desolvation property.
        return this.Desolvation != 10.0M || this.m_parent.UserRole == UserRole.Engineer;
      }
    }

    [Category("Desolvation / Fragmentation")]
    [DescriptionName("IST Desolvation", typeof(UhmrDescriptions))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [NumericCheck("-300", "300", 0, Substitutes = "Off=0;10=10;=10")]
    [DisplayName("IST Desolvation")]
    [RefreshProperties(RefreshProperties.All)]
    [ShowIf("ShowDesolvation")]
    public decimal Desolvation
    {
      get
      {
        return this.m_parent.DesolvationVoltageGui;
      }
      set
      {
        this.m_parent.DesolvationVoltageGui = value;
      }
    }

    [Browsable(false)]
    public decimal DefaultChargeStateMaximum
    {
      get
      {
        // Serves as the upper bound named in the NumericCheck on DefaultChargeState.
        return this.m_instrumentValues.DefaultChargeStateMaximum;
      }
    }

    [NumericCheck("1", "DefaultChargeStateMaximum", 0)]
    [DisplayName("Default charge state")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [Category("General")]
    [DescriptionName("Default charge state")]
    public int DefaultChargeState
    {
      get
      {
        return this.m_parent.DefaultChargeState;
      }
      set
      {
        this.m_parent.DefaultChargeState = value;
      }
    }

    /// <summary>
    /// RefreshProperties.All makes the grid re-query the property set after a change, which the
    /// ShowIf on PickOtherIfIdle needs because it depends on this value.
    /// </summary>
    [DescriptionName("Inclusion")]
    [Category("General")]
    [DisplayName("Inclusion")]
    [NumericSelection("0", "―")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    [NumericSelection("1", "on")]
    public int Inclusion
    {
      get
      {
        return this.m_parent.Inclusion;
      }
      set
      {
        this.m_parent.Inclusion = value;
      }
    }

    [NumericSelection("0", "―")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("Exclusion")]
    [NumericSelection("1", "on")]
    [DisplayName("Exclusion")]
    [Category("General")]
    public int Exclusion
    {
      get
      {
        return this.m_parent.Exclusion;
      }
      set
      {
        this.m_parent.Exclusion = value;
      }
    }

    [Browsable(false)]
    internal bool ShowMicroscansMsMs
    {
      get
      {
        // Hidden for non-engineers while the value is 1 or less.
        return this.MicroscansMsMs > 1 || this.m_parent.UserRole == UserRole.Engineer;
      }
    }

    [Browsable(false)]
    internal int MaxMicroscansMsMs
    {
      get
      {
        // Integer division: a Resolution of 70000 gives 80 and 140000 gives 40. A Resolution of 0
        // would throw DivideByZeroException.
        int maximumFromResolution = 5600000 / this.m_parent.Resolution;
        // 20000 divided by the parent's MaxInjectTime is rounded, capped by the resolution limit,
        // then floored at 20. With an IT of 100 and a resolution of 70000: Min(200, 80) = 80. With
        // a resolution of 560000: Min(200, 10) = 10, which is raised to 20.
        return Math.Max(Math.Min((int)Math.Round(20000.0M / this.m_parent.MaxInjectTime, 0, MidpointRounding.AwayFromZero), maximumFromResolution), 20);
      }
    }

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [NumericCheck("1", "MaxMicroscansMsMs", 0)]
    [Category("dd-MS² / dd-SIM")]
    [DescriptionName("Microscans")]
    [DisplayName("Microscans")]
    [ShowIf("ShowMicroscansMsMs")]
    public int MicroscansMsMs
    {
      get
      {
        return this.m_parent.Microscans;
      }
      set
      {
        this.m_parent.Microscans = value;
      }
    }

    [DescriptionName("Resolution", typeof(UhmrDescriptions))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    [NumericSelection(1563L, "{0:N0}")]
    [Category("dd-MS² / dd-SIM")]
    [NumericSelection(3125L, "{0:N0}")]
    [NumericSelection(6250L, "{0:N0}")]
    [NumericSelection(12500L, "{0:N0}")]
    [NumericSelection(25000L, "{0:N0}")]
    [DisplayName("Resolution")]
    [NumericSelection(50000L, "{0:N0}")]
    [NumericSelection(100000L, "{0:N0}")]
    [NumericSelection(200000L, "{0:N0}")]
    public decimal ResolutionMsMs
    {
      get
      {
        // The parent's value is scaled by 5/7 for display, so an internal 70000 shows as 50000.
        // The setter divides by the same factor, and 1563 stores 2188, which displays as 1563
        // again.
        return Math.Round(this.m_parent.Resolution * 0.7142857142857142857142857143M, 0, MidpointRounding.AwayFromZero);
      }
      set
      {
        this.m_parent.Resolution = (int)Math.Round(value / 0.7142857142857142857142857143M, 0, MidpointRounding.AwayFromZero);
        // MaxMicroscansMsMs depends on Resolution, so the microscan cap is reapplied right after
        // the store.
        this.Recheck();
      }
    }

    [DescriptionName("AGC target")]
    [Category("dd-MS² / dd-SIM")]
    [DisplayName("AGC target")]
    [NumericSelection(20000L, "{0:0e0}")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [NumericSelection(50000L, "{0:0e0}")]
    [NumericSelection(100000L, "{0:0e0}")]
    [NumericSelection(200000L, "{0:0e0}")]
    [NumericSelection(500000L, "{0:0e0}")]
    [NumericSelection(1000000L, "{0:0e0}")]
    [NumericSelection(3000000L, "{0:0e0}")]
    [NumericSelection(5000000L, "{0:0e0}")]
    public int AgcTargetMsMs
    {
      get
      {
        return this.m_parent.AgcTarget;
      }
      set
      {
        this.m_parent.AgcTarget = value;
      }
    }

    /// <summary>
    /// Read-only text row shown only while Desolvation equals 0; the value is a constant string.
    /// </summary>
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("AGC target fixed", typeof(UhmrDescriptions))]
    [ReadOnly(true)]
    [DisplayName("AGC target")]
    [Category("dd-MS² / dd-SIM")]
    [ShowIf("Desolvation", ShowIfComparison.Equal, "0")]
    public string AgcTargetFixedMsMs
    {
      get
      {
        return "fixed, setting is just used for Underfill calculation";
      }
    }

    [Browsable(false)]
    internal decimal MaxInjectTimeMaximum
    {
      get
      {
        return this.m_instrumentValues.MaxInjectTimeMaximum;
      }
    }

    [Browsable(false)]
    internal decimal MaxInjectTimeMinimum
    {
      get
      {
        // The lower bound comes from the parent node, while the upper bound comes from the
        // instrument values.
        return this.m_parent.MaxInjectTimeMinimum;
      }
    }

    /// <summary>
    /// The NumericSelection for 0 labels that value "auto".
    /// </summary>
    [NumericSelection(0L, "auto")]
    [NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
    [DescriptionName("Maximum IT")]
    [Category("dd-MS² / dd-SIM")]
    [DisplayName("Maximum IT")]
    [NumericSelection(50L, "{0:F0} {1}")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [NumericSelection(100L, "{0:F0} {1}")]
    [NumericSelection(200L, "{0:F0} {1}")]
    public decimal MaxInjectTimeMsMs
    {
      get
      {
        return this.m_parent.MaxInjectTimeAutoGui;
      }
      set
      {
        this.m_parent.MaxInjectTimeAutoGui = value;
        // Reapplies the microscan cap, which reads the parent's MaxInjectTime, after the GUI value
        // changes.
        this.Recheck();
      }
    }

    [Category("dd-MS² / dd-SIM")]
    [DescriptionName("Loop count")]
    [NumericCheck("1", "10", 0)]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DisplayName("Loop count")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int Loop_CountMsMs
    {
      get
      {
        return this.m_parent.Loop_Count;
      }
      set
      {
        this.m_parent.Loop_Count = value;
      }
    }

    [Browsable(false)]
    public decimal IsolationWindowMinimum
    {
      get
      {
        // Capped by the mass range width, so a 1.5-wide range with a 0.4 minimum span gives 0.4,
        // and a 0.3-wide range gives 0.3.
        return Math.Min(this.m_parent.MassRange.Width, this.m_instrumentValues.IsolationRangeMinimumSpan);
      }
    }

    [Browsable(false)]
    public decimal IsolationWindowMaximum
    {
      get
      {
        // Also capped by the mass range width: a switching span of 2 and a width of 1.5 give 1.5.
        return Math.Min(this.m_parent.MassRange.Width, this.m_instrumentValues.IsolationRangeSwitchingSpan);
      }
    }

    [DescriptionName("Isolation window")]
    [Category("dd-MS² / dd-SIM")]
    [DisplayName("Isolation window")]
    [NumericCheck("IsolationWindowMinimum", "IsolationWindowMaximum", 1, Units = "m/z")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public decimal IsolationWindowMsMs
    {
      get
      {
        // The window size is stored as the End of the parent's IsolationRange; the Start is
        // neither read nor changed here.
        return this.m_parent.IsolationRange.End;
      }
      set
      {
        this.m_parent.IsolationRange.End = value;
      }
    }

    [Browsable(false)]
    public decimal IsolationOffsetMinimum
    {
      get
      {
        // Negative of the instrument maximum, which makes the allowed offset range symmetric
        // around 0.
        return -this.m_instrumentValues.IsolationOffsetMaximum;
      }
    }

    [Browsable(false)]
    public decimal IsolationOffsetMaximum
    {
      get
      {
        return this.m_instrumentValues.IsolationOffsetMaximum;
      }
    }

    [Browsable(false)]
    private bool ShowIsolationOffset
    {
      get
      {
        // Private, yet the ShowIf on IsolationOffsetMsMs names it as a string.
        return this.IsolationOffsetMsMs != 0.0M || this.m_parent.UserRole == UserRole.Engineer;
      }
    }

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [NumericCheck("IsolationOffsetMinimum", "IsolationOffsetMaximum", 1, Units = "m/z")]
    [Category("dd-MS² / dd-SIM")]
    [DescriptionName("Isolation offset")]
    [ShowIf("ShowIsolationOffset")]
    [DisplayName("Isolation offset")]
    public decimal IsolationOffsetMsMs
    {
      get
      {
        return this.m_parent.IsolationOffset;
      }
      set
      {
        this.m_parent.IsolationOffset = value;
      }
    }

    [Browsable(false)]
    public decimal DdFirstMassMinimum
    {
      get
      {
        return this.m_instrumentValues.DdFirstMassMinimum;
      }
    }

    [Browsable(false)]
    public decimal DdFirstMassMaximum
    {
      get
      {
        // The lesser of the mass range end and 1000: an end of 1500 gives 1000 and an end of 800
        // gives 800.
        return Math.Min(this.m_parent.MassRange.End, 1000.0M);
      }
    }

    [NumericCheck("DdFirstMassMinimum", "DdFirstMassMaximum", 1, Units = "m/z")]
    [DescriptionName("Fixed first mass", typeof(UhmrDescriptions))]
    [Category("dd-MS² / dd-SIM")]
    [DisplayName("Fixed first mass")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    public decimal DdFirstMassMsMs
    {
      get
      {
        return this.m_parent.DdFirstMass;
      }
      set
      {
        this.m_parent.DdFirstMass = value;
      }
    }

    [Browsable(false)]
    internal decimal DefaultValueHcd
    {
      get
      {
        // Named in the DefaultValueFor attribute on HcdEnergyMsMs as the default energy of 30.
        return 30.0M;
      }
    }

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DefaultValueFor(typeof(decimal), "DefaultValueHcd", Indirect = true)]
    [Editor(typeof(CollisionEnergyEditor), typeof(UITypeEditor))]
    [Category("dd-MS² / dd-SIM")]
    [DescriptionName("HCD (N)CE", typeof(UhmrDescriptions))]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(Editors.CollisionEnergyConverter), typeof(TypeConverter))]
    [DisplayName("HCD (N)CE")]
    public CollisionEnergies HcdEnergyMsMs
    {
      get
      {
        // Returns the parent's CollisionEnergies object; CollisionEnergyEditor and
        // CollisionEnergyConverter handle editing and text conversion.
        return this.m_parent.HcdEnergies;
      }
      set
      {
        this.m_parent.HcdEnergies = value;
      }
    }

    [Browsable(false)]
    public decimal UnderFillMinimum
    {
      get
      {
        return this.m_instrumentValues.UnderfillMinimum;
      }
    }

    [Browsable(false)]
    public decimal UnderFillMaximum
    {
      get
      {
        return this.m_instrumentValues.UnderfillMaximum;
      }
    }

    [DisplayName("Underfill ratio")]
    [NumericCheck("UnderFillMinimum", "UnderFillMaximum", 1, Units = "%")]
    [Category("dd Settings")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public decimal UnderfillRatio
    {
      get
      {
        return this.m_parent.UnderfillRatioGui;
      }
      set
      {
        this.m_parent.UnderfillRatioGui = value;
      }
    }

    [Browsable(false)]
    public int MinimumAgcTargetMinimum
    {
      get
      {
        return this.m_instrumentValues.MinimumAgcTargetMinimum;
      }
    }

    [Browsable(false)]
    public int MinimumAgcTargetMaximum
    {
      get
      {
        // The upper bound for the minimum AGC target is the current AGC target, so it moves
        // whenever AgcTargetMsMs changes.
        return this.m_parent.AgcTarget;
      }
    }

    [NumericCheck("MinimumAgcTargetMinimum", "MinimumAgcTargetMaximum", 2, Format = "e+")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [Category("dd Settings")]
    [DisplayName("Minimum AGC target")]
    [DescriptionName("Minimum AGC target")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int MinimumAgcTarget
    {
      get
      {
        return this.m_parent.MinimumAgcTarget;
      }
      set
      {
        this.m_parent.MinimumAgcTarget = value;
      }
    }

    [Browsable(false)]
    public decimal IntensityThresholdMaximum
    {
      get
      {
        // decimal.MaxValue leaves the threshold without a practical upper limit.
        return decimal.MaxValue;
      }
    }

    [NumericSelection(0L, "auto")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [Category("dd Settings")]
    [DescriptionName("Intensity threshold")]
    [NumericCheck("0", "IntensityThresholdMaximum", 1, Format = "e+")]
    [DisplayName("Intensity threshold")]
    [ReadOnly(true)]
    public decimal IntensityThreshold
    {
      get
      {
        // An "auto" (0) or negative injection time returns 0 instead of dividing by zero.
        if (this.MaxInjectTimeMsMs <= 0.0M)
          return 0.0M;
        // Evaluated left to right with the parent's UnderfillRatio, not the GUI value: 1 % with an
        // AGC target of 100000 and 100 ms gives 0.01 × 100000 / 100 × 1000 = 10000.
        return this.m_parent.UnderfillRatio / 100.0M * this.AgcTargetMsMs / this.MaxInjectTimeMsMs * 1000.0M;
      }
    }

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("Apex trigger")]
    [Category("dd Settings")]
    [DisplayName("Apex trigger")]
    public IUiRange LcHoldoff
    {
      get
      {
        // Works like TimeRange, using the apex-trigger presenter, whose named zero range is shown
        // as a dash or as "auto".
        return this.m_lcHoldoffTimeFactory.CreateFrom(this.m_parent.LcHoldoff);
      }
      set
      {
        this.m_parent.LcHoldoff.Set(value);
      }
    }

    [Browsable(false)]
    public decimal ChargeExclusionMaskMaximum
    {
      get
      {
        // Cast to decimal so it can serve as the upper bound named in ChargeExclusionMask's
        // NumericCheck.
        return (decimal)this.m_instrumentValues.ChargeExclusionMaskMaximum;
      }
    }

    [NumericCheck("0", "ChargeExclusionMaskMaximum", 0)]
    [Category("dd Settings")]
    [DescriptionName("Charge exclusion")]
    [Editor(typeof(Editors.ChargeSetEditor), typeof(UITypeEditor))]
    [Editor(typeof(Editors.ChargeSetConverter), typeof(TypeConverter))]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DisplayName("Charge exclusion")]
    public int ChargeExclusionMask
    {
      get
      {
        // Returned as an int; ChargeSetEditor and ChargeSetConverter handle editing and display.
        return this.m_parent.ChargeExclusionMask;
      }
      set
      {
        this.m_parent.ChargeExclusionMask = value;
      }
    }

    [Browsable(false)]
    public bool MultipleChargeStatesVisible
    {
      get
      {
        // Visible whenever the setting is not the enum's zero value, or for engineers.
        return this.m_parent.MultipleChargeStates != 0 || this.m_parent.UserRole == UserRole.Engineer;
      }
    }

    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("Multiple charge states")]
    [ShowIf("MultipleChargeStatesVisible")]
    [DisplayName("Multiple charge states")]
    [Category("dd Settings")]
    public MultipleChargeStatesType MultipleChargeStates
    {
      get
      {
        return this.m_parent.MultipleChargeStates;
      }
      set
      {
        this.m_parent.MultipleChargeStates = value;
      }
    }

    [Category("dd Settings")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("Peptide match")]
    [DisplayName("Peptide match")]
    public PeptideMatchType RequirePeptideIsodistance
    {
      get
      {
        return this.m_parent.RequirePeptideIsodistance;
      }
      set
      {
        this.m_parent.RequirePeptideIsodistance = value;
      }
    }

    [Category("dd Settings")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [NumericSelection("0", "―")]
    [DisplayName("Exclude isotopes")]
    [NumericSelection("1", "on")]
    [DescriptionName("Exclude isotopes")]
    public int ExcludeIsotopes
    {
      get
      {
        return this.m_parent.ExcludeIsotopes;
      }
      set
      {
        this.m_parent.ExcludeIsotopes = value;
      }
    }

    [Browsable(false)]
    public decimal DynamicExclusionMaximum
    {
      get
      {
        return this.m_instrumentValues.DynamicExclusionMaximum;
      }
    }

    [Browsable(false)]
    public decimal DynamicExclusionMinimum
    {
      get
      {
        // The lower bound comes from the parent, while the upper bound and step come from the
        // instrument values.
        return this.m_parent.DynamicExclusionMinimum;
      }
    }

    [Browsable(false)]
    public decimal DynamicExclusionMinimumIncrement
    {
      get
      {
        // Passed to the dynamic exclusion NumericCheck as its increment argument.
        return this.m_instrumentValues.DynamicExclusionEpsilon;
      }
    }

    [NumericCheck("DynamicExclusionMinimum", "DynamicExclusionMaximum", 1, "1", "DynamicExclusionMinimumIncrement", Units = "s", MinimumSubstitutes = "auto", Substitutes = "―=0;=0")]
    [Category("dd Settings")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [DescriptionName("Dynamic exclusion")]
    [DisplayName("Dynamic exclusion")]
    public decimal DynamicExclusion
    {
      get
      {
        return this.m_parent.DynamicExclusionGui;
      }
      set
      {
        this.m_parent.DynamicExclusionGui = value;
      }
    }

    [Browsable(false)]
    internal bool ShowPickOtherIfIdle
    {
      get
      {
        // The "If idle" row shows only while Inclusion is exactly 1.
        return this.Inclusion == 1;
      }
    }

    [NumericSelection("0", "do not pick others")]
    [NumericSelection("1", "pick others")]
    [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
    [Category("dd Settings")]
    [ShowIf("ShowPickOtherIfIdle")]
    [DescriptionName("If idle ..")]
    [DisplayName("If idle ..")]
    public int PickOtherIfIdle
    {
      get
      {
        return this.m_parent.PickOtherIfIdle;
      }
      set
      {
        this.m_parent.PickOtherIfIdle = value;
      }
    }

    public override void Inform(Reporter reporter)
    {
      // Every call throws; this view provides nothing for a reporter.
      throw new NotImplementedException("This class should not have the need to implement this functionality.");
    }

    [Browsable(false)]
    public override PrometheusAction Node
    {
      get
      {
        // Gives the framework the parent node whose settings this view edits.
        return this.m_parent;
      }
    }
  }
}

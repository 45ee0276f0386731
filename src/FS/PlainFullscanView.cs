/*
 * Exposes a PlainFullscan's settings as property-grid rows grouped into categories, forwarding
 * each get and set to the parent experiment, mostly to its Gui-suffixed members. The constructor
 * builds range presenters whose limits come from the parent's InstrumentValues through the private
 * hook methods. Resolution is shown scaled down and converted back on set. Changing Resolution or
 * MaxInjectTime clamps Microscans through ReassignMicroScans, which the parent also calls after
 * deserializing. Inform reports the same values to a Reporter in the same category order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Brimerel.Generics.HelperElements;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.Prometheus.Equality;

namespace Brimerel.MethodEditor.Freya.FS {
  /// <summary>Class of the Action View: Represents the Setup Property Grid Container</summary>
  [CategorySort(GEN + ";" + TM + ";" + DF + ";" + FS)]
  class PlainFullscanView : PrometheusActionView {
    /// <summary>
    /// TM holds the same text as GEN, so both entries in the CategorySort list name the General
    /// category.
    /// </summary>
    private const string TM = "General";
    private const string GEN = "General";
    private const string DF = "Desolvation / Fragmentation";
    private const string FS = "Full MS / SIM";
    /// <summary>
    /// All properties read and write this experiment; m_instrumentValues is taken from it once in
    /// the constructor.
    /// </summary>
    private PlainFullscan m_parent;
    /// <summary>
    /// Each getter builds a fresh UI range from the parent's current range with CreateFrom, and
    /// each setter copies the edited range back with Set.
    /// </summary>
    private IUiRange m_massFactory;
    private IUiRange m_isolationFactory;
    private IUiRange m_timeFactory;
    private InstrumentValues m_instrumentValues;

    /// <summary>
    /// m_instrumentValues must be assigned before the presenters are built, because the hook
    /// methods passed to them as delegates read it.
    /// </summary>
    internal PlainFullscanView(PlainFullscan parent) {
      m_parent = parent;
      m_instrumentValues = m_parent.InstrumentValues;
      m_massFactory = new MassRangePresenterWithLowerCutOff(MassRangeMinimum, MassRangeMaximum, MassRangeMaximum, MinimumRangeWidth, m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
      var isolationFactory = new MassRangePresenterWithLowerCutOff(IsolationRangeMinimum, IsolationRangeMaximum, IsolationRangeMaximum, MinimumRangeWidth, m_instrumentValues.IsolationRangeFractionsRange, m_instrumentValues.IsolationRangeRatioMaximum, true);
      // The name "Off" stands for the range (-1, -1), the same value PlainFullscan.New gives
      // IsolationRange, so a new experiment shows Off.
      isolationFactory.SetRangeNames(new IRangeReplacement[] { new RangeReplacement("Off", -1, -1, false, StringComparison.CurrentCultureIgnoreCase) });
      m_isolationFactory = isolationFactory;
      m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum, 2, m_instrumentValues.ScanEventTimeMinimumDuration, false, "min");
    }

    #region Property Factory Hooks
    /// <summary>
    /// The hooks are hidden from the grid and return the instrument limits at the time they are
    /// called, not copies taken at construction.
    /// </summary>
    [Browsable(false)]
    private decimal MassRangeMinimum() { return m_instrumentValues.MassRangeMinimum; }

    [Browsable(false)]
    private decimal MassRangeMaximum() { return m_instrumentValues.MassRangeMaximum; }

    [Browsable(false)]
    private decimal IsolationRangeMinimum() { return m_instrumentValues.IsolationRangeMinimum; }

    [Browsable(false)]
    private decimal IsolationRangeMaximum() { return m_instrumentValues.IsolationRangeMaximum; }

    /// <summary>
    /// This returns the isolation minimum span, and both the mass and isolation presenters receive
    /// it.
    /// </summary>
    [Browsable(false)]
    private decimal MinimumRangeWidth() { return m_instrumentValues.IsolationRangeMinimumSpan; }
    #endregion

    #region Properties
    #region [General] Category
    [Category(GEN)]
    [DisplayName("Runtime")]
    [DescriptionName("Runtime", typeof(UhmrDescriptions))]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    public IUiRange TimeRange {
      get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
      set { m_parent.Runtime.Set(value); }
    }
    [Category(GEN)]
    [DisplayName("Polarity")]
    [DescriptionName("Polarity", typeof(UhmrDescriptions))]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public InstrumentPolarity Polarity { get { return m_parent.PolarityGui; } set { m_parent.PolarityGui = value; } }
    #endregion

    #region [Desolvation/Fragmentation] Category
    /// <summary>
    /// A null parent value is shown as 0, the NumericCheck minimum, whose substitute text is "Off".
    /// </summary>
    [Category(DF)]
    [DisplayName("In-source CID")]
    [DescriptionName("In-source CID", typeof(UhmrDescriptions))]
    [NumericCheck("0", "200", 1, Units = "eV", MinimumSubstitutes = "Off")]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public decimal? SourceEnergy { get { return m_parent.SourceEnergyGui ?? 0; } set { m_parent.SourceEnergyGui = value; } }

    /// <summary>
    /// RefreshProperties.All is needed because AgcTarget and AgcTargetFixed switch visibility on
    /// whether this value equals 0.
    /// </summary>
    [Category(DF)]
    [DisplayName("IST Desolvation")]
    [DescriptionName("IST Desolvation", typeof(UhmrDescriptions))]
    [NumericCheck("-300", "300", 0, Substitutes = "Off=0;10=10;=10")]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    public decimal Desolvation { get { return m_parent.DesolvationVoltageGui; } set { m_parent.DesolvationVoltageGui = value; } }
    #endregion

    #region [Full MS / SIM] Category
    /// <summary>
    /// Visible when Microscans is above 1 or the user is an Admin, so a value raised by an admin
    /// stays visible to other users.
    /// </summary>
    [Browsable(false)]
    internal bool ShowMicroscans { get { return Microscans > 1 || m_parent.UserRole == UserRole.Admin; } }

    [Browsable(false)]
    internal int MaxMicroscans {
      // Integer division by Resolution gives one cap, 20000 over MaxInjectTime gives another; the
      // smaller wins but never below 20. Example: Resolution 70000 gives 80, MaxInjectTime 200
      // gives 100, so the result is 80; Resolution 560000 gives 10, raised to 20.
      get {
        int r = 5600000/m_parent.Resolution;
        return Math.Max(Math.Min((int)Math.Round(20000M/m_parent.MaxInjectTime, 0, MidpointRounding.AwayFromZero), r), 20);
      }
    }
    /// <summary>
    /// This only lowers Microscans to MaxMicroscans and never raises it.
    /// </summary>
    internal void ReassignMicroScans() { Microscans = Math.Min(Microscans, MaxMicroscans); }

    /// <summary>
    /// The NumericCheck upper bound is given as the name of the MaxMicroscans property, so it
    /// follows Resolution and MaxInjectTime.
    /// </summary>
    [Category(FS)]
    [DisplayName("Microscans")]
    [DescriptionName("Microscans", typeof(UhmrDescriptions))]
    [NumericCheck("1", "MaxMicroscans", 0)]
    [ShowIf("ShowMicroscans")]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    public int Microscans {
      get { return m_parent.Microscans; }
      set { m_parent.Microscans = value; }
    }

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
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    public decimal Resolution { 
      // The stored value is scaled for display and the setter divides by the same factor. Example:
      // stored 70000 shows as 50000; choosing 1563 stores 2188, which shows again as 1563. The
      // setter then clamps Microscans, since MaxMicroscans depends on Resolution.
      get { return Math.Round(m_parent.Resolution * 0.7142857142857142857142857143M, 0, MidpointRounding.AwayFromZero); } 
      set { m_parent.Resolution = (int)Math.Round(value / 0.7142857142857142857142857143M, 0, MidpointRounding.AwayFromZero); ReassignMicroScans(); } 
    }
    
    /// <summary>
    /// Shown only while Desolvation is not 0; otherwise the read-only AgcTargetFixed row with the
    /// same display name takes its place.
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
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [ShowIf("Desolvation", ShowIfComparison.NotEqual, "0")]
    public int AgcTarget { get { return m_parent.AgcTarget; } set { m_parent.AgcTarget = value; } }

    [Category(FS)]
    [ReadOnly(true)]
    [DisplayName("AGC target")]
    [DescriptionName("AGC target fixed", typeof(UhmrDescriptions))]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [ShowIf("Desolvation", ShowIfComparison.Equal, "0")]
    public string AgcTargetFixed { get { return "fixed"; } }

    /// <summary>
    /// These two properties give the NumericCheck bounds of MaxInjectTime by name; the parent's
    /// minimum lies one epsilon below the instrument minimum, and the check shows that minimum as
    /// "auto".
    /// </summary>
    [Browsable(false)]
    internal decimal MaxInjectTimeMaximum { get { return m_instrumentValues.MaxInjectTimeMaximum; } }
    [Browsable(false)]
    internal decimal MaxInjectTimeMinimum { get { return m_parent.MaxInjectTimeMinimum; } }
    /// <summary>
    /// The setter clamps Microscans because MaxMicroscans divides by this value.
    /// </summary>
    [Category(FS)]
    [DisplayName("Maximum IT")]
    [DescriptionName("Maximum IT", typeof(UhmrDescriptions))]
    [NumericSelection(0, "auto")]
    [NumericSelection(50, "{0:F0} {1}")]
    [NumericSelection(100, "{0:F0} {1}")]
    [NumericSelection(200, "{0:F0} {1}")]
    [NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
    [Lend(typeof(PlainFullscanView), ParentCollect = true)]
    [RefreshProperties(RefreshProperties.All)]
    public decimal MaxInjectTime { get { return m_parent.MaxInjectTimeAutoGui; } set { m_parent.MaxInjectTimeAutoGui = value; ReassignMicroScans(); } }

    [Category(FS)]
    [DisplayName("Scan range")]
    [DescriptionName("Scan range", typeof(UhmrDescriptions))]
    public IUiRange MassRange { get { return m_massFactory.CreateFrom(m_parent.MassRange); } set { m_parent.MassRange.Set(value); } }

    [Category(FS)]
    [DisplayName("Isolation range")]
    [DescriptionName("Isolation range", typeof(UhmrDescriptions))]
    public IUiRange IsolationRange { get { return m_isolationFactory.CreateFrom(m_parent.IsolationRange); } set { m_parent.IsolationRange.Set(value); } }
    #endregion
    #endregion

    #region PrometheusAction Implementation
    /// <summary>
    /// Each PopStackNewGroups call starts the next category in the CategorySort order, and the
    /// names passed to AddValue are this view's property names. Desolvation is reported under both
    /// the DesolvationVoltage and Tcv details, IsolationRange under Masses, and MaxInjectTime
    /// together with its limits.
    /// </summary>
    public override void Inform(Reporter reporter) {
      reporter.StackNewGroups(GEN);
      reporter.AddValue("TimeRange", Details.TimeRange);
      reporter.PopStackNewGroups(GEN);
      reporter.AddValue("Polarity", Details.Polarity);
      reporter.PopStackNewGroups(DF);
      reporter.AddValue("SourceEnergy", Details.SourceCid);
      reporter.AddValue("Desolvation", Details.DesolvationVoltage | Details.Tcv);
      reporter.PopStackNewGroups(FS);
      reporter.AddValue("Microscans", Details.Microscans);
      reporter.AddValue("Resolution", Details.Scan);
      reporter.AddValue("AgcTarget", Details.AgcTarget);
      reporter.AddValue("MaxInjectTime", Details.MaximumIt, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
      reporter.AddValue("MassRange", Details.Range);
      reporter.AddValue("IsolationRange", Details.Masses);
    }
    ///<summary>Returns the encapsulated object</summary>
    [Browsable(false)]
    public override PrometheusAction Node { get { return m_parent; } }

    #endregion
  }
}

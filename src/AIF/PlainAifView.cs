using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Brimerel.MethodEditor.Freya;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Generic.Services;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.Freya.AIF
{
	/// <summary>
	/// Implements the AIF view 
	/// </summary>
	[CategorySortAttribute(TM + ";" + GEN + ";" + DF + ";" + FS)]
	internal class PlainAifView : PrometheusActionView
	{
		/// <summary>
		/// TM and GEN share the same text, so the runtime and polarity properties fall into one
		/// category.
		/// </summary>
		private const string TM = "General";
		private const string GEN = "General";
		private const string DF = "Desolvation / Fragmentation";
		private const string FS = "AIF";

		#region Private fields

		private PlainAif m_parent;

		private IUiRange m_massFactory;

		private IUiRange m_isolationFactory;

		private IUiRange m_timeFactory;

		private InstrumentValues m_instrumentValues;

		#endregion //Private fields

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PlainAifView"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		internal PlainAifView(PlainAif parent)
		{
			m_parent = parent;
			m_instrumentValues = m_parent.InstrumentValues;
			// The maximum is passed twice, as the upper limit and as the lower cut-off source.
			// Limits are wrapped in proxies so they are read from the instrument values when used,
			// not fixed at construction.
			m_massFactory = new MassRangePresenterWithLowerCutOff(new ValueProxy(MassRangeMinimum), new ValueProxy(MassRangeMaximum),
							new ValueProxy(MassRangeMaximum), new ValueProxy(MinimumRangeWidth),
							m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
			// The isolation range reuses the same minimum span as the scan range, taken from
			// IsolationRangeMinimumSpan.
			m_isolationFactory = new MassRangePresenterWithLowerCutOff(new ValueProxy(IsolationRangeMinimum), new ValueProxy(IsolationRangeMaximum),
							new ValueProxy(IsolationRangeMaximum), new ValueProxy(MinimumRangeWidth),
							m_instrumentValues.IsolationRangeFractionsRange, m_instrumentValues.IsolationRangeRatioMaximum, true);
			((MassRangePresenterWithLowerCutOff)m_isolationFactory).SetRangeNames(new[] { new RangeReplacement("Off", -1, -1, false, StringComparison.CurrentCultureIgnoreCase) });
			// Runtime runs from 0 to the method time maximum, shown with 2 decimals, and no event
			// can be shorter than the scan event minimum duration.
			m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum, 2, m_instrumentValues.ScanEventTimeMinimumDuration);
		}

		#endregion //constructors

		#region Range limits

		[Browsable(false)]
		private decimal MassRangeMinimum()
		{
			return m_instrumentValues.MassRangeMinimum;
		}

		[Browsable(false)]
		private decimal MassRangeMaximum()
		{
			return m_instrumentValues.MassRangeMaximum;
		}

		[Browsable(false)]
		private decimal IsolationRangeMinimum()
		{
			return m_instrumentValues.IsolationRangeMinimum;
		}

		[Browsable(false)]
		private decimal IsolationRangeMaximum()
		{
			return m_instrumentValues.IsolationRangeMaximum;
		}

		[Browsable(false)]
		private decimal MinimumRangeWidth()
		{
			return m_instrumentValues.IsolationRangeMinimumSpan;
		}

		#endregion //Range limits

		#region Top-level properties

		/// <summary>
		/// Gets or sets the runtime of the scan event
		/// </summary>
		/// <value>
		/// The start and end time of the scan event
		/// </value>
		[Category(GEN),
		DisplayName("Runtime"), DescriptionName("Runtime", typeof(UhmrDescriptions)),
		Lend(typeof(PlainAifView), ParentCollect = true)]
		public IUiRange TimeRange
		{
			// A fresh presenter range is built from the parent's runtime on every read, so the
			// grid always reflects the stored value.
			get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
			set { m_parent.Runtime.Set(value); }
		}

		#endregion // Top-level properties

		#region General / common properties

		/// <summary>
		/// Gets or sets the polarity
		/// </summary>
		/// <value>
		/// The instrument polarity
		/// </value>
		[Category(GEN),
		DisplayName("Polarity"), DescriptionName("Polarity", typeof(UhmrDescriptions)),
		Lend(typeof(PlainAifView), ParentCollect = true), RefreshProperties(RefreshProperties.Repaint)]
		public InstrumentPolarity Polarity
		{
			get { return m_parent.PolarityGui; }
			set { m_parent.PolarityGui = value; }
		}

		#endregion // General / common properties

		#region Desolvation / Fragmentation properties

		/// <summary>
		/// Gets or sets the source CID setting
		/// </summary>
		/// <value>
		/// The source energy, between 0 and 200 eV
		/// </value>
		[Category(DF),
		DisplayName("In-source CID"), DescriptionName("In-source CID", typeof(UhmrDescriptions)),
		NumericCheck("0", "200", 1, Units="eV", MinimumSubstitutes = "Off"),
		Lend(typeof(PlainAifView), ParentCollect = true), RefreshProperties(RefreshProperties.Repaint)]
		public decimal? SourceEnergy
		{
			get
			{
				// A null source energy is shown as 0, which the NumericCheck minimum then displays
				// as "Off".
				return m_parent.SourceEnergyGui ?? 0;
			}
			set { m_parent.SourceEnergyGui = value; }
		}

		/// <summary>
		/// Gets or sets the IST desolvation setting
		/// </summary>
		/// <value>
		/// The desolvation voltage, between -300 and 300
		/// </value>
		[Category(DF),
		DisplayName("IST Desolvation"), DescriptionName("IST Desolvation", typeof(UhmrDescriptions)),
		NumericCheck("-300", "300", 0, Substitutes = "Off=0;10=10;=10"),
		Lend(typeof(PlainAifView), ParentCollect = true), RefreshProperties(RefreshProperties.All)]
		public decimal Desolvation
		{
			get { return m_parent.DesolvationVoltageGui; }
			set { m_parent.DesolvationVoltageGui = value; }
		}

		/// <summary>
		/// Default HCD energy offered by the editor through DefaultValueFor, which looks this
		/// property up by name.
		/// </summary>
		[Browsable(false)]
		internal decimal DefaultValueHcd { get { return PlainAif.DefaultCe; } }

		/// <summary>
		/// Gets or sets the HCD energies.
		/// </summary>
		/// <value>
		/// The energies.
		/// </value>
		[Category(DF), DisplayName("HCD CE"), DescriptionName("HCD CE", typeof(UhmrDescriptions)),
		RefreshProperties(RefreshProperties.Repaint),
		DefaultValueFor(typeof(decimal), "DefaultValueHcd", Indirect = true),
		Editor(typeof(Generic.Editors.CollisionEnergyEditor), typeof(System.Drawing.Design.UITypeEditor)),
		Editor(typeof(Editors.LowAbsoluteCollisionEnergyConverter), typeof(TypeConverter)),
		]
		public CollisionEnergies HcdEnergy
		{
			get { return m_parent.HcdEnergies; }
			set { m_parent.HcdEnergies = value; }
		}

		#endregion // Desolvation / Fragmentation properties

		#region AIF properties

		[Browsable(false)]
		internal bool ShowMicroscans { get {
			// Admins always see the field; other users see it only while more than one microscan
			// is set, so a value above 1 stays visible and can be lowered.
			return ( (1 < Microscans) || (m_parent.UserRole == UserRole.Admin) ); } }

		[Browsable(false)]
		internal int MaxMicroscans
		{
			get
			{
				const int MinimumMicroScanTransientTime = 20;
				// Transient time shrinks as stored resolution grows, e.g. stored 70000 gives
				// 5600000 / 70000 = 80. Integer division truncates, and a stored resolution of
				// zero would throw.
				int transientTime = 5600000 / m_parent.Resolution;
				// The limit is the smaller of 20000 / MaxInjectTime (rounded) and the transient
				// time, but never below 20. Example: MaxInjectTime 100 and stored resolution 70000
				// give min(200, 80) = 80. A MaxInjectTime of zero makes the decimal
				// division throw.
				return Math.Max(Math.Min((int)Math.Round(20000m / m_parent.MaxInjectTime, 0, MidpointRounding.AwayFromZero), transientTime), MinimumMicroScanTransientTime);
			}
		}

		internal void ReassignMicroScans()
		{
			// Clamps only downward, so a lower limit after a resolution or injection-time change
			// trims Microscans but a higher limit never raises it.
			Microscans = Math.Min(Microscans, MaxMicroscans);
		}

		/// <summary>
		/// Gets or sets the mass analyzer scan microscans.
		/// </summary>
		/// <value>
		/// The number of microscans.
		/// </value>
		[Category(FS), DisplayName("Microscans"), DescriptionName("Microscans", typeof(UhmrDescriptions)),
		 NumericCheck("1", "MaxMicroscans", 0), ShowIf("ShowMicroscans"),
		 Lend(typeof(PlainAifView), ParentCollect = true)]
		public int Microscans
		{
			get { return m_parent.Microscans; }
			set { m_parent.Microscans = value; }
		}

		/// <summary>Gets or sets the resolution.</summary>
		/// <value>The resolution.</value>
		[Category(FS), DisplayName("Resolution"),  DescriptionName("Resolution", typeof(UhmrDescriptions)),
		 NumericSelection(  1563, "{0:N0}"), NumericSelection(  3125, "{0:N0}"),
		 NumericSelection(  6250, "{0:N0}"), NumericSelection( 12500, "{0:N0}"),
		 NumericSelection( 25000, "{0:N0}"), NumericSelection( 50000, "{0:N0}"),
		 NumericSelection(100000, "{0:N0}"), NumericSelection(200000, "{0:N0}"),
		Lend(typeof(PlainAifView), ParentCollect=true), RefreshProperties(RefreshProperties.All)
		]
		public decimal Resolution
		{
			// The parent stores resolution scaled by 1/0.7142857 (that is, by 1.4); the grid shows
			// the smaller value. Example: stored 70000 displays as 50000, and entering 50000
			// stores 70000. Rounding away from zero on both sides keeps each listed selection
			// stable across a round trip.
			get { return Math.Round(m_parent.Resolution*0.7142857142857142857142857143M, 0, MidpointRounding.AwayFromZero); }
			set
			{
				// Microscans is reclamped after storing, because MaxMicroscans depends on the new
				// resolution.
				m_parent.Resolution= (int)Math.Round(value/0.7142857142857142857142857143M, 0, MidpointRounding.AwayFromZero);
				ReassignMicroScans();
			}
		}

		/// <summary>
		/// Gets or sets the AIF target AGC target.
		/// </summary>
		/// <value>
		/// The agc target.
		/// </value>
		[Category(FS), DisplayName("AGC target"), DescriptionName("AGC target", typeof(UhmrDescriptions)),
		NumericSelection(20000, "{0:0e0}"), NumericSelection(50000, "{0:0e0}"),
		NumericSelection(100000, "{0:0e0}"), NumericSelection(200000, "{0:0e0}"),
		NumericSelection(500000, "{0:0e0}"), NumericSelection(1000000, "{0:0e0}"),
		NumericSelection(3000000, "{0:0e0}"), NumericSelection(5000000, "{0:0e0}"),
		Lend(typeof(PlainAifView), ParentCollect = true), ShowIf("Desolvation", ShowIfComparison.NotEqual, "0")]
		public int AgcTarget
		{
			get { return m_parent.AgcTarget; }
			set { m_parent.AgcTarget = value; }
		}

		/// <summary>
		/// Shown in place of AgcTarget exactly when Desolvation is 0; the two ShowIf conditions are
		/// complementary.
		/// </summary>
		[Category(FS), ReadOnly(true), DisplayName("AGC target"), DescriptionName("AGC target fixed", typeof(UhmrDescriptions)),
		Lend(typeof(PlainAifView), ParentCollect = true), ShowIf("Desolvation", ShowIfComparison.Equal, "0")]
		public string AgcTargetFixed { get { return "fixed"; } }

		[Browsable(false)]
		internal decimal MaxInjectTimeMaximum { get { return m_instrumentValues.MaxInjectTimeMaximum; } }
		[Browsable(false)]
		internal decimal MaxInjectTimeMinimum { get { return m_parent.MaxInjectTimeMinimum; } }

		/// <summary>
		/// Gets or sets the mass analyzer maximum injection time.
		/// </summary>
		/// <value>
		/// The maximum inject time.
		/// </value>
		[Category(FS), DisplayName("Maximum IT"), DescriptionName("Maximum IT", typeof(UhmrDescriptions)),
		NumericSelection(0, "auto"), NumericSelection(50, "{0:F0} {1}"),
		NumericSelection(100, "{0:F0} {1}"), NumericSelection(200, "{0:F0} {1}"),
		NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units ="ms;s=1000", MinimumSubstitutes = "auto;"), Lend(typeof(PlainAifView), ParentCollect = true), RefreshProperties(RefreshProperties.All)]
		public decimal MaxInjectTime
		{
			get { return m_parent.MaxInjectTimeAutoGui; }
			set
			{
				m_parent.MaxInjectTimeAutoGui = value;
				// Reclamped after storing for the same reason, since MaxMicroscans also depends on
				// the injection time.
				ReassignMicroScans();
			}
		}

		/// <summary>
		/// Gets or sets the scan range.
		/// </summary>
		/// <value>
		/// The lower and upper limit of the mass range.
		/// </value>
		[Category(FS), DisplayName("Scan range"), DescriptionName("Scan range", typeof(UhmrDescriptions))]
		public IUiRange MassRange
		{
			get { return m_massFactory.CreateFrom(m_parent.MassRange); }
			set { m_parent.MassRange.Set(value); }
		}

		/// <summary>
		/// Gets or sets the isolation range.
		/// </summary>
		/// <value>
		/// The lower and upper limit of the isolation range.
		/// </value>
		[Category(FS), DisplayName("Isolation range"), DescriptionName("Isolation range", typeof(UhmrDescriptions))]
		public IUiRange IsolationRange
		{
			get { return m_isolationFactory.CreateFrom(m_parent.IsolationRange); }
			set { m_parent.IsolationRange.Set(value); }
		}

		#endregion //AIF properties

		#region SmeView interface

		/// <summary>
		/// Generate the material that the reporter wishes to obtain.
		/// </summary>
		/// <param name="reporter">A concrete reporter.</param>
		public override void Inform(Brimerel.MethodEditor.Generic.Reporter.Reporter reporter)
		{
			// Report groups must follow the CategorySort order: General, then Desolvation /
			// Fragmentation, then AIF. Polarity is written while the General group is still
			// active.
			reporter.StackNewGroups(TM);
			reporter.AddValue("TimeRange", PrometheusElements.Time);
			reporter.PopStackNewGroups(TM);

			reporter.AddValue("Polarity", PrometheusElements.Polarity);
			reporter.PopStackNewGroups(DF);
			reporter.AddValue("SourceEnergy", PrometheusElements.SourceEnergy);

			reporter.AddValue("Desolvation", PrometheusElements.SmartDesolvation);
			reporter.AddValue("HcdEnergy", PrometheusElements.HcdEnergy);
			reporter.PopStackNewGroups(FS);
			reporter.AddValue("Microscans", PrometheusElements.Microscans);

			reporter.AddValue("Resolution", PrometheusElements.ResolutionSettings);
			reporter.AddValue("AgcTarget", PrometheusElements.DetectorTargetSettings);
			// The injection-time limits are passed so the report can show the allowed range with
			// the value.
			reporter.AddValue("MaxInjectTime", PrometheusElements.MaximumInjectTime,
				MaxInjectTimeMinimum, MaxInjectTimeMaximum);
			reporter.AddValue("MassRange", PrometheusElements.ScanRange);
			reporter.AddValue("IsolationRange", PrometheusElements.IsolationRange);
		}
		#endregion

		#region General routines

		[Browsable(false)]
		public override PrometheusAction Node { get { return m_parent; } }

	#endregion //General routines
	}
}

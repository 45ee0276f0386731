using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using Brimerel.Prometheus.Data;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Generic;

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This class represents the Prometheus global instrument data.
  /// </summary>
  public class UhmrValues : InstrumentValues, ICopyTo<UhmrValues>
  {
    #region Constants
    /// <summary>
    /// This is the name of the instrument, when used in the method in Brimerel/Exported format.
    /// </summary>
    internal const string InstrumentName = "ExactiveUhmr";

    /// <summary>
    /// This is the collision energy mode used by this instrument.
    /// </summary>
    internal const CollisionEnergyMode CollisionEnergyModeConst = CollisionEnergyMode.Normalized;

    /// <summary>
    /// This is the standard collision energy mode desired for new data dependent nodes.
    /// </summary>
    internal const CollisionEnergyMode CollisionEnergyModeDefaultConst = CollisionEnergyMode.Absolute;

    /// <summary>
    /// This is the standard normalized collision energy minimum.
    /// </summary>
    internal const decimal NormalizedCollisionEnergyMinimumConst = 1;

    /// <summary>
    /// This is the standard normalized collision energy maximum.
    /// </summary>
    internal const decimal NormalizedCollisionEnergyMaximumConst = 300;

    /// <summary>
    /// This specifies the default (fractional) normalized collision energies for a new experiment.
    /// </summary>
    /// <remarks>
    /// This only specifies one value for absolute because for some reason the shell doesn't know how
    /// to handle the empty string coupled with different length string arrays (in code only).
    /// </remarks>
    internal const int NormalizedCollisionEnergyExperimentFractions = 1;
  
    /// <summary>
    /// This specifies the default in-source trapping desolvation voltage.
    /// </summary>
    internal const string DefaultDesolvationString = "10";
    /// <summary>
    /// The stored default is negative while the display string is positive; the two are not derived
    /// from each other.
    /// </summary>
    internal const decimal DefaultDesolvation = -10m;

    /// <summary>
    /// This specifies the maximum of desolvation voltage and source voltage.
    /// </summary>
    internal const decimal MaximumSourceVoltageDifferences = 300m;
    #endregion

    #region Fields

    /// <summary>
    /// This is a reference to the <see cref="UhmrValues"/> class.
    /// </summary>
    private static UhmrValues m_singleton = null;

    /// <summary>
    /// Container for the accepted instrument types to a tune file.
    /// </summary>
    private static InstrumentType[] g_acceptedTuneFileInstrumentTypes = new InstrumentType[] 
    {
      InstrumentType.Exactive
    };

    /// <summary>
    /// This contains the resolution options at m/z 400.
    /// </summary>
    public static NumericSelectionAttribute[] Resolutions_D30_Uhmr = new NumericSelectionAttribute[] 
    {
      new NumericSelectionAttribute (   2188, "{0:N0}" ),
      new NumericSelectionAttribute (   4375, "{0:N0}" ),
      new NumericSelectionAttribute (   8750, "{0:N0}" ),
      new NumericSelectionAttribute (  17500, "{0:N0}" ),
      new NumericSelectionAttribute (  35000, "{0:N0}" ),
      new NumericSelectionAttribute (  70000, "{0:N0}" ),
      new NumericSelectionAttribute ( 140000, "{0:N0}" ),
      new NumericSelectionAttribute ( 280000, "{0:N0}" )
    };

    /// <summary>
    /// This is the backup valud of the class.
    /// </summary>
    private UhmrValues m_backup;
    #endregion

    #region Constructors
    /// <summary>
    /// This function constructs the <see cref="UhmrValues"/> class.
    /// </summary>
    /// <param name="createCopy">Flag to create a copy of this set.</param>
    /// <param name="instrumentProperties">
    /// This is the instrument properties infrastructure, or null if not available.
    /// </param>
    private UhmrValues( bool createCopy, InstrumentProperties instrumentProperties )
      : base( instrumentProperties )
    {
      // Create a backup value for the values given.
      if ( createCopy )
      {
        // The backup is built with createCopy false so it does not create a backup of its own,
        // which would recurse without end.
        this.m_backup = new UhmrValues( false, instrumentProperties );
        // The backup holds the starting state that GetStorageState later compares against to
        // report changes.
        this.CopyTo( this.m_backup );
      }
    }

    /// <summary>
    /// This is a secondary constructor that passes on the tuning parameters file path
    /// and creates a backup of this class instance.
    /// </summary>
    /// <param name="systemTemplatePath">This is the path to the tuning parameters file.</param>
    /// <param name="instrumentProperties">This is the instrument properties.</param>
    public UhmrValues( string systemTemplatePath, InstrumentProperties instrumentProperties )
      : this( true, instrumentProperties )
    {
      // These values are set after the backup was taken, so the backup does not contain them.
      this.GlobalSettings.ChromPeakWidth = 30.0m;
      this.SystemTemplatePath = systemTemplatePath;
    }

    /// <summary>
    /// This function performs cleanup operation when the object is destroyed.
    /// </summary>
    protected override void Dispose( bool disposeEvenManagedStuff )
    {
      if ( disposeEvenManagedStuff )
      {
        if ( this.m_backup != null )
        {
          // Exceptions from the backup are ignored so the base class is still disposed.
          try
          {
            // Cleanup backup object
            this.m_backup.Dispose();
          }
          catch
          {
            // Ignore all exceptions during destruction.
          }

          this.m_backup = null;
        }
      }

      base.Dispose( disposeEvenManagedStuff );
    }
    #endregion
    #region ICopyTo<UhmrValues> Members

    /// <summary>
    /// This function performs a shallow copy of the object specified.
    /// </summary>
    /// <param name="o">This contains the instance to receive the copied information.</param>
    public void CopyTo( UhmrValues o )
    {
      // Only the base class state is copied; the backup reference is not copied.
      base.CopyTo( ( InstrumentValues )o );
    }
    #endregion

    #region Properties Global
    /// <summary>
    /// This function retrieves the global instance of the <see cref="UhmrValues"/> class.
    /// </summary>
    public static UhmrValues Singleton
    {
      get
      {
        if ( m_singleton == null )
        {
          // This instance has no backup and no instrument properties; the lazy creation is not
          // locked against threads.
          m_singleton = new UhmrValues( false, null );
          m_singleton.SystemTemplatePath = string.Empty;
        }
        return m_singleton;
      }
    }
    #endregion
    #region Properties Public
    /// <summary>
    ///   Gets the instrument type that are accepted by the Tune File (*.xml)
    /// </summary>
    public override InstrumentType[] AcceptedTuneFileInstrumentTypes
    {
      get
      {
        return g_acceptedTuneFileInstrumentTypes;
      }
    }

    /// <summary>
    /// Gets the minimum mass range for tuning.
    /// </summary>
    public override decimal MassRangeMinimumTune
    {
      get
      {
        return 350m;
      }
    }

    /// <summary>
    /// This function retrieves the minimum value for the mass range high edge cutoff.
    /// </summary>
    public override decimal MassRangeMinimumCutOff
    {
      get
      {
        // For example, 80000 minus 5 gives 79995.
        return this.MassRangeMaximum - this.MassRangeMinimumSpan;
      }
    }

    /// <summary>
    /// This function retrieves the minimum value for the span of the mass range.
    /// </summary>
    public override decimal MassRangeMinimumSpan
    {
      get
      {
        return 5m;
      }
    }

    /// <summary>
    /// This function retrieves the ratio of the mass differnence.
    /// </summary>
    public override int MassRangeRatioMaximum
    {
      get
      {
        return 100000;
      }
    }

    /// <summary>
    /// Flag to set the isolation to the scan range when not fragmenting.
    /// </summary>
    public override bool SetIsolationToScanRangeIfNotFragmenting
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Flag to allow turning-off the isolation.
    /// </summary>
    public override bool CanTurnOffIsolation
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    ///   Gets the instrument name used in the method.
    /// </summary>
    /// <remarks>Used when outputting Exactive Instrument Method.</remarks>
    public override string InstrumentNameMethod
    {
      get
      {
        return InstrumentName;
      }
    }

    /// <summary>
    ///   Gets the instrument human readable name, for example "Exactive Series Mass Spectrometer".
    /// </summary>
    public override string InstrumentNameUi
    {
      get
      {
        return SpecificInstrument.GetName( InstrumentType.Exactive );
      }
    }

    /// <summary>
    /// This function retrieves the default resolution.
    /// </summary>
    public override int ResolutionDefault
    {
      get
      {
        return 17500;
      }
    }

    /// <summary>
    /// This function retrieves the D20 default resolution.
    /// </summary>
    public override int ResolutionD20Default
    {
      get
      {
        return 120000;
      }
    }
    
    /// <summary>
    /// This function retrieves the Resolution at m/z 400 settings.
    /// </summary>
    public override NumericSelectionAttribute[] Resolutions
    {
      get
      {
        return Resolutions_D30_Uhmr;
      }
    }

    /// <summary>
    /// This function retrieves the AGC target settings.
    /// </summary>
    /// <remarks>
    /// This is hardcoded to allow the listItem indices to lookup
    /// the alternate numeric selection attributes for absolute and
    /// normalized fragment energies.
    /// </remarks>
    public override NumericSelectionAttribute[] AgcTargets
    {
      get
      {
        // The order of the entries is fixed because list indices are used to look up related
        // selections; a new array is returned on each read.
        return new NumericSelectionAttribute[]
         {
            new NumericSelectionAttribute(  20000, "{0:0e0}" ),
            new NumericSelectionAttribute(  50000, "{0:0e0}" ),
            new NumericSelectionAttribute( 100000, "{0:0e0}" ),
            new NumericSelectionAttribute( 200000, "{0:0e0}" ),
            new NumericSelectionAttribute( 500000, "{0:0e0}" ),
            new NumericSelectionAttribute(1000000, "{0:0e0}" ),
            new NumericSelectionAttribute(3000000, "{0:0e0}" ),
            new NumericSelectionAttribute(5000000, "{0:0e0}" ),
         };
      }
    }
    
    /// <summary>
    /// This function retrieves the maximum default charge state.
    /// </summary>
    public override int DefaultChargeStateMaximum
    {
      get
      {
        return 100;
      }
    }

    /// <summary>
    /// This function retrieves the default charge state.
    /// </summary>
    public override int DefaultChargeStateDefault
    {
      get
      {
        return 10;
      }
    }

    /// <summary>
    ///   For a Q1MS intrument it will return the mass range minimum. 
    ///   For a Q3 instrument it will return the mass range minimum for Q1.
    ///   For a TOF based instrument it will return the mass range minimum for TOF.
    ///   For a Trap based it will return an absolue minumum for all features.
    /// </summary>
    public override decimal MassRangeMinimum
    {
      get
      {
        return 350m;
      }
    }

    /// <summary>
    ///   For a Q1MS intrument it will return the mass range maximum. 
    ///   For a Q3 instrument it will return the mass range maximum for Q1.
    ///   For a TOF based instrument it will return the mass range maximum for TOF.
    ///   For a Trap based it will return an absolue maximum for all features.
    /// </summary>
    public override decimal MassRangeMaximum
    {
      get
      {
        return 80000m;
      }
    }

    /// <summary>
    /// This function retrieves the default lower mass value.
    /// </summary>
    public override decimal MassRangeDefaultMinimum
    {
      get
      {
        return 2000m;
      }
    }

    /// <summary>
    /// This function retrieves the default upper mass value.
    /// </summary>
    public override decimal MassRangeDefaultMaximum
    {
      get
      {
        return 10000m;
      }
    }

    /// <summary>
    /// This function retrieves the minimum isolation range value.
    /// </summary>
    public override decimal IsolationRangeMinimum
    {
      get
      {
        return 500.0M;
      }
    }

    /// <summary>
    /// This function retrieves the instrument tuning minimum value for the isolation window.
    /// </summary>
    public override decimal IsolationRangeMinimumTune
    {
      get
      {
        return 500.0M;
      }
    }

    /// <summary>
    /// This function retrieves the maximum isolation range value.
    /// </summary>
    public override decimal IsolationRangeMaximum
    {
      get
      {
        return 25000.0m;
      }
    }

    /// <summary>
    /// This function retrieves the default isolation range minimum.
    /// </summary>
    public override decimal IsolationRangeDefaultMinimum
    {
      get
      {
        return IsolationRangeMinimumTune;
      }
    }

    /// <summary>
    /// This function retrieves the default isolation range maximum.
    /// </summary>
    public override decimal IsolationRangeDefaultMaximum
    {
      get
      {
        return this.IsolationRangeMaximum;
      }
    }

    /// <summary>
    /// This function retrieves the minimum value for the isolation range high edge cutoff.
    /// </summary>
    public override decimal IsolationRangeMinimumCutOff
    {
      get
      {
        return this.IsolationRangeMaximum - this.IsolationRangeMinimumSpan;
      }
    }

    /// <summary>
    /// This function retrieves the minimum value for the isolation range in a stitched scan.
    /// </summary>
    public override decimal IsolationRangeLowerStitchedScanMaximum
    {
      get
      {
        return this.IsolationRangeMinimum;
      }
    }

    /// <summary>
    ///   Gets the default isolation width. This will also be delta mass high for HCD.
    /// </summary>
    public override decimal IsolationWidthDefault
    {
      get
      {
        return 20.0M;
      }
    }

    /// <summary>
    ///   Gets the mass offset maximum for C-Trap.
    /// </summary>
    public override decimal IsolationOffsetMaximum
    {
      get
      {
        return 200.0M;
      }
    }

    /// <summary>
    /// This function retrieves the source cid maximum allowed value.
    /// </summary>
    public override decimal SourceCidMaximum
    {
      get
      {
        return 200.0m;
      }
    }

    /// <summary>
    /// This function retrieve the maximum inject time (msec).
    /// </summary>
    public override decimal MaxInjectTimeMaximum
    {
      get
      {
        return 1000m;
      }
    }

    /// <summary>
    /// This function retrieves the minimum AGC target minimum value.
    /// </summary>
    public override int MinimumAgcTargetMinimum
    {
      get
      {
        return 20000;
      }
    }

    /// <summary>
    /// This function retrieves the minimum AGC target default value.
    /// </summary>
    public override int MinimumAgcTargetDefault
    {
      get
      {
        return 1000000;
      }
    }
    #endregion

    #region ILinkElement
    /// <summary>
    ///   Gets the editor elements that are visible in any of the context menus.
    /// </summary>
    /// <value>The element that is visible.</value>
    /// <inheritdoc />
    public override Brimerel.MethodEditor.Link.EditorElements Visible
    {
      get
      {
        // This is a fixed bit mask of the editor elements, cast directly to the enum.
        return (Brimerel.MethodEditor.Link.EditorElements)0x3FF2F;
      }
    }

    /// <summary>
    ///   This will controll the visible table columns.
    /// </summary>
    /// <value>
    ///   In "standardValue" are all standard columns defined.
    ///   To get rid of one column use: return standardValue "and not" the table field - example:
    ///   return standardValue and not TableField::BasePeakMass.
    ///   To add a column OR in it. return standardValue or TableField::BasePeakMass
    /// </value>
    /// <returns>Returns wich columns are visible for this instrument.</returns>
    public override Brimerel.MethodEditor.Link.TableField GetVisibleTableColumns(Brimerel.MethodEditor.Link.EditorElements table, Brimerel.MethodEditor.Link.TableField standardValue)
    {
      if (table == Link.EditorElements.MassListTable)
      {
        // The activation type column is hidden only in the mass list table; other tables keep the
        // base behavior.
        return standardValue & (~TableField.ActivationType);
      }

      return base.GetVisibleTableColumns(table, standardValue);
    }

    /// <summary>
    ///   GetTableColumnText This will controll the naming of columns in the tables presented to the user.
    /// </summary>
    /// <param name="culture">
    ///   The Culture in wich the caller is currently runs your class. 
    ///   Use this to find resources created for the user with MergeProperties.
    /// </param>
    /// <param name="field">
    ///   Targeted column where the <paramref name="culture" /> is supposed to provide some text.
    /// </param>
    /// <param name="portion">
    ///   Selects the header text or the tooltip that will appear while hovering over the header.
    /// </param>
    /// <param name="standardValue">
    ///   Default text representing the header, or a tooltip that will appear while hovering over the header..
    /// </param>
    /// <returns>
    ///   Text representing the header, or a tooltip that will appear while hovering over the header.
    /// </returns>
    /// <remarks>
    ///   Example: if (field == TableField::MassRangeLower) { return "Lower"; }.
    ///   field = The field in which the culture was designed, portions are all column fields and
    ///   their tooltip.
    /// </remarks>
    public override string GetTableColumnText(CultureInfo culture, TableField field, TableColumnText portion, string standardValue)
    {
      if (field == TableField.ActivationEnergy)
      {
        switch (portion)
        {
          case TableColumnText.FullText:
          case TableColumnText.ShortText:
          {
            return "CE";
          }

          case TableColumnText.ToolTip:
          {
            return "Collision Energy";
          }
        }
      }

      // Null is returned for every other field or portion, never the standard value that was
      // passed in.
      return null;
    }
    #endregion
    #region EditorElement
    /// <summary>
    /// This property retrieves <see cref="EditorProperties.IsLoadedAtGeneration"/>.
    /// </summary>
    public override EditorProperties Properties
    {
      get
      {
				return EditorProperties.IsLoadedAtGeneration;
      }
    }
    #endregion
    #region CollisionEnergies
    /// <summary>
    /// This function retrieves the default method run duration time expressed in minutes.
    /// </summary>
    public override decimal MethodTimeDefault
    {
      get
      {
        return 5.0m;
      }
    }

    /// <summary>
    ///   Returns the CollisionEnergyMode to use for this instrument. So far, only HCD instruments
    ///   are using the normalized mode.
    /// </summary>
    public override CollisionEnergyMode CollisionEnergyMode
    {
      get
      {
        return CollisionEnergyModeConst;
      }
    }

    /// <summary>
    ///   Gets the CollisionEnergyMode that will be in effect by default after a DDP method is
    ///   created. 
    /// </summary>
    public override CollisionEnergyMode CollisionEnergyModeDefault
    {
      get
      {
        return CollisionEnergyModeDefaultConst;
      }
    }

    /// <summary>
    /// This function computes the lower collision energy level.
    /// </summary>
    /// <param name="mode">This indicates the selection mode.</param>
    /// <returns>The lower end of the range of allowed values.</returns>
    public override decimal GetCollisionEnergyMinimum( CollisionEnergyMode mode )
    {
      // The same range is used for every mode, because the mode argument is ignored.
      return UhmrValues.NormalizedCollisionEnergyMinimumConst;
    }

    /// <summary>
    /// This function computes the upper collision energy level.
    /// </summary>
    /// <param name="mode">This indicates the selection mode.</param>
    /// <returns>The upper end of the range of allowed values.</returns>
    public override decimal GetCollisionEnergyMaximum( CollisionEnergyMode mode )
    {
      return UhmrValues.NormalizedCollisionEnergyMaximumConst;
    }
    #endregion
    #region Method/Grid
    /// <summary>
    /// This function gets the backing object to display in the property grids for each node.
    /// </summary>
    /// <param name="segmentNumber">This is the position in the queue.</param>
    /// <returns>The object containing the methods to support a property grid instance.</returns>
    /// <inheritdoc />
    public override IParentNode GetSegmentSettingsUi(int segmentNumber, object parent)
    {
      return new Settings(this, parent);      
    }

    /// <summary>
    /// This function retrieves the segment (node) properties in XML format.
    /// </summary>
    /// <param name="segmentNumber">This is the position in the queue.</param>
    /// <returns>This dictionary (in Xml format)containing the segment information.</returns>
    public override ISerializationDictionary GetSegmentSettings(int segmentNumber)
    {
      #region Preconditions

      // Only segment 0 carries global settings, and without a toolbox nothing can be serialized.
      if ((this.Toolbox == null) || (segmentNumber != 0))
      {
        return null;
      }

      #endregion Preconditions

      List<ISerializationObject> items = new List<ISerializationObject>();

      // Feature load sets go into the list before the global settings.
      this.GetFeatureLoadSets(items); // Feature Loadsets must be serialized by instrument.
      GlobalSettings.Serialize(items, this.Toolbox);

      return this.Toolbox.SerializeToolbox.ToDictionary(items);
    }

    /// <summary>
    /// This function performs initial deserialization which deserializes the global settings.
    /// </summary>
    /// <param name="xmlNodes">These are the Xml node items to query for deserialization.</param>
    /// <remarks>This is a virtual function.</remarks>
    public override ISerializationDictionary SetSegmentSettingsPrepare(IList<XmlNode> xmlNodes)
    {
      return GlobalSettings.DeserializePrepare(xmlNodes, this.Toolbox);
    }

    /// <summary>
    /// This function sets the segment (node) properties.
    /// </summary>
    /// <param name="segmentNumber">This is the position in the queue.</param>
    /// <param name="values">This contains the serialized segment values.</param>
    public override void SetSegmentSettings(int segmentNumber, ISerializationDictionary values)
    {
      if (segmentNumber != 0) { return; }

      // Copying a fresh instance over this one would replace the toolbox, so the toolbox is saved
      // and restored around the copy.
      IToolbox store = this.m_toolbox; // Do not touch the toolbox.
      // The new instance resets this one to its defaults before loading, so values missing from
      // the file do not keep their old values.
      using (UhmrValues snapShot = new UhmrValues(this.SystemTemplatePath, this.InstrumentProperties))
      {
        snapShot.CopyTo(this);
      }
      this.m_toolbox = store;

      // Load sets come before the license check and the settings, which may depend on them.
      this.SetFeatureLoadSets(values); // Keep InstrumentProperties!

      this.CheckLicenses();
      this.GlobalSettings.Deserialize(values, this.Toolbox);
      this.UserRole = UserRole.Expert;
    }

    /// <summary>
    /// This function compares the two elements and produces the difference
    /// to shown to the user.
    /// </summary>
    /// <param name="segmentNumber">This is the position in the queue.</param>
    /// <param name="desired">This indicates what objectives are ask of the derivative.</param>
    /// <param name="items">This contains the storage once generated.</param>
    /// <param name="reset">This indicates which of the compare operations the derivative must reset.</param>
    public override void GetStorageState(int segmentNumber, Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset)
    {
      CultureInfo culture = CultureInfo.InvariantCulture;

      #region Preconditions

      if (segmentNumber != 0) { return; }

      #endregion Preconditions

      if ((desired & Cfr21Entry.Type.Feature) != 0)
      {
        this.ApplyFeatureErrorConditions(items);
      }

      if ((desired & Cfr21Entry.Type.SettingChange) != 0)
      {
        // Changes are measured against the backup, which may be null on the singleton created
        // without a backup.
        GlobalSettings.GetModifications(m_backup.GlobalSettings, items, new SummaryHelper(culture, this.Toolbox), this.View);
      }

      if ((reset & Cfr21Entry.Type.SettingChange) != 0)
      {
        // After a reset the current state becomes the new baseline for the next comparison.
        this.CopyTo(m_backup);
      }
    }

    /// <summary>
    /// This function creates a summary strings to be shown to the user.
    /// </summary>
    /// <param name="segmentNumber">This is the position in the queue.</param>
    /// <param name="builder">This is the instance to append the summary information to it.</param>
    /// <param name="culture">This contains the current user locale information.</param>
    /// <param name="summaryMode">This gets the mode with which the summary is displayed.</param>
    /// <param name="indentionLevel">This is the number of spaces and dashes to prefix the style with.</param>
    public override void Summarize(int segmentNumber, StringBuilder builder, CultureInfo culture, SummaryMode summaryMode, int indentionLevel)
    {
      if (segmentNumber != 0) { return; }
      
      GlobalSettings.Summarize(builder, culture, summaryMode, indentionLevel, this.Toolbox, this.View);
    }
    
    #endregion

    #region InstrumentValues Member 
    /// <summary>
    /// This function lists the relevant information to this instrument.
    /// </summary>
    /// <remarks>Create a new bit mask for the global settings that are relevant.</remarks>
    protected override GlobalSettingsElements RelevantGlobalSettings
    {
      get
      {
        // These are fixed base bits, plus optional bits added only when the matching element is
        // fully visible.
        return (GlobalSettingsElements) (0x0000000000000205 | (((Visible & EditorElements.MassCalibrationInfo) == EditorElements.MassCalibrationInfo) ? 0x00000010 : 0)
                                                            | (((Visible & EditorElements.IsolationInfo) == EditorElements.IsolationInfo) ? 0x00000020 : 0)
                                                            | (((Visible & EditorElements.DetectorMode) == EditorElements.DetectorMode) ? 0x00000040 : 0)
                                                            | 0
                                                            );
      }
    }
    #endregion

    #region Support

    /// <summary>
    /// This function creates a view into the global settings.
    /// </summary>
    /// <returns>The view into the global settings.</returns>
    protected override GlobalSettingsView CreateGlobalSettingsView()
    {
      return new Settings(this, null);
    }
    #endregion
    #region Objects

    /// <summary>
    /// This class is a view into the global settings property grid data.
    /// </summary>
    private class Settings : GlobalSettingsView, IParentNode
    {
      #region Backing Field
      /// <summary>
      /// This contains the backing field for <see cref="Node"/>.
      /// </summary>
      private object m_parentNode;
      #endregion

      #region Constructors
      /// <summary>
      /// This function constructs the <see cref="Settings"/> class.
      /// </summary>
      /// <param name="parent">This is the value with which this view views.</param>
      /// <param name="parentNode">This indicates the parent of this node.</param>
      /// <inheritdoc />
      internal Settings( UhmrValues parent, object parentNode )
        : base( parent )
      {
        m_parentNode = parentNode;
      }
      #endregion
      #region IParentNode
      /// <summary>
      /// This function retrieves what node we're using.
      /// </summary>
      public object Node
      {
        get
        {
          return m_parentNode;
        }
      }
      #endregion
    }
    #endregion
  }
}

using System;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This is the base action for the UHMR nodes and keeps the source and desolvation
  /// voltages within the allowed difference.
  /// </summary>
  internal abstract class UhmrAction : PrometheusAction
  {
    #region Constructors
    /// <summary>
    /// This function constructs the <see cref="UhmrAction"/> class.
    /// </summary>
    /// <param name="toolbox">This is a reference to the toolbox object that exists in the method editor.</param>
    /// <param name="instrumentValues">This contains the instrument values.</param>
    internal UhmrAction( IToolbox toolbox, InstrumentValues instrumentValues )
      : base( toolbox, instrumentValues )
    {
    }

    /// <summary>
    /// This function ensures any new combination of values does not produce invalid voltages
    /// combinations that cannot be turned on prometheus hardware.
    /// </summary>
    /// <param name="keepDesolvation">Flag to keep desolvation voltage.</param>
    private void CheckVoltageDifferences( bool keepDesolvation )
    {
      // A missing source energy counts as zero, so the limit check still runs when no value is
      // set.
      decimal sourceVoltage = this.SourceEnergy ?? 0;
      if(keepDesolvation)
      {
        // The desolvation voltage has been chosen and must remain unchanged.
        if(this.Polarity==InstrumentPolarity.Positive)
        {
          // In positive polarity the source may exceed desolvation by at most 300, for example
          // desolvation -10 allows a source of up to 290.
          if(sourceVoltage-this.DesolvationVoltage>UhmrValues.MaximumSourceVoltageDifferences)
          {
            // The source is clamped so the difference is exactly 300 and the desolvation voltage
            // keeps its value.
            this.SourceEnergy = UhmrValues.MaximumSourceVoltageDifferences+this.DesolvationVoltage;
          }
        }
        else if(sourceVoltage+this.DesolvationVoltage>UhmrValues.MaximumSourceVoltageDifferences)
        {
          // In negative polarity the sum of the two values may not exceed 300, for example
          // desolvation 100 allows a source of up to 200.
          this.SourceEnergy = UhmrValues.MaximumSourceVoltageDifferences-this.DesolvationVoltage;
        }
      }
      else
      {
        // The source voltage change lead to invalid results; fix the desolvation one.
        if(this.Polarity==InstrumentPolarity.Positive)
        {
          if(sourceVoltage-this.DesolvationVoltage>UhmrValues.MaximumSourceVoltageDifferences)
          {
            // The source is rounded to whole volts first, for example a source of 250.5 rounds to
            // 251 and gives a desolvation of -49.
            this.DesolvationVoltage = Math.Round(sourceVoltage,0,MidpointRounding.AwayFromZero)-UhmrValues.MaximumSourceVoltageDifferences;
          }
        }
        else if(sourceVoltage+this.DesolvationVoltage>UhmrValues.MaximumSourceVoltageDifferences)
        {
          // For example, a source of 320 gives a desolvation of -20, which makes the sum exactly
          // 300.
          this.DesolvationVoltage = UhmrValues.MaximumSourceVoltageDifferences-Math.Round(sourceVoltage,0,MidpointRounding.AwayFromZero);
        }
      }
    }
    #endregion

    #region Interface Extensions
    /// <summary>
    ///   Gets or sets the polarity for use in the GUI.
    /// </summary>
    /// <value>The polarity.</value>
    public InstrumentPolarity PolarityGui
    {
      get
      {
        return this.Polarity;
      }

      set
      {
        this.Polarity = value;
        // The desolvation value is kept fixed, so a polarity change can only lower the source
        // energy.
        this.CheckVoltageDifferences( true );
      }
    }

    /// <summary>
    ///   Gets or sets the desolvation voltage in volts
    /// </summary>
    /// <value>The desolvation voltage.</value>
    public decimal DesolvationVoltageGui
    {
      get
      {
        return this.DesolvationVoltage;
      }

      set
      {
        this.DesolvationVoltage = value;
        // The new desolvation value is the one the user chose, so any correction is applied to the
        // source energy.
        this.CheckVoltageDifferences( true );
      }
    }

    /// <summary>
    ///   Gets or sets the source parameters when used in metabolite identification.
    /// </summary>
    /// <value>The source parameters.</value>
    /// <remarks>
    /// This changes the source voltage.
    /// </remarks>
    public decimal? SourceEnergyGui
    {
      get
      {
        return this.SourceEnergy;
      }

      set
      {
        this.SourceEnergy = value;
        // The new source value is the one the user chose, so any correction is applied to the
        // desolvation voltage.
        this.CheckVoltageDifferences( false );
      }
    }

    /// <summary>
    /// This function retrieves or sets the auto maximum inject time.
    /// and translates <see cref="decimal.MinusOne"/> to <see cref="MaxInjectTimeMinimum"/>
    /// </summary>
    public virtual decimal MaxInjectTimeAutoGui
    {
      get
      {
        // The stored value -1 is the marker for the minimum and is shown to the user as the
        // minimum.
        return this.MaxInjectTime == -1m ? this.MaxInjectTimeMinimum : this.MaxInjectTime;
      }

      set
      {
        this.MaxInjectTime = value;
      }
    }

    /// <summary>
    /// This function retrieves or sets the auto maximum inject time
    /// and translates <see cref="decimal.MinusOne"/> to <see cref="MaxInjectTimeMinimum"/>
    /// </summary>
    public virtual decimal MaxInjectTimeAuto
    {
      get
      {
        return base.MaxInjectTime;
      }

      set
      {
        // Setting exactly the minimum, or the 0 of the offered "auto" selection, stores the -1
        // marker, so it round-trips with the GUI getter.
        base.MaxInjectTime = ( value == MaxInjectTimeMinimum || value == 0m ) ? -1m : value;
      }
    }

    /// <summary>
    /// This function retrieves or sets the dynamic exclusion and translates
    /// <see cref="decimal.MinusOne"/> to <see cref="DynamicExclusionMinimum"/>
    /// </summary>
    public virtual decimal DynamicExclusionGui
    {
      get
      {
        return this.DynamicExclusion == -1m ? this.DynamicExclusionMinimum : this.DynamicExclusion;
      }

      set
      {
        this.DynamicExclusion = value;
      }
    }

    /// <summary>
    /// This function retrieves or sets the dynamic exclusion and translates
    /// <see cref="decimal.MinusOne"/> to <see cref="DynamicExclusionMinimum"/>
    /// </summary>
    public override decimal DynamicExclusion
    {
      get
      {
        return base.DynamicExclusion;
      }

      set
      {
        // Setting exactly the minimum stores the -1 marker instead of the number.
        base.DynamicExclusion = ( value == this.DynamicExclusionMinimum ) ? -1m : value;
      }
    }

    /// <summary>
    /// This function retrieves the minimum dynamic exclusion.
    /// </summary>
    public override decimal DynamicExclusionMinimum
    {
      get
      {
        // Retrieve the minimum from instrument.
        return base.InstrumentValues.DynamicExclusionMinimum - base.InstrumentValues.DynamicExclusionEpsilon;
      }
    }

    #endregion
  }
}

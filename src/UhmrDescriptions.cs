using System.Collections.Generic;
using Brimerel.MethodEditor.Generic;

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// List of custom properties.
  /// </summary>
  internal class UhmrPropertyDescriptions : Dictionary<string, string>
  {
    /// <summary>
    /// Scan range property name.
    /// </summary>
    private const string ScanRange = "Scan range in m/z to be used [350 to 80,000].";
    
    /// <summary>
    /// In-source CID property name.
    /// </summary>
    private const string InSourceCID = "Specify an optional in-source CID collision energy (eV) [0.0 to 200.0].";

    /// <summary>
    /// Resolution property name.
    /// </summary>
    private const string Resolution = "Select instrument resolving power at m/z 400.";

    /// <summary>
    /// AGC target fixed property name.
    /// </summary>
    private const string AgcTargetFixed = "This value will be calculated by the instrument if IST Desolvation is used.";
    
    /// <summary>
    /// In-source trapping D value property name.
    /// </summary>
    private const string Desolvation = "Specify an optional in-source trapping (IST) desolvation voltage (V)  [-300 to +300V]";

    /// <summary>
    /// Isolation range property name.
    /// </summary>
    private const string IsolationRange = "Select isolation range in m/z.";

    /// <summary>
    /// Fixed first mass property name.
    /// </summary>
    private const string FixedFirstMass = "Specify the first mass of the data dependent scan.";

    /// <summary>
    /// Collision energy property name.
    /// </summary>
    private const string HcdCe = "Specify absolute HCD collision energies (eV) [1 to 300].";

    /// <summary>
    /// Collision energy normalized property name.
    /// </summary>
    private const string HcdNce = "HCD energies are normalized to m/z 500, z=1. " +
             "A switch to absolute collision energies (CE) [eV] is possible. Enter \"-\" for data dependent SIM scans.";

    /// <summary>
    /// This function constructs the <see cref="UhmrPropertyDescriptions"/> class.
    /// </summary>
    public UhmrPropertyDescriptions()
    {
      // The keys must match the property display names exactly and be unique, because Add throws
      // on a duplicate key.
      this.Add( "Scan range", UhmrPropertyDescriptions.ScanRange );
      this.Add( "In-source CID", UhmrPropertyDescriptions.InSourceCID );
      this.Add( "Resolution", UhmrPropertyDescriptions.Resolution );
      this.Add( "AGC target fixed", UhmrPropertyDescriptions.AgcTargetFixed );
      this.Add( "IST Desolvation", UhmrPropertyDescriptions.Desolvation );
      this.Add( "Isolation range", UhmrPropertyDescriptions.IsolationRange );
      this.Add( "Fixed first mass", UhmrPropertyDescriptions.FixedFirstMass );
      this.Add( "HCD CE", UhmrPropertyDescriptions.HcdCe );
      this.Add( "HCD (N)CE", UhmrPropertyDescriptions.HcdNce );
    }
  }

  /// <summary>
  /// This represents the custom property description class for the Prometheus.
  /// </summary>
  public class UhmrDescriptions : InstrumentDescriptions
  {  
    /// <summary>
    /// List of custom properties.
    /// </summary>
    private static UhmrPropertyDescriptions m_descriptions = new UhmrPropertyDescriptions();
    
    /// <summary>
    /// This function performs localization of the string represented byy the key and the proper culture.
    /// </summary>
    /// <param name="key">This is the key to localize.</param>
    /// <returns>The string (non null) for the key - in the proper culture.</returns>
    public override string Lookup( string key )
    {
      string ret_val;
      // Keys without a custom text here fall back to the base localization.
      if ( !m_descriptions.TryGetValue(key, out ret_val) )
      {
        ret_val = base.Lookup( key );
      }

      return ret_val;    
    }
  }
}

#region Directives

using Brimerel.MethodEditor.Freya.AIF;
using Brimerel.MethodEditor.Freya.FS;
using Brimerel.MethodEditor.Freya.TopN;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.Toolbox;
using System.Collections.Generic;

#endregion

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This provides the tree items for the Prometheus.
  /// </summary>
  internal class UhmrFactory : IFactory
  {
    /// <summary>
    /// This contains the toolbox interface and the backing field for <see cref="Toolbox"/>.
    /// </summary>
    private IToolbox m_toolbox;

    /// <summary>
    /// The design name of the instrument.
    /// </summary>
    public string Name
    {
      get { return UhmrValues.InstrumentName; }
    }

    /// <summary>
    /// This function returns a collection of class instances as derived from the 
    /// <see cref="INodeInfo"/> interface and which will be published in the corresponding toolbox.
    /// </summary>
    /// <returns>A collection of available node infos for the toolbox tree.</returns>
    public IList<INodeInfo> GetNodes()
    {
      IList<INodeInfo> ret_val = new List<INodeInfo>();
      // The cast throws if the toolbox holds instrument values of any type other than UhmrValues.
      UhmrValues settings = (UhmrValues)Toolbox.InstrumentValues;

      // Initial Full Scan
      ret_val.Add(new HiddenTool(new PlainFullscan(this.Toolbox, settings)));
      // Each scan type is added twice, once hidden and once as a UHMR template, and each entry
      // gets its own new instance.
      ret_val.Add(new ToolTemplate(new PlainFullscan(this.Toolbox, settings), PlainFullscan.Templates));

      // Plain AIF Scan
      ret_val.Add( new HiddenTool( new PlainAif( this.Toolbox, settings ) ) );
      ret_val.Add( new ToolTemplate( new PlainAif( this.Toolbox, settings ), PlainAif.Templates ) );

      // TopN Full Scan and TopN MsMs
      ret_val.Add(new HiddenTool(new TopN_Fullscan(this.Toolbox, settings)));
      ret_val.Add(new HiddenTool(new TopN_MsMs(this.Toolbox, settings)));

      TopN_Fullscan tn_fs = new TopN_Fullscan(this.Toolbox, settings);
      TopN_MsMs ds_ms = new TopN_MsMs(this.Toolbox, settings);

      // The full scan and MS/MS nodes used by the template are linked before the template is
      // built; the hidden copies above stay unlinked.
      this.Toolbox.EstablishLink(tn_fs, ds_ms, null);

       // TopN Template
      ToolTemplate tn_template = new ToolTemplate(tn_fs, TopN_Fullscan.Templates );
      ret_val.Add(tn_template);

      return ret_val;
    }

    #region Properties
    /// <summary>
    /// This property gets or sets the toolbox and passes it on to the instrument values.
    /// </summary>
    public IToolbox Toolbox
    {
      get
      {
        return this.m_toolbox;
      }

      set
      {
        this.m_toolbox = value;

        // A null toolbox is stored but not passed on to the instrument values.
        if ( this.Toolbox != null )
        {
          InstrumentValues instrumentValues = (InstrumentValues) this.Toolbox.InstrumentValues;
          // The instrument values need the same toolbox, for example because serialization reads
          // this.Toolbox.
          instrumentValues.Toolbox = this.Toolbox;
        }
      }
    }
    #endregion
  }
}

/*
 * Checks what Host gets from loading the plug-in and what the instrument reports to the editor.
 * The first test covers the shared toolbox, the order of the "UHMR" templates, the TopN child and
 * the hidden tools. The second covers table columns, column texts and limits.
 */
using System.Globalization;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;
using Xunit;

namespace Freya.Tests
{
  public class LoadTests
  {
    [Fact]
    public void HostLoadsThePlugInAndGetsItsToolbox()
    {
      Host host = new Host();

      // The toolbox Host created and gave to the factory is the same instance Values holds, so the
      // editor and the values work on one toolbox.
      Assert.Same(host.Toolbox, host.Values.Toolbox);
      Assert.Equal(new[] { Host.FullMs, Host.Aif, Host.TopN },
        host.Nodes.OfType<ToolTemplate>().Where(t => t.Templates == "UHMR").Select(t => ((PrometheusAction)t.Node).PublicName));
      PrometheusAction topN = (PrometheusAction)host.Template(Host.TopN).Node;
      PrometheusAction child = (PrometheusAction)topN.Children.Single();
      Assert.Equal("Full MS / dd-MS² (TopN) MS² component", child.PublicName);
      Assert.Same(topN, child.Parent);
      // The hidden tools hold all three experiments plus the TopN child, although only the three
      // experiments appear as "UHMR" templates.
      Assert.Equal(new[] { Host.FullMs, Host.Aif, Host.TopN, "Full MS / dd-MS² (TopN) MS² component" },
        host.Nodes.OfType<HiddenTool>().Select(t => ((PrometheusAction)t.Node).PublicName));
    }
  
    [Fact]
    public void InstrumentDescribesItsColumnsAndLimitsToTheEditor()
    {
      Host host = new Host();
      // When both columns are asked for on the mass list, only activation energy is returned. The
      // isolation info keeps activation type.
      Assert.Equal(TableField.ActivationEnergy, host.Values.GetVisibleTableColumns(EditorElements.MassListTable, TableField.ActivationType | TableField.ActivationEnergy));
      Assert.Equal(TableField.ActivationType, host.Values.GetVisibleTableColumns(EditorElements.IsolationInfo, TableField.ActivationType));
      Assert.Equal("CE", host.Values.GetTableColumnText(CultureInfo.InvariantCulture, TableField.ActivationEnergy, TableColumnText.ShortText, "AE"));
      Assert.Equal("Collision Energy", host.Values.GetTableColumnText(CultureInfo.InvariantCulture, TableField.ActivationEnergy, TableColumnText.ToolTip, "AE"));
      // For the full text of activation type the call returns null instead of the default "Type"
      // passed in.
      Assert.Null(host.Values.GetTableColumnText(CultureInfo.InvariantCulture, TableField.ActivationType, TableColumnText.FullText, "Type"));
      Assert.Equal(300m, host.Values.GetCollisionEnergyMaximum(CollisionEnergyMode.Absolute));
      Assert.Equal(79995m, host.Values.MassRangeMinimumCutOff);
      Assert.Equal("Exactive Series Mass Spectrometer", host.Values.InstrumentNameUi);
    }
  }
}

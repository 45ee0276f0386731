using System.Linq;
using Brimerel.MethodEditor.Generic;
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

      Assert.Same(host.Toolbox, host.Values.Toolbox);
      Assert.Equal(new[] { Host.FullMs, Host.Aif, Host.TopN },
        host.Nodes.OfType<ToolTemplate>().Where(t => t.Templates == "UHMR").Select(t => ((PrometheusAction)t.Node).PublicName));
      PrometheusAction topN = (PrometheusAction)host.Template(Host.TopN).Node;
      PrometheusAction child = (PrometheusAction)topN.Children.Single();
      Assert.Equal("Full MS / dd-MS² (TopN) MS² component", child.PublicName);
      Assert.Same(topN, child.Parent);
      Assert.Equal(new[] { Host.FullMs, Host.Aif, Host.TopN, "Full MS / dd-MS² (TopN) MS² component" },
        host.Nodes.OfType<HiddenTool>().Select(t => ((PrometheusAction)t.Node).PublicName));
    }
  }
}

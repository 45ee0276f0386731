/*
 * Checks the lines TextReporter writes for experiments added through Host. Each line has the form
 * "group: name = value", and the groups follow a fixed order. A TopN report goes on into its
 * child's groups and stops at the full scan when the child is gone. Whether the AGC target line
 * appears depends on another setting. The last test checks where grid descriptions come from.
 */
using System.ComponentModel;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Xunit;

namespace Freya.Tests
{
  public class ReportTests
  {
    private static string[] Report(PrometheusAction node)
    {
      TextReporter reporter = new TextReporter();
      reporter.Report(node);
      return reporter.Lines.ToArray();
    }

    [Fact]
    public void FullScanReportListsItsGroupsInOrder()
    {
      Host host = new Host();
      PrometheusAction node = host.Add(Host.FullMs);
      Assert.Equal(new[]
      {
        "General: Runtime = 0-5 min", "General: Polarity = Positive",
        "Desolvation / Fragmentation: In-source CID = Off", "Desolvation / Fragmentation: IST Desolvation = -10",
        "Full MS / SIM: Microscans = 1", "Full MS / SIM: Resolution = 50,000", "Full MS / SIM: AGC target = 1e6",
        "Full MS / SIM: Maximum IT = 200 ms", "Full MS / SIM: Scan range = 2000-10000 m/z", "Full MS / SIM: Isolation range = Off"
      }, Report(node));
    }

    [Fact]
    public void TopNReportIncludesItsChildAndLeavesTheFixedAgcTargetOut()
    {
      Host host = new Host();
      PrometheusAction node = host.Add(Host.TopN);
      // Sets a value on the child so the test can show that the child's edited value appears in
      // the parent's report.
      Grid.Set(Grid.View((PrometheusAction)node.Children[0]), "Charge exclusion", "1, 3");
      string[] lines = Report(node);

      // With the template defaults the TopN report leaves out the AGC target line. Once IST
      // Desolvation is set to 0 (the Full MS default is -10), the line appears.
      Assert.DoesNotContain("Full MS / SIM: AGC target = 1e6", lines);
      Assert.Contains("General: Default charge state = 10", lines);
      Assert.Contains("dd-MS² / dd-SIM: Loop count = 5", lines);
      Assert.Contains("dd-MS² / dd-SIM: HCD (N)CE = 30.0 eV", lines);
      Assert.Contains("dd Settings: Intensity threshold = auto", lines);
      Assert.Contains("dd Settings: Minimum AGC target = 1.00e+06", lines);
      Assert.Contains("dd Settings: Charge exclusion = 1, 3", lines);

      Grid.Set(Grid.View(node), "IST Desolvation", "0");
      Assert.Contains("Full MS / SIM: AGC target = 1e6", Report(node));
    }

    [Fact]
    public void TopNReportWithoutItsChildStopsAtTheFullScan()
    {
      Host host = new Host();
      PrometheusAction node = host.Add(Host.TopN);
      // Without a child, the report ends at the full scan's last line and has no dd groups.
      node.Children.Clear();
      string[] lines = Report(node);
      Assert.Equal("Full MS / SIM: Isolation range = Off", lines.Last());
      Assert.DoesNotContain(lines, l => l.StartsWith("dd"));
    }

    [Fact]
    public void GridDescriptionsComeFromThePlugInWithTheKeyAsFallback()
    {
      Host host = new Host();
      object view = Grid.View(host.Add(Host.FullMs));
      Assert.Equal("Scan range in m/z to be used [350 to 80,000].", Grid.Property(view, "Scan range").Description);
      // Polarity has no description from the plug-in, so its key is shown.
      Assert.Equal("Polarity", Grid.Property(view, "Polarity").Description);
    }
  }
}

/*
 * Drives experiments of a fresh Host through the property grid as a user would. Each test adds a
 * template and takes the view of the node or of its Top-N child. It sets rows by their display
 * names, then checks both the shown text and the node's properties. The tests cover defaults and
 * limits, the coupling of the two source voltages, what a Top-N child takes from its parent, which
 * rows show for a given state or role, and how numbers are read with units. A refused edit is
 * expected to throw and leave the shown value as it was.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Xunit;

namespace Freya.Tests
{
  public class EditingTests
  {
    [Theory]
    [InlineData(Host.FullMs)]
    [InlineData(Host.Aif)]
    [InlineData(Host.TopN)]
    public void NewExperimentShowsItsDefaultsAndKeepsItsLimitsInTheGrid(string template)
    {
      Host host = new Host();
      PrometheusAction node = host.Add(template);
      object view = Grid.View(node);

      // All three templates are expected to start from the same shown defaults, so one set of
      // texts serves every theory case.
      Assert.Equal("50,000", Grid.Get(view, "Resolution"));
      Assert.Equal("1e6", Grid.Get(view, "AGC target"));
      Assert.Equal("200 ms", Grid.Get(view, "Maximum IT"));
      Assert.Equal("2000-10000 m/z", Grid.Get(view, "Scan range"));
      Assert.Equal("Off", Grid.Get(view, "Isolation range"));
      Assert.StartsWith("0-5", Grid.Get(view, "Runtime"));

      // The stored values differ from the entered text, 280000 for a shown 200,000 and 20 for 80
      // microscans, so the test checks the node and not the grid.
      Grid.Set(view, "Microscans", "80");
      Grid.Set(view, "Resolution", "200,000");
      Assert.Equal(280000, node.Resolution);
      Assert.Equal(20, node.Microscans);

      // The test reads MaxInjectTimeAuto by reflection. Both "auto" and the converter's first
      // standard value are expected to store -1 there.
      Grid.Set(view, "Maximum IT", "auto");
      Assert.Equal(-1m, node.GetType().GetProperty("MaxInjectTimeAuto").GetValue(node));
      Assert.Equal("auto", Grid.Get(view, "Maximum IT"));
      PropertyDescriptor maxIt = Grid.Property(view, "Maximum IT");
      maxIt.SetValue(view, maxIt.Converter.GetStandardValues().Cast<object>().First());
      Assert.Equal(-1m, node.GetType().GetProperty("MaxInjectTimeAuto").GetValue(node));

      // A scan range below the limit is refused, and the shown range stays unchanged.
      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "Scan range", "100-500"));
      Assert.Equal("2000-10000 m/z", Grid.Get(view, "Scan range"));
      Grid.Set(view, "Isolation range", "600-900");
      Assert.Equal(900m, node.IsolationRange.End);
    }

    /// <summary>
    /// Each case sets polarity, desolvation and source energy, then edits one row. The two expected
    /// columns state which voltage gives way to keep both within 300 V. For example, positive -150
    /// with CID 160.5 expects desolvation -139.
    /// </summary>
    [Theory]
    [InlineData("Positive", "-150", "0", "In-source CID", "160.5", 160.5, -139)]
    [InlineData("Negative", "150", "0", "In-source CID", "170", 170, 130)]
    [InlineData("Positive", "0", "200", "IST Desolvation", "-150", 150, -150)]
    [InlineData("Negative", "0", "200", "IST Desolvation", "150", 150, 150)]
    [InlineData("Positive", "150", "200", "Polarity", "Negative", 150, 150)]
    [InlineData("Positive", "-50", "0", "In-source CID", "200", 200, -50)]
    public void VoltagesStayWithin300VOfEachOther(string polarity, string desolvation, string sourceEnergy, string edited, string text, decimal source, decimal expectedDesolvation)
    {
      Host host = new Host();
      PrometheusAction node = host.Add(Host.FullMs);
      object view = Grid.View(node);
      Grid.Set(view, "Polarity", polarity);
      Grid.Set(view, "IST Desolvation", desolvation);
      Grid.Set(view, "In-source CID", sourceEnergy);

      Grid.Set(view, edited, text);

      Assert.Equal(source, node.SourceEnergy);
      Assert.Equal(expectedDesolvation, node.DesolvationVoltage);
    }

    [Fact]
    public void TopNChildFollowsItsFullScanAndKeepsItsLimits()
    {
      Host host = new Host();
      PrometheusAction topN = host.Add(Host.TopN);
      PrometheusAction child = (PrometheusAction)topN.Children.Single();
      object view = Grid.View(topN), childView = Grid.View(child);
      Assert.Same(topN, child.Parent);
      Assert.Equal("5", Grid.Get(childView, "Loop count"));
      Assert.Equal("―", Grid.Get(childView, "Apex trigger"));
      // The tree description is Top followed by the loop count, as Top5 here and Top1 later show.
      Assert.Equal("Top5", topN.Get(DescriptionType.Tree));

      // Polarity and both source voltages set on the parent's view are expected to reach the
      // child.
      Grid.Set(view, "Polarity", "Negative");
      Grid.Set(view, "IST Desolvation", "40");
      Grid.Set(view, "In-source CID", "15");
      Assert.Equal(InstrumentPolarity.Negative, child.Polarity);
      Assert.Equal(40m, child.DesolvationVoltage);
      Assert.Equal(15m, child.SourceEnergy);

      // The grid refuses a window of 150, but setting the range end directly clamps it into 0.4 to
      // 100 instead of throwing.
      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(childView, "Isolation window", "150"));
      child.IsolationRange.End = 150m;
      Assert.Equal(100m, child.IsolationRange.End);
      child.IsolationRange.End = 0.1m;
      Assert.Equal(0.4m, child.IsolationRange.End);

      Grid.Set(childView, "Loop count", "1");
      Assert.Equal("Top1", topN.Get(DescriptionType.Tree));
      // "auto" gives an LC holdoff ending at 0, and a range such as "2-4 s" ends at 4.
      Grid.Set(childView, "Apex trigger", "auto");
      Assert.Equal(0m, child.LcHoldoff.End);
      Grid.Set(childView, "Apex trigger", "2-4 s");
      Assert.Equal(4m, child.LcHoldoff.End);
    }

    /// <summary>The names of the view's properties that the grid shows.</summary>
    private static string[] Shown(object view)
    {
      // Only properties the view marks browsable at this moment count as shown. The tests compare
      // property names, not display names.
      return TypeDescriptor.GetProperties(view, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
    }

    [Fact]
    public void GridShowsRowsOnlyWhileTheirConditionHolds()
    {
      Host host = new Host();
      PrometheusAction fullScan = host.Add(Host.FullMs), aif = host.Add(Host.Aif), topN = host.Add(Host.TopN);
      object view = Grid.View(fullScan), aifView = Grid.View(aif), childView = Grid.View((PrometheusAction)topN.Children.Single());

      // Turning desolvation off swaps AgcTarget for AgcTargetFixed while the AGC text stays 1e6.
      // Microscans appears only once it is set to 2.
      Assert.Contains("AgcTarget", Shown(view));
      Assert.DoesNotContain("AgcTargetFixed", Shown(view));
      Assert.DoesNotContain("Microscans", Shown(view));
      Grid.Set(view, "IST Desolvation", "Off");
      Assert.Contains("AgcTargetFixed", Shown(view));
      Assert.DoesNotContain("AgcTarget", Shown(view));
      Assert.Equal("1e6", Grid.Get(view, "AGC target"));
      Grid.Set(view, "Microscans", "2");
      Assert.Contains("Microscans", Shown(view));

      // For AIF a nonzero desolvation keeps AgcTarget, and zero swaps it for AgcTargetFixed.
      Assert.Equal(new[] { "AgcTarget" }, Shown(aifView).Where(n => n.StartsWith("AgcTarget")));
      Grid.Set(aifView, "IST Desolvation", "20");
      Assert.Contains("AgcTarget", Shown(aifView));
      Grid.Set(aifView, "IST Desolvation", "0");
      Assert.Equal(new[] { "AgcTargetFixed" }, Shown(aifView).Where(n => n.StartsWith("AgcTarget")));

      // These child rows are expected to be hidden for the default role and all shown for
      // Engineer. Microscans on AIF appears only for Admin.
      string[] engineerRows = { "SourceEnergy", "Desolvation", "MicroscansMsMs", "IsolationOffsetMsMs" };
      Grid.Set(Grid.View(topN), "IST Desolvation", "10");
      Assert.Empty(Shown(childView).Intersect(engineerRows));
      Assert.DoesNotContain("PickOtherIfIdle", Shown(childView));
      // PickOtherIfIdle shows only while inclusion is on.
      Grid.Set(childView, "Inclusion", "on");
      Assert.Contains("PickOtherIfIdle", Shown(childView));

      host.Values.UserRole = UserRole.Engineer;
      Assert.Equal(engineerRows, engineerRows.Intersect(Shown(childView)));
      Assert.DoesNotContain("Microscans", Shown(aifView));
      host.Values.UserRole = UserRole.Admin;
      Assert.Contains("Microscans", Shown(aifView));
    }

    [Fact]
    public void GridReadsNumbersByTheirNamesUnitsAndLimits()
    {
      Host host = new Host();
      PrometheusAction node = host.Add(Host.FullMs), child = (PrometheusAction)host.Add(Host.TopN).Children.Single();
      object view = Grid.View(node), childView = Grid.View(child);

      // A zero source energy shows as Off. An empty desolvation entry restores 10, while "Off"
      // stores 0.
      Assert.Equal("Off", Grid.Get(view, "In-source CID"));
      Grid.Set(view, "In-source CID", "12.5");
      Assert.Equal(12.5m, node.SourceEnergy);
      // 0.5 s is read in milliseconds as 500, and an empty entry shows maximum IT as auto.
      Grid.Set(view, "Maximum IT", "0.5 s");
      Assert.Equal(500m, node.MaxInjectTime);
      Grid.Set(view, "Maximum IT", "");
      Assert.Equal("auto", Grid.Get(view, "Maximum IT"));
      // The resolution row offers eight standard values, and the entered 100,000 is stored as
      // 140000.
      Assert.Equal(8, Grid.Property(view, "Resolution").Converter.GetStandardValues().Count);
      Grid.Set(view, "Resolution", "100,000");
      Assert.Equal(140000, node.Resolution);
      Grid.Set(view, "IST Desolvation", "Off");
      Assert.Equal(0m, node.DesolvationVoltage);
      Grid.Set(view, "IST Desolvation", "");
      Assert.Equal(10m, node.DesolvationVoltage);

      Assert.Equal("―", Grid.Get(childView, "Inclusion"));
      Assert.Equal("―", Grid.Get(childView, "Dynamic exclusion"));
      Assert.Equal("1.00e+06", Grid.Get(childView, "Minimum AGC target"));
      Grid.Set(childView, "Minimum AGC target", "2.50e+04");
      Assert.Equal("2.50e+04", Grid.Get(childView, "Minimum AGC target"));

      // Each tuple is a view, a row and a refused text. The shown text is read first, so the loop
      // can prove that a throwing Set left it unchanged.
      foreach (var refused in new[] { (view, "In-source CID", "500"), (view, "Maximum IT", "2 s"), (view, "Maximum IT", "100 h"), (view, "Resolution", "12345"),
        (view, "AGC target", "7"), (view, "IST Desolvation", "400"), (childView, "Fixed first mass", "5000"), (childView, "Underfill ratio", "80"),
        (childView, "Loop count", "11"), (childView, "Minimum AGC target", "5"), (childView, "Dynamic exclusion", "99999") })
      {
        string before = Grid.Get(refused.Item1, refused.Item2);
        Assert.ThrowsAny<Exception>(() => Grid.Set(refused.Item1, refused.Item2, refused.Item3));
        Assert.Equal(before, Grid.Get(refused.Item1, refused.Item2));
      }
    }
  }
}

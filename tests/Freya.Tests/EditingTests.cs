using System;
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

      Assert.Equal("50000", Grid.Get(view, "Resolution"));
      Assert.Equal("1000000", Grid.Get(view, "AGC target"));
      Assert.Equal("200", Grid.Get(view, "Maximum IT"));
      Assert.Equal("2000-10000 m/z", Grid.Get(view, "Scan range"));
      Assert.Equal("Off", Grid.Get(view, "Isolation range"));
      Assert.StartsWith("0-5", Grid.Get(view, "Runtime"));

      Grid.Set(view, "Microscans", "80");
      Grid.Set(view, "Resolution", "200000");
      Assert.Equal(280000, node.Resolution);
      Assert.Equal(20, node.Microscans);

      string minimum = Grid.Property(view, "Maximum IT").Converter.ConvertToInvariantString(node.MaxInjectTimeMinimum);
      Grid.Set(view, "Maximum IT", minimum);
      Assert.Equal(-1m, node.GetType().GetProperty("MaxInjectTimeAuto").GetValue(node));
      Assert.Equal(minimum, Grid.Get(view, "Maximum IT"));

      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "Scan range", "100-500"));
      Assert.Equal("2000-10000 m/z", Grid.Get(view, "Scan range"));
      Grid.Set(view, "Isolation range", "600-900");
      Assert.Equal(900m, node.IsolationRange.End);
    }

    [Theory]
    [InlineData("Positive", "-60", "In-source CID", "250.5", 250.5, -49)]
    [InlineData("Negative", "100", "In-source CID", "220", 220, 80)]
    [InlineData("Positive", "0", "IST Desolvation", "-150", 150, -150)]
    [InlineData("Negative", "0", "IST Desolvation", "150", 150, 150)]
    [InlineData("Positive", "150", "Polarity", "Negative", 150, 150)]
    [InlineData("Positive", "-50", "In-source CID", "200", 200, -50)]
    public void VoltagesStayWithin300VOfEachOther(string polarity, string desolvation, string edited, string text, decimal source, decimal expectedDesolvation)
    {
      Host host = new Host();
      PrometheusAction node = host.Add(Host.FullMs);
      object view = Grid.View(node);
      Grid.Set(view, "Polarity", polarity);
      Grid.Set(view, "IST Desolvation", desolvation);
      Grid.Set(view, "In-source CID", "200");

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
      Assert.Equal("Top5", topN.Get(DescriptionType.Tree));

      Grid.Set(view, "Polarity", "Negative");
      Grid.Set(view, "IST Desolvation", "40");
      Grid.Set(view, "In-source CID", "15");
      Assert.Equal(InstrumentPolarity.Negative, child.Polarity);
      Assert.Equal(40m, child.DesolvationVoltage);
      Assert.Equal(15m, child.SourceEnergy);

      Grid.Set(childView, "Isolation window", "150");
      Assert.Equal(100m, child.IsolationRange.End);
      Grid.Set(childView, "Isolation window", "0.1");
      Assert.Equal(0.4m, child.IsolationRange.End);

      Grid.Set(childView, "Loop count", "1");
      Assert.Equal("Top1", topN.Get(DescriptionType.Tree));
      Grid.Set(childView, "Apex trigger", "auto");
      Assert.Equal(0m, child.LcHoldoff.End);
      Grid.Set(childView, "Apex trigger", "2-4 s");
      Assert.Equal(4m, child.LcHoldoff.End);
    }
  }
}

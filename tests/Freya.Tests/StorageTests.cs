/*
 * Saves a method to a temporary file, can change the saved XML, and opens it into a new Host.
 * Values, the parent link and the tree description survive the round trip. An empty HCD list is
 * written as "0" and opens empty. Values in the file are clamped or taken from the parent when
 * opened, and an unknown experiment element is refused. Shown turns a node's browsable properties
 * into invariant strings keyed by property name, so comparing Shown results compares what the grid
 * shows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Xunit;

namespace Freya.Tests
{
  public class StorageTests
  {
    private static Dictionary<string, string> Shown(PrometheusAction node)
    {
      object view = Grid.View(node);
      // ToDictionary throws if two browsable properties share a name.
      return TypeDescriptor.GetProperties(view).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable)
        .ToDictionary(p => p.Name, p => p.Converter.ConvertToInvariantString(p.GetValue(view)));
    }

    /// <summary>
    /// edit runs between Save and Open, so a test can check the written XML, change it, or both.
    /// </summary>
    private static Host SaveAndOpen(Host host, System.Action<XmlDocument> edit = null)
    {
      string path = Path.GetTempFileName();
      host.Method.Save(path);
      if (edit != null)
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        edit(doc);
        doc.Save(path);
      }
      Host opened = new Host();
      opened.Method.Open(path);
      File.Delete(path);
      return opened;
    }

    [Fact]
    public void EachExperimentKindIsSavedAndOpenedWithItsValues()
    {
      Host host = new Host();
      object fullMs = Grid.View(host.Add(Host.FullMs)), aif = Grid.View(host.Add(Host.Aif));
      PrometheusAction topN = host.Add(Host.TopN);
      // Each experiment kind and the TopN child get values that differ from their defaults, so the
      // round trip compares real edits. The HCD CE value is given with its unit.
      Grid.Set(fullMs, "Scan range", "400-4000");
      Grid.Set(fullMs, "In-source CID", "12.5");
      Grid.Set(aif, "HCD CE", "20 eV");
      Grid.Set(aif, "Isolation range", "600-900");
      Grid.Set(aif, "Polarity", "Negative");
      Grid.Set(Grid.View(topN), "Maximum IT", "100");
      object childView = Grid.View((PrometheusAction)topN.Children[0]);
      Grid.Set(childView, "Loop count", "3");
      Grid.Set(childView, "HCD (N)CE", "35");
      Grid.Set(childView, "Isolation window", "12");
      Grid.Set(childView, "Charge exclusion", "1, 2");

      Host opened = SaveAndOpen(host);

      Assert.Equal(3, opened.Method.Experiments.Count);
      IEnumerable<PrometheusAction> before = host.Method.AllNodes(), after = opened.Method.AllNodes();
      // AllNodes includes the child, so each node's shown values are compared in order.
      Assert.Equal(before.Select(Shown), after.Select(Shown));
      PrometheusAction openedTopN = opened.Method.Experiments[2];
      // After opening, the child's Parent points to the opened TopN.
      Assert.Same(openedTopN, ((PrometheusAction)openedTopN.Children.Single()).Parent);
      // "Top3" comes from the loop count of 3 set on the child above.
      Assert.Equal("Top3", openedTopN.Get(Brimerel.MethodEditor.Link.DescriptionType.Tree));
    }

    [Fact]
    public void EmptyHcdListsAreWrittenAsOneZeroAndOpenEmpty()
    {
      Host host = new Host();
      PrometheusAction aif = host.Add(Host.Aif), topN = host.Add(Host.TopN);
      // An empty list with Absolute type on AIF, and "Off" on the child, both give empty HCD
      // lists. On opening, the Absolute type is kept.
      aif.HcdEnergies = new CollisionEnergies(new decimal[0], CollisionEnergies.EnergyType.Absolute);
      Grid.Set(Grid.View((PrometheusAction)topN.Children[0]), "HCD (N)CE", "Off");

      Host opened = SaveAndOpen(host, doc =>
      {
        Assert.Equal("0", doc.SelectSingleNode("//Aif.1/Fragmentation_HCD").InnerText);
        Assert.Equal("0", doc.SelectSingleNode("//TopN_MsMs.1/Fragmentation_HCD").InnerText);
      });

      Assert.Equal(0, opened.Method.Experiments[0].HcdEnergies.Count);
      Assert.Equal(CollisionEnergies.EnergyType.Absolute, opened.Method.Experiments[0].HcdEnergies.Type);
      Assert.Equal(0, ((PrometheusAction)opened.Method.Experiments[1].Children[0]).HcdEnergies.Count);
    }

    [Fact]
    public void OpeningClampsAndRelinksValuesFromTheFile()
    {
      Host host = new Host();
      host.Add(Host.FullMs);
      host.Add(Host.TopN);

      Host opened = SaveAndOpen(host, doc =>
      {
        // The file is changed to Microscans 80, an added SourceEnergy of 250, TopN Polarity "1"
        // and a child isolation range of 7 to 33. Opening gives 20, 200, Negative on the child,
        // and a range of 0 to 33.
        doc.SelectSingleNode("//Fullscan.1/Resolution").InnerText = "280000";
        doc.SelectSingleNode("//Fullscan.1/Microscans").InnerText = "80";
        doc.SelectSingleNode("//Fullscan.1").AppendChild(doc.CreateElement("SourceEnergy")).InnerText = "250";
        doc.SelectSingleNode("//TopN.1/Polarity").InnerText = "1";
        doc.SelectSingleNode("//TopN_MsMs.1/Isolation_low").InnerText = "7";
        doc.SelectSingleNode("//TopN_MsMs.1/Isolation_high").InnerText = "33";
      });

      PrometheusAction fullMs = opened.Method.Experiments[0], child = (PrometheusAction)opened.Method.Experiments[1].Children.Single();
      Assert.Equal(200m, fullMs.SourceEnergy);
      Assert.Equal(20, fullMs.Microscans);
      Assert.Equal(InstrumentPolarity.Negative, child.Polarity);
      Assert.Equal(0m, child.IsolationRange.Start);
      Assert.Equal(33m, child.IsolationRange.End);
    }

    [Fact]
    public void FileNamingAnUnknownExperimentIsRefused()
    {
      Host host = new Host();
      host.Add(Host.FullMs);
      // Replaces the first experiment with an element named "Unknown.1". Open throws
      // InvalidDataException, and the message names that element.
      InvalidDataException error = Assert.Throws<InvalidDataException>(() => SaveAndOpen(host, doc =>
      {
        XmlNode experiments = doc.SelectSingleNode("//Experiments");
        experiments.ReplaceChild(doc.CreateElement("Unknown.1"), experiments.FirstChild);
      }));
      Assert.Contains("Unknown.1", error.Message);
    }
  }
}

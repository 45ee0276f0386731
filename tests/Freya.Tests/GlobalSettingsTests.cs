/*
 * Checks the instrument's global settings that UhmrValues holds for segment 0: editing them
 * through the property view, the change entries GetStorageState reports, storing and reopening
 * them, and the summary text. Changes reads Feature and SettingChange entries. Passing a kind as
 * its reset argument makes the current values the new baseline for that kind. Reopen writes a
 * stored dictionary into XML and loads it into a fresh host in two steps, prepare then set.
 * Segment 1 has no global settings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Brimerel.MethodEditor.Freya;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Xunit;

namespace Freya.Tests
{
  public class GlobalSettingsTests
  {
    /// <summary>
    /// With the default reset of None the call only reads. Passing SettingChange still returns the
    /// entries, and later calls no longer report those changes.
    /// </summary>
    private static List<Cfr21Entry> Changes(UhmrValues values, Cfr21Entry.Type reset = Cfr21Entry.Type.None)
    {
      List<Cfr21Entry> items = new List<Cfr21Entry>();
      values.GetStorageState(0, Cfr21Entry.Type.Feature | Cfr21Entry.Type.SettingChange, items, reset);
      return items;
    }

    private static UhmrValues Reopen(ISerializationDictionary stored)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement settings = doc.CreateElement("GlobalSettings");
      // The explicit cast throws InvalidCastException for any ISerializationDictionary that is not
      // a SerializationDictionary.
      new SerializeToolbox().Serialize(settings, ((SerializationDictionary)stored).Items);
      Host host = new Host();
      // SetSegmentSettingsPrepare turns the XML child nodes into the form SetSegmentSettings
      // takes, so the two calls run in this order.
      host.Values.SetSegmentSettings(0, host.Values.SetSegmentSettingsPrepare(settings.ChildNodes.Cast<XmlNode>().ToList()));
      return host.Values;
    }

    [Fact]
    public void SettingsAreEditedSavedOpenedListedAndSummarized()
    {
      Host host = new Host();
      object view = host.Values.GetSegmentSettingsUi(0, null);
      Assert.Equal("30.0", Grid.Get(view, "Chrom. peak width (FWHM)"));
      // Sets the defaults as the baseline, so the Single() below sees only the edit from 30.0 to
      // 20.
      Changes(host.Values, Cfr21Entry.Type.SettingChange);

      Grid.Set(view, "Chrom. peak width (FWHM)", "20");
      Cfr21Entry change = Changes(host.Values).Single();
      Assert.Equal(Cfr21Entry.Type.SettingChange, change.Kind);
      Assert.Equal("20", change.NewValue);

      UhmrValues opened = Reopen(host.Values.GetSegmentSettings(0));
      Assert.Equal(20m, opened.GlobalSettings.ChromPeakWidth);
      Assert.Equal(UserRole.Expert, opened.UserRole);
      StringBuilder summary = new StringBuilder();
      opened.Summarize(0, summary, CultureInfo.InvariantCulture, SummaryMode.Standard, 2);
      // The expected line begins with two spaces and ends in the unit "s".
      Assert.Equal("  Chrom. peak width (FWHM): 20 s", summary.ToString().TrimEnd());
    }

    [Fact]
    public void ResetMakesTheCurrentValuesTheBaseline()
    {
      Host host = new Host();
      host.Values.GlobalSettings.ChromPeakWidth = 12;
      Assert.NotEmpty(Changes(host.Values, Cfr21Entry.Type.SettingChange));
      Assert.Empty(Changes(host.Values));
    }

    [Fact]
    public void FeatureLoadSetsAreNeverLicensed()
    {
      Host host = new Host();
      host.Values.FeatureLoadSets.Add("UHMR Extended Mass Range");
      UhmrValues opened = Reopen(host.Values.GetSegmentSettings(0));
      Assert.Equal(new[] { "UHMR Extended Mass Range" }, opened.FeatureLoadSets);
      // The feature entry is still reported after a SettingChange reset, and again on the next
      // plain call, so a reset of SettingChange leaves Feature entries in place.
      Cfr21Entry error = Changes(opened, Cfr21Entry.Type.SettingChange).Single(e => e.Kind == Cfr21Entry.Type.Feature);
      Assert.Equal("UHMR Extended Mass Range", error.Name);
      Assert.Single(Changes(opened), e => e.Kind == Cfr21Entry.Type.Feature);
    }

    [Fact]
    public void OnlySegmentZeroHasGlobalSettings()
    {
      Host host = new Host();
      Assert.Null(host.Values.GetSegmentSettings(1));
      // Settings given for segment 1 are ignored: the peak width stays at its default of 30 and
      // the summary stays empty.
      host.Values.SetSegmentSettings(1, new SerializationDictionary(new[] { new SerializationObject("ChromPeakWidth", "5") }));
      Assert.Equal(30m, host.Values.GlobalSettings.ChromPeakWidth);
      StringBuilder summary = new StringBuilder();
      host.Values.Summarize(1, summary, CultureInfo.InvariantCulture, SummaryMode.Standard, 0);
      Assert.Equal("", summary.ToString());
    }
  }
}

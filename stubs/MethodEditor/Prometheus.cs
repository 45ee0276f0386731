// Stand-in for the host's libraries Brimerel.Prometheus (images), Brimerel.Prometheus.Data (instrument
// types) and the namespaces that the plug-in imports without using anything from them.
using System.Drawing;

namespace Brimerel.Prometheus
{
  /// <summary>The images of the experiments: blank placeholder bitmaps, a new one on each read.</summary>
  public static class Resources
  {
    /// <summary>The Full MS image.</summary>
    public static Image MethodFullMs { get { return Blank(Color.LightSteelBlue); } }
    /// <summary>The AIF image.</summary>
    public static Image MethodAif { get { return Blank(Color.LightGreen); } }
    /// <summary>The TopN image for one loop.</summary>
    public static Image MethodTopN { get { return Blank(Color.Khaki); } }
    /// <summary>The TopN image for several loops.</summary>
    public static Image MethodTopNs { get { return Blank(Color.Orange); } }

    private static Image Blank(Color color)
    {
      Bitmap ret_val = new Bitmap(96, 32);
      using (Graphics g = Graphics.FromImage(ret_val)) g.Clear(color);
      return ret_val;
    }
  }
}

namespace Brimerel.Prometheus.Data
{
  /// <summary>The properties of the connected instrument.</summary>
  public class InstrumentProperties
  {
  }

  /// <summary>The instrument types.</summary>
  public enum InstrumentType
  {
    /// <summary>The Exactive series.</summary>
    Exactive
  }

  /// <summary>Names of the instrument types.</summary>
  public static class SpecificInstrument
  {
    /// <summary>The name of the instrument type for the user.</summary>
    public static string GetName(InstrumentType type) { return type + " Series Mass Spectrometer"; }
  }
}

namespace Brimerel.Prometheus.Equality
{
  /// <summary>Anchor of the namespace, from which the plug-in uses nothing.</summary>
  public static class EqualityNamespace
  {
  }
}

namespace Brimerel.Componentized.Infrastructure.Factory
{
  /// <summary>Anchor of the namespace, from which the plug-in uses nothing.</summary>
  public static class FactoryNamespace
  {
  }
}

namespace Brimerel.Generics.HelperElements
{
  /// <summary>Anchor of the namespace, from which the plug-in uses nothing.</summary>
  public static class HelperElementsNamespace
  {
  }
}

namespace Brimerel.Generics.Metadata.Patterns
{
  /// <summary>Anchor of the namespace, from which the plug-in uses nothing.</summary>
  public static class PatternsNamespace
  {
  }
}

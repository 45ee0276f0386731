using System.Globalization;
using System.Resources;

namespace ME.Uhmr.Extensions
{
  /// <summary>
  /// This is the string table of the UHMR plug-in, shipped as the embedded resource
  /// ME.Uhmr.Extensions.Resources.resources.
  /// </summary>
  public static class Resources
  {
    /// <summary>
    /// This contains the resource manager of the string table.
    /// </summary>
    private static readonly ResourceManager m_resourceManager = new ResourceManager("ME.Uhmr.Extensions.Resources", typeof(Resources).Assembly);

    /// <summary>
    /// This function retrieves the text of the key in the current user interface culture.
    /// </summary>
    /// <param name="key">This is the key of the text.</param>
    /// <returns>The text, or null if the table has no such key.</returns>
    public static string GetString(string key)
    {
      return m_resourceManager.GetString(key, CultureInfo.CurrentUICulture);
    }
  }
}

using System;

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This attribute is used for the UHMR experiments.
  /// </summary>
  public class UhmrExperimentAttribute : Attribute
  {
    /// <summary>
    /// This function constructs the <see cref="UhmrExperimentAttribute"/> class.
    /// </summary>
    public UhmrExperimentAttribute()
    {
    }
  }
}

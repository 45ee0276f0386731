using System.Collections.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Management;


/*******************************************************************************
 * 
 * SECTION:	Prometheus Method Editor Factories for the various Prometheus nodes.
 * 
 ******************************************************************************/
namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This is the definitive location to obtain the Method Editor factories 
  /// available for this instrument's features.
  /// </summary>
  public class Factories : IFactoryProvider
  {
    /// <summary>
    /// This function constructs the <see cref="Factories"/> class.
    /// </summary>
    private Factories()
    {
    }
    /// <summary>
    /// This function creates a new instance of the <see cref="Factories"/> class.
    /// </summary>
    /// <returns>An IFactoryProvider set contain the items defined in the factory property.</returns>
    public static List<IFactoryProvider> Get()
    {
      // A new list is built on every call, so callers may change it without affecting other
      // callers.
      List<IFactoryProvider> ret_val = new List<IFactoryProvider>( new IFactoryProvider[] 
      {
        new Factories()
      });

      return ret_val;
    }

    #region IFactoryProvider Members

    /// <summary>
    ///   Gets the prometheus schema factory editor descriptor.
    /// </summary>
    /// <value>The prometheus schema factory editor descriptor.</value>
    /// <returns>A collection of objects to build the Method Editor user interface. </returns>
    public IList<IFactory> MethodEditorFactories
    {
      get
      {
        // Each read of this property creates a new UhmrFactory, so no toolbox state is shared
        // between callers.
        IList<IFactory> ret_val = new List<IFactory>( new IFactory[] 
        {
          new UhmrFactory()
        });

        return ret_val;
      }
    }
    #endregion
  }
}

using System.Collections.Generic;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Freya.Editors {
  ///<summary> See base class description. This class disallows 0 collision energies, which is the normal case
  ///for FT instruments. Instead it offers relative multiple collision energies and an very low abosolute one.</summary>
  public class CollisionEnergyConverter : Generic.Editors.CollisionEnergyConverter {
    /// <summary>Constructor</summary>
    public CollisionEnergyConverter() {
      // One decimal place, values from 1 to 300, and at most one energy; CountMinimum 0 allows an
      // empty list, shown as "Off".
      FractionalDigits = 1;
      Minimum = 1;
      Maximum = 300;
      CountMinimum = 0;
      CountMaximum = 1;
      // The default energy type is calculated from the normalized and absolute modes.
      DefaultEnergyType = CalculateDefaultEnergyType(CollisionEnergyMode.Normalized, CollisionEnergyMode.Absolute);
      MissingElementsUiRepresentations = new[] { "Off", "―", "-", "" };
    }
  }

  ///<summary> Description of LowAbsoluteCollisionEnergyConverter. </summary>
  public class LowAbsoluteCollisionEnergyConverter : Generic.Editors.CollisionEnergyConverter {
    /// <summary>
    /// The unit list holds a unitless entry and eV, and Units returns it in place of the base
    /// units.
    /// </summary>
    private IList<IUnit> m_units = Unit.ParseUnits(";eV");

    /// <summary>Constructor</summary>
    public LowAbsoluteCollisionEnergyConverter() {
      FractionalDigits = 1;
      Minimum = 1;
      Maximum = 300;
      // Exactly one absolute energy is required; an empty list is not accepted.
      CountMinimum = 1;
      CountMaximum = 1;
      DefaultEnergyType = CalculateDefaultEnergyType(CollisionEnergyMode.Absolute, CollisionEnergyMode.Absolute);
      MissingElementsUiRepresentations = new[] { "Off", "―", "-", "" };
    }
    ///<inheritdoc/>
    protected override IList<IUnit> Units { get { return m_units; } }
  }
}

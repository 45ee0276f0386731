using Brimerel.Generics.Metadata.Patterns;
using Brimerel.MethodEditor.Generic;

namespace Brimerel.MethodEditor.Freya.Editors {
  /// <summary> Description of ChargesetConverter. </summary>
  class ChargeSetConverter : Generic.Editors.ChargeSetConverter {
    ///<summary>Constructor</summary>
    public ChargeSetConverter() {
      // Converter and editor are both tied to the Uhmr instrument limits instead of being handed
      // them.
      InstrumentValues = UhmrValues.Singleton;
    }
  }

  ///<summary> Description of ChargeSetEditor. </summary>
  public class ChargeSetEditor : Generic.Editors.ChargeSetEditor {
    ///<summary>Constructor</summary>
    public ChargeSetEditor() {
      InstrumentValues = UhmrValues.Singleton;
    }
  }
}

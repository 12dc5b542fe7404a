using torneTec.PlatformAdapterObjects;
using torneTec.PlatformManagement.PlatformObjects;
using System;
using System.Runtime.InteropServices;
using torneTec.PlatformManagement.Automation;

namespace torneTec.SCALEXIOExperimentAdapter
{
  /// <summary>
  /// Implements the ComPlatform implementation for the SCALEXIO platform.
  /// </summary>
  [ComVisible(true)]
  public class SCALEXIOPlatformSubstitute : PlatformBaseSubstitute
  {
    #region Overridings of DeviceBaseSubstitute
    /// <summary>
    /// Get the ID from the VariableDescription
    /// </summary>
    protected override void GetIDFromVarDesc()
    {
      // Identifier is reset to "" only when a description exists; with no description it keeps its
      // previous value.
      if (VariableDescription != null)
      {
        Identifier = "";

        Common.BasicVarDesc.IVDVariableDescription varDesc = VariableDescription as Common.BasicVarDesc.IVDVariableDescription;
        if (varDesc != null && varDesc.Information != null && varDesc.Information.MetaInformations != null)
        {
          foreach (Common.BasicVarDesc.IVDMetaInformation metaInfo in varDesc.Information.MetaInformations)
          {
            // If several "ID" entries exist, the last one wins. A non-string value sets Identifier
            // to null.
            if (metaInfo.Name == "ID")
            {
              Identifier = metaInfo.Value as string;
            }
          }
        }
      }
    }

    /// <summary>
    /// Create an instance of the COM interface IDevice of the device type implemented by the platform substitute class.
    /// The created COM object is stored in the property ComDevice.
    /// </summary>
    public override void CreateComDevice()
    {
      // Get type from GUID. 
      Type comType = Type.GetTypeFromCLSID(new Guid("{C62C4718-7D14-4BEE-B7EA-4DF07ECA5FFB}"));
      // Create instance of the COM object
      ComDevice = Activator.CreateInstance(comType) as
      Common.InterfaceDefinitions.DeviceInterfacesLib._Device;

      // The object is built in this fixed order: Create, feature manager, PreInit, Initialize, and
      // only then the device name. If the activated object is not a _Device, the as-cast yields
      // null and this call throws.
      ComDevice.Create();
      ComDevice.FeatureManager = featureManager;
      ComDevice.PreInit();
      ComDevice.Initialize();
      ComDevice.DeviceName = DeviceName;
    }
    #endregion



    public override PlatformType ProvidedPlatformType
    {
      get
      {
        return PlatformType.SCALEXIO;
      }
    }
  }
}

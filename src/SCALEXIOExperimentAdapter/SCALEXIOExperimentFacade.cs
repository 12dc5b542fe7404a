/*
 * Exposes control of SCALEXIO realtime applications through the experiment facade: it lists the
 * applications loaded on the assigned platform, loads a new one, and starts, stops or unloads one
 * that the caller passes back in. The control methods report their outcome as an int status
 * instead of throwing. Start, Stop and Unload return 0 on success or when given null, and 1 when
 * the application reports failure. The platform is reached through the parent's AssignedPlatform,
 * cast to IRTApplicationSupportingPlatform, and the load options are derived from the parent's
 * general settings. InitializeProperties adds the device type and a memory page description
 * property on top of the base facade's properties.
 */
namespace torneTec.SCALEXIOExperimentAdapter
{
    using System;
    using System.Runtime.InteropServices;
    using torneTec.Common.DataTypes;
    using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
    using torneTec.Common.MessageHandler;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
    using torneTec.PlatformAdapterObjects;

    [ComVisible(true)]
    public class SCALEXIOExperimentFacade : ExtensionNGExperimentFacade, IDeviceControllableRealtimeApplication
    {
        /// <summary>
        /// Copies every non-null entry of the platform's RTApplications into a new Unknowns
        /// collection. If the platform reports no collection at all, rtApps comes back null rather
        /// than as an empty collection, and the method still returns 0.
        /// </summary>
        public int GetLoadedRealtimeApplications(out object rtApps)
        {
            IUnknowns unknowns = null;
            IRealTimeApplications realTimeApplications = (this.parent.AssignedPlatform as IRTApplicationSupportingPlatform).RTApplications;
            if (realTimeApplications != null)
            {
                unknowns = new torneTec.Common.ComBase.Unknowns();
                foreach (object application in realTimeApplications)
                {
                    if (application != null)
                    {
                        unknowns.Add(application);
                    }
                }
            }
            rtApps = unknowns;
            return 0;
        }

        public int LoadRealtimeApplication(string fullPath)
        {
            SCALEXIOGeneralSettings settings = this.parent.GeneralSettings as SCALEXIOGeneralSettings;
            // Loading always asks to stop the running application and not to reset the processing
            // unit. StartAfterLoading is OR-ed in when either settings flag is true, so enforcing
            // a start takes effect even when the plain start-after-loading option is off.
            LoadOption option = LoadOption.RTProcessingUnitNotReset | LoadOption.StopCurrentApplication;
            if ((settings != null) && (settings.StartRealtimeApplicationAfterLoading || settings.EnforceStartingRealtimeApplication))
            {
                option |= LoadOption.StartAfterLoading;
            }
            if (this.parent != null)
            {
                (this.parent.AssignedPlatform as IRTApplicationSupportingPlatform).LoadRTApplication(fullPath, option);
            }
            return 0;
        }

        public SCALEXIOExperimentFacade(SCALEXIOExperimentAdapter owner) : base(owner)
        {
        }

        protected override void InitializeProperties()
        {
            base.InitializeProperties();
            base.AddProperty("DeviceTypeValue", torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums.DeviceTypes.SCALEXIO);
            base.AddProperty("DeviceType", (int)torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums.DeviceTypes.SCALEXIO);
            // The %d placeholder is replaced with 0, giving the key DeviceMemoryPageDescripton_0.
            string key = "DeviceMemoryPageDescripton_%d".Replace("%d", 0.ToString());
            torneTec.Common.ComBase.Strings pageDescriptions = new torneTec.Common.ComBase.Strings();
            pageDescriptions.Add(Properties.Resource.IDS_DESCUPLOAD);
            pageDescriptions.Add(Properties.Resource.IDS_DESCRDOWNLOAD);
            pageDescriptions.Add(Properties.Resource.IDS_UPL_CONNECTED);
            pageDescriptions.Add(Properties.Resource.IDS_DOWNL_CONNECTED);
            // The property's initial value is the download description, and the four descriptions
            // collected above are attached as its visualisation choices.
            base.AddProperty(key, Properties.Resource.IDS_DESCRDOWNLOAD);
            base.SetPropertyVisualisation(key, 1, pageDescriptions);
        }

        public int StartRealtimeApplication(object punkApplication)
        {
            int result = 0;
            if (punkApplication != null)
            {
                // A false return from Start maps to status 1 and true maps to 0. Stop and Unload
                // below use the same 0/1 mapping.
                result = (punkApplication as IControllableRealTimeApplication).Start() ? 0 : 1;
            }
            return result;
        }

        public int StopRealtimeApplication(object punkApplication)
        {
            int result = 0;
            if (punkApplication != null)
            {
                result = (punkApplication as IControllableRealTimeApplication).Stop() ? 0 : 1;
            }
            return result;
        }

        public int UnloadRealtimeApplication(object punkApplication)
        {
            int result = 0;
            if (punkApplication != null)
            {
                result = (punkApplication as IControllableRealTimeApplication).Unload() ? 0 : 1;
            }
            return result;
        }
    }
}

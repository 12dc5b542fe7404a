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
        public int GetLoadedRealtimeApplications(out object rtApps)
        {
            IUnknowns unknowns = null;
            IRealTimeApplications realTimeApplications = null;
            realTimeApplications = (this.parent.AssignedPlatform as IRTApplicationSupportingPlatform).RTApplications;
            if (realTimeApplications != null)
            {
                unknowns = (IUnknowns) new torneTec.Common.ComBase.Unknowns();
                foreach (object obj2 in realTimeApplications)
                {
                    if (obj2 != null)
                    {
                        unknowns.Add(obj2);
                    }
                }
            }
            rtApps = unknowns;
            return 0;
        }

        public int LoadRealtimeApplication(string fullPath)
        {
            SCALEXIOGeneralSettings parent = this.parent.GeneralSettings as SCALEXIOGeneralSettings;
            LoadOption none = (LoadOption) 192;
            if ((parent != null) && (parent.StartRealtimeApplicationAfterLoading || parent.EnforceStartingRealtimeApplication))
            {
                none |= (LoadOption) 16;
            }
            if (this.parent != null)
            {
                (this.parent.AssignedPlatform as IRTApplicationSupportingPlatform).LoadRTApplication(fullPath, none);
            }
            return 0;
        }

        public SCALEXIOExperimentFacade(SCALEXIOExperimentAdapter owner) : base(owner)
        {
        }

        protected override void InitializeProperties()
        {
            base.InitializeProperties();
            base.AddProperty("DeviceTypeValue", (torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums.DeviceTypes) 240);
            base.AddProperty("DeviceType", 240);
            string key = "DeviceMemoryPageDescripton_%d".Replace("%d", 0.ToString());
            torneTec.Common.ComBase.Strings info1 = new torneTec.Common.ComBase.Strings();
            info1.Add(Properties.Resource.IDS_DESCUPLOAD);
            info1.Add(Properties.Resource.IDS_DESCRDOWNLOAD);
            info1.Add(Properties.Resource.IDS_UPL_CONNECTED);
            info1.Add(Properties.Resource.IDS_DOWNL_CONNECTED);
            base.AddProperty(key, Properties.Resource.IDS_DESCRDOWNLOAD);
            base.SetPropertyVisualisation(key, 1, info1);
            info1 = null;
        }

        public int StartRealtimeApplication(object punkApplication)
        {
            int result = 0;
            if (punkApplication != null)
            {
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

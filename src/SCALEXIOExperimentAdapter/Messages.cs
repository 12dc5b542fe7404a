namespace torneTec.SCALEXIOExperimentAdapter.Messages
{
    // properties of IDS_APP_UNDEFINED_NO_ONLINECALIBRATION
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Represents message IDS_APP_UNDEFINED_NO_ONLINECALIBRATION.
    /// </summary>
    public class IDS_APP_UNDEFINED_NO_ONLINECALIBRATION : torneTec.Common.MessageHandler.BaseMessage
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param1">replacement string parameter</param>
        /// <param name="param2">replacement string parameter</param>
        public IDS_APP_UNDEFINED_NO_ONLINECALIBRATION(object param1, object param2) :
                base(Severity.Error)
        {
            this.ModuleName = "SCALEXIOExperimentAdapter";
            // Both messages share module 6 and submodule 1837, so MessageCode is the only field
            // that tells them apart.
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1837;
            this.MessageCode = 1;
            this.DialogFormat = DialogFormat.Ok;
            // Parameters are added in argument order, so param1 fills the first replacement and
            // param2 the second; swapping the calls swaps them.
            this.AddParameter(param1);
            this.AddParameter(param2);
        }
    }

    // properties of IDS_LICENSE_FAILED

    /// <summary>
    /// Represents message IDS_LICENSE_FAILED.
    /// </summary>
    public class IDS_LICENSE_FAILED : torneTec.Common.MessageHandler.BaseMessage
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param1">replacement string parameter</param>
        public IDS_LICENSE_FAILED(string param1) :
                base(Severity.Error)
        {
            this.ModuleName = "SCALEXIOExperimentAdapter";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1837;
            this.MessageCode = 2;
            this.DialogFormat = DialogFormat.OkCancel;
            this.AddParameter(param1);
        }
    }

}

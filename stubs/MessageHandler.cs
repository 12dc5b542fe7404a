// Stand-in for the host's message handler and licence service (torneTec.Common.MessageHandler, torneTec.Common.LicenseSet).
// Every message goes to one message log of the host. The licence service refuses every licence set: no key,
// setting or call makes it pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Common.MessageHandler
{
    public enum Severity { Info, Warning, Error }
    public enum DialogFormat { Ok, OkCancel }

    /// <summary>The host's message log, one for the process.</summary>
    public static class MessageLog
    {
        public static List<string> Entries { get; } = new List<string>();

        public static void Add(Severity severity, int mainModule, int subModule, int messageCode, IEnumerable<object> parameters) =>
            Entries.Add($"{severity} {mainModule}/{subModule} #{messageCode}: {string.Join(", ", parameters ?? Enumerable.Empty<object>())}");
    }

    public class BaseMessage
    {
        private readonly List<object> parameters = new List<object>();

        public BaseMessage(Severity severity)
        {
            Severity = severity;
        }

        public Severity Severity { get; }
        public string ModuleName { get; set; }
        public int MainModuleNumber { get; set; }
        public int SubModuleNumber { get; set; }
        public int MessageCode { get; set; }
        public DialogFormat DialogFormat { get; set; }
        public object[] Parameters => parameters.ToArray();

        public void AddParameter(object parameter) => parameters.Add(parameter);
    }

    public interface IMessageHandler
    {
        void InitializeMessageHandler(int mainModule, int subModule, string moduleName);
        void SubmitAndForgetChildMessage(int messageCode, Severity severity, DialogFormat dialogFormat, object[] parameters, object parent);
    }

    public interface IComfortMessageHandler : IMessageHandler { }

    public class MessageWrapper
    {
        public void Submit(BaseMessage message) =>
            MessageLog.Add(message.Severity, message.MainModuleNumber, message.SubModuleNumber, message.MessageCode, message.Parameters);
    }
}

namespace torneTec.Common.MessageHandler.DotNetAdapter
{
    public class MessageHandlerBase : IComfortMessageHandler
    {
        private int mainModule, subModule;

        public void InitializeMessageHandler(int mainModule, int subModule, string moduleName)
        {
            this.mainModule = mainModule;
            this.subModule = subModule;
        }

        public void SubmitAndForgetChildMessage(int messageCode, Severity severity, DialogFormat dialogFormat, object[] parameters, object parent) =>
            MessageLog.Add(severity, mainModule, subModule, messageCode, parameters);
    }
}

namespace torneTec.Common.LicenseSet
{
    using torneTec.Common.MessageHandler;

    public interface ILicenseInformations
    {
        void AddContainer(string container);
    }

    public interface ILicenseSet
    {
        ILicenseInformations Informations { get; }
        bool CheckLicenses();
        void SubmitErrorMessage(int messageCode, string[] parameters, int mainModule, int subModule, string name, bool showDialog, string helpText);
    }

    public interface ILicenseSetFactory
    {
        ILicenseSet Create();
    }

    /// <summary>The licence service stand-in: it keeps the containers asked for and grants none.</summary>
    public class LicenseSetFactory : ILicenseSetFactory, ILicenseInformations
    {
        public List<string> Containers { get; } = new List<string>();

        public ILicenseSet Create() => new LicenseSet(this);

        public void AddContainer(string container) => Containers.Add(container);

        private class LicenseSet : ILicenseSet
        {
            public LicenseSet(ILicenseInformations informations)
            {
                Informations = informations;
            }

            public ILicenseInformations Informations { get; }

            public bool CheckLicenses() => false;

            public void SubmitErrorMessage(int messageCode, string[] parameters, int mainModule, int subModule, string name, bool showDialog, string helpText) =>
                MessageLog.Add(Severity.Error, mainModule, subModule, messageCode, parameters);
        }
    }
}

/*
 * Base for the host adapters. The virtual defaults let a subclass skip init and close work, pass
 * every licence check, take the UI path and accept every notification, so an adapter overrides
 * only what its host needs. The two protected helpers send a string to the host as two different
 * kinds of message.
 */
using HostServices;
using ILVSLib;

namespace exnLib
{
    /// <summary>
    /// Base of the host adapters; the adapter created last is the current interface
    /// </summary>
    public abstract class AppInterfaceBase : IAppInterface
    {
        /// <summary>
        /// Static and shared: building any adapter, one in a test included, replaces it.
        /// </summary>
        public static IAppInterface Intfc { get; set; }

        public AppInterfaceBase()
        {
            Intfc = this;
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets Intfc before Param is stored.
        /// </summary>
        public AppInterfaceBase(string param)
            : this()
        {
            Param = param;
        }

        public string Param { get; set; }

        public abstract ProjectUISpec ProjectUISpec { get; }

        public abstract DatastoreSpec GetDsSpec();

        public abstract void InitAppFlags();

        public virtual bool InitApp(object prm)
        {
            return true;
        }

        public virtual void CloseApp(object prm)
        {
        }

        public virtual bool CheckLicense()
        {
            return true;
        }

        public virtual bool NonUICall()
        {
            return false;
        }

        public virtual void MsrmntSaved(IMsrmntBase msrmnt)
        {
        }

        public virtual bool HandleNotification(INotificationMessage message)
        {
            return true;
        }

        protected void PassMessageToHost(string message)
        {
            AppSpec.ExnServiceSendMessage((uint)exnMessage.PassMessageToHost, message);
        }

        protected void NonUIReturn(string result)
        {
            AppSpec.ExnServiceSendMessage((uint)exnMessage.NonUIReturn, result);
        }
    }
}

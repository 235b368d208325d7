using System;
using System.ServiceModel;
using System.Threading;
using EWF.NetNamedPipeBinding;
using EWF.NetNamedPipeBinding.Interfaces;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// Keeps the main program to one running copy. The first copy holds a named mutex and hosts
    /// the ELVEMEX pipe service (EWFService), through which a second launch, the plug-ins and the
    /// examination tools hand it their messages; EWFNotify passes them on to the view model.
    /// The SendPipeRequest methods are the clients of that service and of the services the
    /// X-Ways and UFED connectors host.
    /// </summary>
    public static class SingleInstance
    {
        public const string ELVEMEXAddress = "net.pipe://localhost/ELVEMEX/NetNamedPipeBindingHost";
        public const string FVRXTAddress = "net.pipe://localhost/FVRXT/NetNamedPipeBindingHost";
        public const string FVRUFEDWRAPPERAddress = "net.pipe://localhost/FVRUFEDWRAPPER/NetNamedPipeBindingHost";

        private const string MutexName = "Local\\ForensicVideoReport5.0SingleInstance";

        private static Mutex mutex;
        private static ServiceHost host;

        /// <summary>
        /// Message a window can post to raise the first copy.
        /// </summary>
        public static int WM_SHOWFIRSTINSTANCE
        {
            get { return WinApi.RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|" + MutexName); }
        }

        /// <summary>
        /// True when this is the only copy: the mutex is then held and the ELVEMEX service is
        /// open. False when another copy holds the mutex; nothing is kept then.
        /// </summary>
        public static bool Start()
        {
            bool onlyInstance;
            Mutex hold = new Mutex(true, MutexName, out onlyInstance);
            if (!onlyInstance)
            {
                hold.Close();
                return false;
            }

            mutex = hold;
            host = new ServiceHost(typeof(EWFService));
            host.AddServiceEndpoint(typeof(IEWFService), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), ELVEMEXAddress);
            host.Open();
            return true;
        }

        /// <summary>
        /// Closes the ELVEMEX service and releases the mutex.
        /// </summary>
        public static void Stop()
        {
            if (host != null)
            {
                try { host.Close(); }
                catch { host.Abort(); }
                host = null;
            }
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
                mutex = null;
            }
        }

        public static bool SendPipeRequestELVEMEX(string message)
        {
            return SendPipeRequest(ELVEMEXAddress, message);
        }

        public static bool SendPipeRequestFVRXT(string message)
        {
            return SendPipeRequest(FVRXTAddress, message);
        }

        public static bool SendPipeRequestFVRUFEDWRAPPER(string message)
        {
            return SendPipeRequest(FVRUFEDWRAPPERAddress, message);
        }

        /// <summary>
        /// Sends one message to the IEWFService at the address; false when nobody listens there
        /// or the call fails.
        /// </summary>
        private static bool SendPipeRequest(string address, string message)
        {
            try
            {
                NetNamedPipeBinding netNamedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                IEWFService simpleService = ChannelFactory<IEWFService>.CreateChannel(netNamedPipeBinding, new EndpointAddress(address));
                using (simpleService as IDisposable)
                {
                    try
                    {
                        return simpleService.Message(message);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
    }
}

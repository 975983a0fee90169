/*
 * Runs as a Windows service named VExpressService. On start it hosts one NortaNiaCom object behind
 * a WCF named-pipe endpoint at PipeAddress. On stop it ends that object's session and shuts the
 * host down. OnStart fills both fields and OnStop reads them, so OnStop checks each one for null.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using BrivaTia;
using BrivaTia.Helpers;

namespace VPNExpresUpdater
{
    /// <summary>
    /// The Windows service: hosts the INortaNiaCom implementation at the address the bridge dials.
    /// </summary>
    public class VEServiceController : ServiceBase
    {
        public const string PipeAddress = "net.pipe://localhost/VExpressService";

        private ServiceHost _mHost;
        private NortaNiaCom _mCom;

        public VEServiceController()
        {
            ServiceName = "VExpressService";
            CanStop = true;
        }

        /// <summary>
        /// The same binding as the bridge's: named pipes with a 4 MiB message limit and long
        /// timeouts, so the duplex session stays open between commands.
        /// </summary>
        public static Binding CreateBinding()
        {
            var pipeBinding = new NetNamedPipeBinding { ReceiveTimeout = TimeSpan.FromDays(20) };
            var binding = new CustomBinding(pipeBinding);
            // Find gives null when the binding has no such element; the size and pool limits are
            // then skipped and only the timeouts below apply.
            var transport = binding.Elements.Find<NamedPipeTransportBindingElement>();
            if (transport != null)
            {
                transport.MaxReceivedMessageSize = 4194304;
                transport.ConnectionPoolSettings.IdleTimeout = TimeSpan.FromDays(20);
            }
            binding.ReceiveTimeout = TimeSpan.FromDays(20);
            binding.SendTimeout = TimeSpan.FromDays(20);
            return binding;
        }

        protected override void OnStart(string[] args)
        {
            _mCom = new NortaNiaCom();
            // Passing an instance makes the host serve every call from this single object, so its
            // state lasts across calls and clients.
            _mHost = new ServiceHost(_mCom);
            _mHost.AddServiceEndpoint(typeof(INortaNiaCom), CreateBinding(), PipeAddress);
            _mHost.Open();
            HelperFunctions.DebugLine("SERVICE LISTENING ON " + PipeAddress);
        }

        protected override void OnStop()
        {
            // The session ends before the host closes.
            if (_mCom != null)
                _mCom.EndSession();
            if (_mHost != null)
            {
                try
                {
                    // Close waits up to ten seconds for open calls. If it throws, for example on
                    // time-out, Abort tears the host down at once so the stop does not hang.
                    _mHost.Close(TimeSpan.FromSeconds(10));
                }
                catch (Exception)
                {
                    _mHost.Abort();
                }
            }
        }
    }
}

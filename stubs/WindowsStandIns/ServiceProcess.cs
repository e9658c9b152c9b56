// Stand-in for Windows' service control manager behind System.ServiceProcess, which Mono does not implement
// (Start() throws NotImplementedException). It answers from the registry as the service manager would: a service
// exists when HKLM\SYSTEM\CurrentControlSet\Services\<name> does.
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Running = 4
    }

    /// <summary>What WaitForStatus throws when the service has not reached the status in time.</summary>
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceController
    {
        private readonly string m_ServiceName;
        private ServiceControllerStatus? m_Status;

        public ServiceController(string name)
        {
            m_ServiceName = name;
        }

        public void Start()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + m_ServiceName))
            {
                if (key == null)
                    throw new InvalidOperationException("Cannot open " + m_ServiceName + " service on computer '.'.");
            }
            m_Status = ServiceControllerStatus.Running;
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            // This throws at once instead of polling until the timeout as the real class does.
            if (m_Status != desiredStatus)
                throw new TimeoutException("Time out has expired and the operation has not been completed.");
        }

        /// <summary>Nothing to release: no service manager handle is opened.</summary>
        public void Close()
        {
        }
    }
}

// Stand-in for the Windows Service Control Manager, which Mono lacks off Windows: only what Form1 calls.
// A service's run state is the string value "Status" of HKLM\SYSTEM\CurrentControlSet\Services\<ServiceName>.
// Its keys stay open: Mono's registry drops the handle that every open key to a path shares once one of them closes.
namespace System.ServiceProcess
{
	using Microsoft.Win32;

	public enum ServiceControllerStatus {
		Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7
	}

	public class ServiceController : System.ComponentModel.Component
	{
		public string ServiceName { get; set; }

		private RegistryKey OpenKey() {
			RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + ServiceName, true);
			if (key == null) {
				throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
			}
			return key;
		}

		public ServiceControllerStatus Status {
			get {
				return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Convert.ToString(OpenKey().GetValue("Status")));
			}
		}

		public bool CanStop {
			get {
				ServiceControllerStatus status = Status;
				return status == ServiceControllerStatus.Running || status == ServiceControllerStatus.Paused;
			}
		}

		public void Stop() {
			OpenKey().SetValue("Status", "Stopped");
		}
	}
}

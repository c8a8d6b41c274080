// Stand-in for the Windows Service Control Manager, which Mono lacks off Windows: only what Form1 calls.
// A service's run state is the string value "Status" of HKLM\SYSTEM\CurrentControlSet\Services\<ServiceName>;
// as on Windows, Status is read once and kept until WaitForStatus reads it again.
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
		private ServiceControllerStatus? status;

		private RegistryKey OpenKey() {
			RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + ServiceName, true);
			if (key == null) {
				throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
			}
			return key;
		}

		public ServiceControllerStatus Status {
			get {
				if (status == null) {
					status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Convert.ToString(OpenKey().GetValue("Status")));
				}
				return status.Value;
			}
		}

		public bool CanStop {
			get {
				ServiceControllerStatus current = Status;
				return current == ServiceControllerStatus.Running || current == ServiceControllerStatus.Paused;
			}
		}

		public void Stop() {
			OpenKey().SetValue("Status", "Stopped");
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout) {
			DateTime end = DateTime.Now + timeout;
			for (status = null; Status != desiredStatus; status = null) {
				if (DateTime.Now > end) {
					throw new TimeoutException("Time out has expired and the operation has not been completed.");
				}
				System.Threading.Thread.Sleep(250);
			}
		}
	}
}

/*
 * Keeps a list of installed Windows services, each paired with the ID of the process that hosts
 * it. Refresh rebuilds the list from the service controller and asks advapi32 for each service's
 * process ID. Lookups by process ID scan that list, so they reflect the last Refresh.
 * RefreshService updates one entry in place when its service has just started running.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Services;
namespace DalvaRio.ProcessManager.Logic.Infos
{
	public class ServiceInfo
	{
		/// <summary>
		/// Mirrors the native status record field for field, in the same order; dwProcessId is the
		/// only field read here.
		/// </summary>
		private struct SERVICE_STATUS_PROCESS
		{
			public int dwServiceType;
			public int dwCurrentState;
			public int dwControlsAccepted;
			public int dwWin32ExitCode;
			public int dwServiceSpecificExitCode;
			public int dwCheckPoint;
			public int dwWaitHint;
			public int dwProcessId;
			public int dwServiceFlags;
		}
		
		private ArrayList list;
		
		[DllImport("advapi32.dll", EntryPoint = "QueryServiceStatusEx")]
		static extern bool QueryServiceStatusEx(IntPtr hService, int InfoLevel,
			ref SERVICE_STATUS_PROCESS str, int cbBufSize, out int pcbBytesNeeded);
		
		public ServiceInfo()
		{
			list = new ArrayList();
			if (Environment.GetEnvironmentVariables().Contains("windir"))
			{
				windir = Environment.GetEnvironmentVariable("windir");
			}
		}
		public ArrayList Services
		{
			get
			{
				return list;
			}
		}
		/// <summary>
		/// The field initializer runs before the constructor body, so a windir environment value
		/// replaces this default when present.
		/// </summary>
		private string windir = "C:\\WINDOWS";
		public string GetServiceName(int pid)
		{
			string s = "";
			foreach (DALDADEXService service in list)
			{
				if (service.PID == pid)
				{
					s = s + service.Name + "; ";
				}
			}
			// Joins matching names with "; " and trims the trailing separator, so services A and B
			// on one PID give "A; B". With no match the result is an empty string.
			return s.TrimEnd(' ', ';');
		}
		public bool Contain(int pid)
		{
			foreach (DALDADEXService service in list)
			{
				if (service.PID == pid)
				{
					return true;
				}
			}
			return false;
		}
		public ArrayList GetServicesByPID(int pid)
		{
			ArrayList temp = new ArrayList();
			
			foreach (DALDADEXService service in list)
			{
				if (service.PID == pid)
				{
					temp.Add(service);
				}
			}
			return temp;
		}
		public void Refresh()
		{
			list.Clear();
			
			foreach (ServiceController service in ServiceController.GetServices())
			{
				SERVICE_STATUS_PROCESS ssp = new SERVICE_STATUS_PROCESS();
				int t;
				// InfoLevel 0 requests the process-status record; services whose query fails are
				// left out of the list.
				if (QueryServiceStatusEx(service.ServiceHandle.DangerousGetHandle(), 0, ref ssp, Marshal.SizeOf(ssp), out t))
				{
					DALDADEXService wSer = new DALDADEXService(ssp.dwProcessId, service);
					list.Add(wSer);
				}
			}
		}
		public bool RefreshService(DALDADEXService ser)
		{
			ServiceControllerStatus scs = ser.Controller.Status;
			ser.Controller.Refresh();
			// Re-reads the hosting process only when the service has just moved into Running.
			// Otherwise the entry is kept and true is returned, so false comes only from a failed
			// query.
			if ((scs != ser.Controller.Status)&&(ser.Controller.Status==ServiceControllerStatus.Running))
			{
				int t;
				SERVICE_STATUS_PROCESS ssp = new SERVICE_STATUS_PROCESS();
				if (QueryServiceStatusEx(ser.Controller.ServiceHandle.DangerousGetHandle(), 0, ref ssp, Marshal.SizeOf(ssp), out t))
				{
					DALDADEXProcess p = DALDADEXProcess.GetProcessByID(ssp.dwProcessId);
					p.ServiceProcess = true;
					ser.AssociatedProcess = p;
					ser.ServiceIcon = p.ProcessIcon;
					ser.PID = p.ID;
					return true;
				}
				else
					return false;
			}
			else
				return true;
		}
	}
}

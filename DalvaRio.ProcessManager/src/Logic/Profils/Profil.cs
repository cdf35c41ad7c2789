using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;

using DalvaRio.Utils;
using DalvaRio.Core;

using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Services;

namespace DalvaRio.ProcessManager.Logic.Profils
{
	/// <summary>
	/// Summary description for Profil.
	/// </summary>
	public class Profil:ICloneable
	{
		/// <summary>
		/// Activation from the start of Activate until ActivationThreadLoop has finished, and
		/// Desactivation likewise, so Activate and Desactivate act only once from the matching
		/// state.
		/// </summary>
		private ProfilState state = ProfilState.Inactive;
		public ProfilState State
		{
			get{return state;}
		}
		/// <summary>
		/// The name of the profil.
		/// </summary>
		public string Name="";
		/// <summary>
		/// The comment of the profil.
		/// </summary>
		public string Comment="";
		public Image Image=null;
		private Thread ActivationThread=null;
		private Thread DesactivationThread=null;
		/// <summary>
		/// The IconIndex of the icon in the imagelist.
		/// </summary>
		public int IconIndex=-1;
		/// <summary>
		/// A list of excluded processes.
		/// </summary>
		public ArrayList ExcludedProcesses = new ArrayList();
		/// <summary>
		/// A list of excluded services.
		/// </summary>
		public ArrayList ExcludedServices = new ArrayList();

		/// <summary>
		/// A tmp list of services until the threaded Activation.
		/// </summary>
		private ArrayList TmpServiceList=null;

		/// <summary>
		///  The name of the XmlElement.
		/// </summary>
		public const string XMLNAME="profil";
		/// <summary>
		/// The Name of the subelement that Defines the ExcludedServices.
		/// </summary>
		public const string XMLNAME_EXSER="exserlist";
		/// <summary>
		/// The Name of the subelement that Defines the ExcludedProcesses.
		/// </summary>
		public const string XMLNAME_EXPRO="exprolist";
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Profil()
		{
			CreateThreads();

		}
		/// <summary>
		/// A Thread can be started only once, so Activate and Desactivate call this again before
		/// each Start. Starting a used Thread throws ThreadStateException.
		/// </summary>
		private void CreateThreads() 
		{
			/* Create the Threads */
			ActivationThread = new Thread(new ThreadStart(ActivationThreadLoop));
			ActivationThread.Name = "ProfilActivationThread";	
			ActivationThread.Priority = ThreadPriority.BelowNormal;
			DesactivationThread = new Thread(new ThreadStart(DesactivationThreadLoop));
			DesactivationThread.Name = "ProfilDesactivationThread";	
			DesactivationThread.Priority = ThreadPriority.BelowNormal;

		}
		public Profil(XmlElement xel):this()
		{
			FromXml(xel);
		}
		/// <summary>
		/// Constructor by copying another Profil.
		/// </summary>
		/// <param name="basepro">The base profil.</param>
		public Profil (Profil basepro):this()
		{
			basepro.CopyTo(this);
		}
		#region Events
		public event ProfilActivatedEventHandler Activated;
		protected virtual void OnProfilActivated() 
		{
			/* Trigger the Activated Event. */
			if (Activated!=null)
			{
				Activated(this, ProfilActivatedEventArgs.GetEmpty(true));
			}
		}
		public event ProfilDesactivatedEventHandler Desactivated;
		protected virtual void OnProfilDesactivated()
		{
			/* Trigger the Desactivated Event. */
			if (Desactivated!=null)
			{
				Desactivated(this, ProfilDesactivatedEventArgs.GetEmpty(true));
			}
		}

		#endregion

		#region Profils
		/// <summary>
		/// The list is stored even when the profil is already active and no thread is started.
		/// </summary>
		public void Activate(ArrayList services) 
		{
			//This Thread has to be in another thread.
			//because a profil can be very big.
			TmpServiceList = services;
			if (state == ProfilState.Inactive) 
			{
				state = ProfilState.Activation;
				CreateThreads();
				ActivationThread.Start();
			}
		}
		/// <summary>
		/// The Activation Thread.
		/// </summary>
		private void ActivationThreadLoop() 
		{
		
			/* Kill the Processes */
			ApplyToProcesses();
			/* Stop the Servivces */
			ApplyToServices(TmpServiceList,false);
			// State and event change only after processes and services are handled. Activated is
			// raised on the worker thread, so Windows Forms handlers must marshal to the UI
			// thread.
			state = ProfilState.Active;
			OnProfilActivated();

		}

		public void Desactivate(ArrayList services)
		{
			//This Thread have to be on another thread.
			//because a profil can be very big.
			TmpServiceList = services;
			if (state == ProfilState.Active) 
			{
				state = ProfilState.Desactivation;
				CreateThreads();
				DesactivationThread.Start();
			}

		}
		

		/// <summary>
		/// The Desactivation Thread.
		/// </summary>
		private void DesactivationThreadLoop() 
		{
		
			/* Restore the Servivces */
			RestoreServicesState(TmpServiceList,false);
			// Desactivated is raised on the worker thread, like Activated.
			state = ProfilState.Inactive;
			OnProfilDesactivated();
		}
		#endregion

		#region Profil Applyment
		/// <summary>
		/// Apply the profil by Killing all the excluded Processes.
		/// Call it manualy, if there are new Processes created.
		/// </summary>
		public void ApplyToProcesses() 
		{
			//Get the Processes.
			foreach (DALDADEXProcess process in DALDADEXProcess.GetProcesses())
			{
				ApplyToProcess(process);
			}

		}
		
		/// <summary>
		/// Apply the profil to the given Process.
		/// </summary>
		public void ApplyToProcess(DALDADEXProcess pro) 
		{
			if (pro!=null)
			{
				// Processes with an ID of 8 or less are never killed.
				if (pro.ID>8)
				{
					// Matches the exact path, or the folder entry ending in "*". For
					// "C:\Tools\a.exe" the folder entry is "C:\Tools\*". For "C:\a.exe" it is
					// "C:\*", because TrimEnd removes the separator that the root folder already
					// ends with.
					if (ExcludedProcesses.Contains(pro.CompleteProcessPath) || ExcludedProcesses.Contains((Path.GetDirectoryName(pro.CompleteProcessPath).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar+"*"))) 
					{
						/* Kill the process */
						pro.Kill();
					}


				}
			} 
		}

		/// <summary>
		/// Apply the profil by Stoping all excluded Services.
		/// Call it manualy, if there are new Services started.
		/// </summary>
		public void ApplyToServices(ArrayList services) 
		{
			ApplyToServices(services,true);
		}
		public void ApplyToServices(ArrayList services, bool Threaded) 
		{
			//Get the Services.
			TmpServiceList = services;
			foreach (DALDADEXService service in services)
			{
				ApplyToService(service, Threaded);
			}

		}
		/// <summary>
		/// Apply the profil to the given Service.
		/// </summary>
		public void ApplyToService(DALDADEXService ser)
		{
			ApplyToService(ser,true);
		}
		/// <summary>
		/// Apply the profil to the given Service.
		/// </summary>
		public void ApplyToService(DALDADEXService ser, bool Threaded) 
		{
			/* Check if the services is excluded */
			if (ExcludedServices.Contains(ser.Controller.ServiceName)) 
			{
				// Gets the matching ExcludedService entry so the state before stopping is kept on
				// it for RestoreServicesState.
				ExcludedService es = (ExcludedService)ExcludedServices[ExcludedServices.IndexOf(ser.Controller.ServiceName)];
				if (ser.Controller.Status == System.ServiceProcess.ServiceControllerStatus.Running || ser.Controller.Status == System.ServiceProcess.ServiceControllerStatus.Paused) 
				{
					// Paused is kept as Paused and Running as Started. Any other status, including
					// pending ones, is recorded as Stopped, so restoring leaves it stopped.
					es.InitialState = ser.Controller.Status==System.ServiceProcess.ServiceControllerStatus.Paused?ExcludedServiceState.Paused:ExcludedServiceState.Started;
					ser.Stop(Threaded);
				} 
				else 
				{
					es.InitialState=ExcludedServiceState.Stopped;
				}

			}

		}

		/// <summary>
		/// Restore the Services state.
		/// </summary>
		public void RestoreServicesState(ArrayList services) 
		{
			RestoreServicesState(services,true);
		}
		/// <summary>
		/// Restore the Services state.
		/// </summary>
		public void RestoreServicesState(ArrayList services, bool Threaded) 
		{
			TmpServiceList = services;
			foreach (ExcludedService es in ExcludedServices) 
			{
				// Unknow means no state has been recorded since the last restore. Resetting below
				// means a second restore does nothing, even for services missing from the list.
				if (es.InitialState != ExcludedServiceState.Unknow) 
				{
					/* The service is in the list */
					if (services.Contains(es.ToString())) 
					{
						DALDADEXService ser = (DALDADEXService)services[services.IndexOf(es.ToString())];
						switch (es.InitialState) 
						{
							case ExcludedServiceState.Started:
								ser.Start(Threaded);
								break;
							case ExcludedServiceState.Stopped:
								ser.Stop(Threaded);
								break;
							case ExcludedServiceState.Paused:
								ser.Pause(Threaded);
								break;
						}
					}
					es.InitialState=ExcludedServiceState.Unknow;
				}
			}
		}
		#endregion

		#region XML
		/// <summary>
		/// Convert the profil to a XMLElement.
		/// </summary>
		/// <returns></returns>
		public XmlElement ToXml() 
		{

			XmlElement xel = XmlUtil.CreateElement(XMLNAME);
			XmlAttribute xatName = XmlUtil.CreateAttribute("name",this.Name);
			XmlAttribute xatComment = XmlUtil.CreateAttribute("comment",this.Comment);
			XmlAttribute xatIcon = XmlUtil.CreateAttribute("icon",IconCache.SerializeImage(Image));
			XmlAttribute xatIndex = XmlUtil.CreateAttribute("index",this.IconIndex.ToString());
			//The Excluded List
			XmlElement xelExSer = XmlUtil.CreateElement(XMLNAME_EXSER);
			foreach (ExcludedService exs in this.ExcludedServices) 
			{
				xelExSer.AppendChild(exs.ToXml());
			}
			XmlElement xelExPro = XmlUtil.CreateElement(XMLNAME_EXPRO);
			foreach (ExcludedProcess exs in this.ExcludedProcesses) 
			{
				xelExPro.AppendChild(exs.ToXml());
			}

			/* Assemble the xmlnodes */
			xel.AppendChild(xelExSer);
			xel.AppendChild(xelExPro);
			xel.Attributes.Append(xatName);
			xel.Attributes.Append(xatComment);
			xel.Attributes.Append(xatIcon);
			xel.Attributes.Append(xatIndex);


			return xel;
		}

		public void FromXml(XmlElement item) 
		{
			/* Execs */
			this.Name = XmlUtil.GetAttributeValue(item, "name","");
			this.Comment = XmlUtil.GetAttributeValue(item, "comment","");
			this.Image = IconCache.DeserializeImage(XmlUtil.GetAttributeValue(item, "icon",""));
			// A missing index reads as 0, not the -1 of a new profil. Non-numeric text throws
			// FormatException.
			this.IconIndex = Convert.ToInt32(XmlUtil.GetAttributeValue(item, "index","0"));

			// New lists are created instead of clearing, so lists obtained before loading keep
			// their entries.
			this.ExcludedServices=new ArrayList();
			this.ExcludedProcesses=new ArrayList();
			XmlElement xeltmp;
			// GetElementsByTagName searches all descendants. Only the first list element is read.
			XmlNodeList lstexs = item.GetElementsByTagName(XMLNAME_EXSER);
			if (lstexs.Count>0) 
			{
				xeltmp = (XmlElement)lstexs[0];
				lstexs = xeltmp.GetElementsByTagName(ExcludedService.XMLNAME);
				foreach (XmlElement xelex in lstexs)
				{
					this.ExcludedServices.Add(new ExcludedService(xelex));
				}
			}
			lstexs = item.GetElementsByTagName(XMLNAME_EXPRO);
			if (lstexs.Count>0) 
			{
				xeltmp = (XmlElement)lstexs[0];
				lstexs = xeltmp.GetElementsByTagName(ExcludedProcess.XMLNAME);
				foreach (XmlElement xelex in lstexs)
				{
					this.ExcludedProcesses.Add(new ExcludedProcess(xelex));
				}
			}
		}
		#endregion
		#region Tools
		/// <summary>
		/// Copy this instance to the given profil object.
		/// </summary>
		/// <param name="pro">The target profil.</param>
		public void CopyTo(Profil pro) 
		{
			pro.Name = this.Name;
			pro.Comment = this.Comment;
			// The Image is shared, not copied.
			pro.Image = this.Image;
			pro.IconIndex = this.IconIndex;

			// The target keeps its own list objects, and only their contents are replaced.
			pro.ExcludedProcesses.Clear();
			foreach (ExcludedProcess exp in this.ExcludedProcesses) 
			{
				pro.ExcludedProcesses.Add(exp);
			}
			pro.ExcludedServices.Clear();
			foreach (ExcludedService exs in this.ExcludedServices) 
			{
				pro.ExcludedServices.Add(exs);
			}


		}

		public override string ToString() 
		{
			return this.Name;
		}

		/// <summary>
		/// Profils are equal when their names match exactly (case-sensitive), and GetHashCode
		/// agrees with this.
		/// </summary>
		public override bool Equals(object obj)
		{
			// If parameter is null return false.
			if (!(obj is Profil))
			{
				return false;
			}

			// Return true if the fields match:
			return ((Profil)obj).Name.Equals(this.Name);
		}

		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}

		#endregion
	
		#region ICloneable Members

		/// <summary>
		/// The copy gets new threads and starts Inactive whatever the state of this profil.
		/// </summary>
		public object Clone()
		{
			return new Profil(this);
		}

		#endregion
	}
}

// Stand-in for Windows Management Instrumentation (System.Management): the event watcher for
// process starts and ends, polling this machine's /proc.
using System;
using System.Collections;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Management
{
	public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

	public class EventArrivedEventArgs : EventArgs
	{
		private ManagementBaseObject newEvent;

		internal EventArrivedEventArgs(ManagementBaseObject newEvent)
		{
			this.newEvent = newEvent;
		}

		/// <summary>
		/// The event: an __InstanceCreationEvent or __InstanceDeletionEvent whose TargetInstance
		/// is the Win32_Process.
		/// </summary>
		public ManagementBaseObject NewEvent
		{
			get { return newEvent; }
		}
	}

	/// <summary>
	/// Watches "... FROM __InstanceOperationEvent WITHIN seconds WHERE TargetInstance ISA
	/// 'Win32_Process'": once started it reads the process table every WITHIN seconds and raises
	/// EventArrived on its own thread for each process that appeared or vanished since the last
	/// reading. A vanished process carries the values it had when last seen.
	/// </summary>
	public class ManagementEventWatcher : System.ComponentModel.Component
	{
		public event EventArrivedEventHandler EventArrived;

		private int interval;
		private ManualResetEvent stopped;

		public ManagementEventWatcher(string scope, string query)
		{
			Match m = Regex.Match(query, @"WITHIN\s+([\d.]+)\s+WHERE\s+TargetInstance\s+ISA\s+'Win32_Process'", RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				throw new NotSupportedException(query);
			}
			interval = (int)(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * 1000);
		}

		public void Start()
		{
			Stop();
			stopped = new ManualResetEvent(false);
			Thread thread = new Thread(new ParameterizedThreadStart(Watch));
			thread.IsBackground = true;
			thread.Start(new object[] { stopped, Win32Provider.Processes() });
		}

		/// <summary>
		/// Ends the watching: no event is raised after it.
		/// </summary>
		public void Stop()
		{
			if (stopped != null)
			{
				stopped.Set();
				stopped = null;
			}
		}

		private void Watch(object state)
		{
			ManualResetEvent stop = (ManualResetEvent)((object[])state)[0];
			Hashtable last = (Hashtable)((object[])state)[1];
			while (!stop.WaitOne(interval))
			{
				Hashtable now = Win32Provider.Processes();
				ArrayList events = new ArrayList();
				foreach (DictionaryEntry p in now)
				{
					if (!last.ContainsKey(p.Key))
					{
						events.Add(Event("__InstanceCreationEvent", p.Value));
					}
				}
				foreach (DictionaryEntry p in last)
				{
					if (!now.ContainsKey(p.Key))
					{
						events.Add(Event("__InstanceDeletionEvent", p.Value));
					}
				}
				last = now;
				foreach (ManagementBaseObject e in events)
				{
					if (stop.WaitOne(0))
					{
						return;
					}
					EventArrivedEventHandler handler = EventArrived;
					if (handler != null)
					{
						handler(this, new EventArrivedEventArgs(e));
					}
				}
			}
		}

		private static ManagementBaseObject Event(string className, object target)
		{
			ManagementBaseObject e = new ManagementBaseObject(className);
			e.Properties.Add("TargetInstance", target);
			return e;
		}

		protected override void Dispose(bool disposing)
		{
			Stop();
			base.Dispose(disposing);
		}
	}
}

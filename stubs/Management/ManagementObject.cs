// Stand-in for Windows Management Instrumentation (System.Management): the WMI object model
// (objects, properties, classes, collections), filled from this machine's /proc and /sys.
using System;
using System.Collections;
using System.ComponentModel;

namespace System.Management
{
	/// <summary>
	/// The path of a WMI object; only the class name is kept.
	/// </summary>
	public class ManagementPath
	{
		private string className;

		public ManagementPath(string className)
		{
			this.className = className;
		}

		public string ClassName
		{
			get { return className; }
		}
	}

	/// <summary>
	/// One named property of a WMI object.
	/// </summary>
	public class PropertyData
	{
		private string name;
		private object value;

		internal PropertyData(string name, object value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name
		{
			get { return name; }
		}

		public object Value
		{
			get { return value; }
		}
	}

	/// <summary>
	/// The properties of a WMI object. Names are case-insensitive, as in WMI.
	/// </summary>
	public class PropertyDataCollection
	{
		private Hashtable properties = new Hashtable(StringComparer.OrdinalIgnoreCase);

		internal void Add(string name, object value)
		{
			properties[name] = new PropertyData(name, value);
		}

		/// <summary>
		/// An unknown name throws, as WMI's "Not found".
		/// </summary>
		public PropertyData this[string propertyName]
		{
			get
			{
				PropertyData data = (PropertyData)properties[propertyName];
				if (data == null)
				{
					throw new ArgumentException("Not found", propertyName);
				}
				return data;
			}
		}
	}

	/// <summary>
	/// A WMI object or event: a class path and its properties.
	/// </summary>
	public class ManagementBaseObject : Component
	{
		private ManagementPath classPath;
		private PropertyDataCollection properties = new PropertyDataCollection();

		internal ManagementBaseObject(string className)
		{
			classPath = new ManagementPath(className);
		}

		public ManagementPath ClassPath
		{
			get { return classPath; }
		}

		public PropertyDataCollection Properties
		{
			get { return properties; }
		}
	}

	/// <summary>
	/// A WMI instance whose methods can be invoked.
	/// </summary>
	public class ManagementObject : ManagementBaseObject
	{
		internal ManagementObject(string className) : base(className)
		{
		}

		/// <summary>
		/// Only Win32_Process.GetOwner is provided: args[0] gets the account name of the process's
		/// real user id (from /etc/passwd) and args[1] this machine's name. Returns 0, WMI's
		/// success code.
		/// </summary>
		public object InvokeMethod(string methodName, object[] args)
		{
			if (ClassPath.ClassName != "Win32_Process" || methodName != "GetOwner")
			{
				throw new NotSupportedException(ClassPath.ClassName + "." + methodName);
			}
			uint pid = (uint)Properties["ProcessId"].Value;
			args[0] = Win32Provider.OwnerName(pid);
			args[1] = Win32Provider.HostName();
			return 0u;
		}
	}

	/// <summary>
	/// A WMI class, whose instances are read from this machine.
	/// </summary>
	public class ManagementClass : ManagementObject
	{
		static ManagementClass()
		{
			// The Windows "Memory" performance counter category is published here, before
			// SystemInfo opens it.
			MemoryCounter.Register();
		}

		public ManagementClass(string path) : base(path)
		{
		}

		public ManagementObjectCollection GetInstances()
		{
			return new ManagementObjectCollection(Win32Provider.Instances(ClassPath.ClassName));
		}
	}

	/// <summary>
	/// The result of a query or GetInstances.
	/// </summary>
	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private ArrayList objects;

		internal ManagementObjectCollection(ArrayList objects)
		{
			this.objects = objects;
		}

		public ManagementObjectEnumerator GetEnumerator()
		{
			return new ManagementObjectEnumerator(objects.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
		}

		public class ManagementObjectEnumerator : IEnumerator, IDisposable
		{
			private IEnumerator inner;

			internal ManagementObjectEnumerator(IEnumerator inner)
			{
				this.inner = inner;
			}

			public ManagementBaseObject Current
			{
				get { return (ManagementBaseObject)inner.Current; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				return inner.MoveNext();
			}

			public void Reset()
			{
				inner.Reset();
			}

			public void Dispose()
			{
			}
		}
	}
}

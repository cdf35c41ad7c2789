// Stand-in for System.DirectoryServices (Active Directory searches): hands the LDAP protocol on to
// Mono's Novell.Directory.Ldap client. The default domain controller is the host:port in the
// DALVARIO_LDAP_SERVER environment variable (127.0.0.1:10389 when unset, where stubs/ldap/slapd.sh
// starts one).
using System;
using System.Collections.Specialized;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
	/// <summary>
	/// How deep a search goes below its root; the values are LDAP's scope numbers.
	/// </summary>
	public enum SearchScope
	{
		Subtree = 2
	}

	/// <summary>
	/// A directory object named by an ADsPath: "LDAP://host:port/dn", or "LDAP://dn" and "LDAP://"
	/// for the default domain controller.
	/// </summary>
	public class DirectoryEntry : ComponentModel.Component
	{
		internal string path;

		public DirectoryEntry(string path)
		{
			this.path = path;
		}
	}

	/// <summary>
	/// An LDAP search; without a search root it searches the default domain from the base DN the
	/// server's root DSE names.
	/// </summary>
	public class DirectorySearcher : ComponentModel.Component
	{
		private const string IntegerSyntax = "1.3.6.1.4.1.1466.115.121.1.27";

		private string filter;
		private DirectoryEntry searchRoot;
		private SearchScope searchScope = SearchScope.Subtree;
		private StringCollection propertiesToLoad = new StringCollection();

		public DirectorySearcher()
			: this(null)
		{
		}

		public DirectorySearcher(string filter)
		{
			Filter = filter;
		}

		/// <summary>
		/// The LDAP filter; null or empty means every object.
		/// </summary>
		public string Filter
		{
			get { return filter; }
			set { filter = String.IsNullOrEmpty(value) ? "(objectClass=*)" : value; }
		}

		public DirectoryEntry SearchRoot
		{
			get { return searchRoot; }
			set { searchRoot = value; }
		}

		public SearchScope SearchScope
		{
			get { return searchScope; }
			set { searchScope = value; }
		}

		/// <summary>
		/// The attributes each result carries; empty means all of them.
		/// </summary>
		public StringCollection PropertiesToLoad
		{
			get { return propertiesToLoad; }
		}

		/// <summary>
		/// Connects, searches and returns every entry found; attributes of INTEGER syntax in the
		/// server's schema come back as Int32, the others as strings. An unreachable server throws
		/// LdapException.
		/// </summary>
		public SearchResultCollection FindAll()
		{
			string rest = searchRoot == null ? "" : searchRoot.path.Substring("LDAP://".Length);
			int slash = rest.IndexOf('/');
			string server = slash >= 0 ? rest.Substring(0, slash) : (rest.IndexOf('=') >= 0 ? "" : rest);
			string dn = slash >= 0 ? rest.Substring(slash + 1) : (server == "" ? rest : "");
			if (server == "")
			{
				server = Environment.GetEnvironmentVariable("DALVARIO_LDAP_SERVER");
				if (String.IsNullOrEmpty(server))
				{
					server = "127.0.0.1:10389";
				}
			}
			int colon = server.LastIndexOf(':');
			LdapConnection connection = new LdapConnection();
			if (colon >= 0)
			{
				connection.Connect(server.Substring(0, colon), Int32.Parse(server.Substring(colon + 1)));
			}
			else
			{
				connection.Connect(server, 389);
			}
			try
			{
				if (dn == "")
				{
					LdapEntry rootDse = connection.Read("", new string[] { "defaultNamingContext", "namingContexts" });
					LdapAttribute context = rootDse.getAttribute("defaultNamingContext");
					if (context == null)
					{
						context = rootDse.getAttribute("namingContexts");
					}
					dn = context.StringValue;
				}
				LdapSchema schema = connection.FetchSchema(connection.GetSchemaDN());
				string[] attrs = null;
				if (propertiesToLoad.Count > 0)
				{
					attrs = new string[propertiesToLoad.Count];
					propertiesToLoad.CopyTo(attrs, 0);
				}
				LdapSearchResults found = connection.Search(dn, (int)searchScope, filter, attrs, false);
				SearchResultCollection results = new SearchResultCollection();
				while (found.hasMore())
				{
					SearchResult result = new SearchResult();
					foreach (LdapAttribute attribute in found.next().getAttributeSet())
					{
						bool integer = IsInteger(schema, attribute.Name);
						string[] strings = attribute.StringValueArray;
						object[] values = new object[strings.Length];
						for (int i = 0; i < strings.Length; i++)
						{
							values[i] = integer ? (object)Int32.Parse(strings[i]) : strings[i];
						}
						result.Properties.Add(attribute.Name, values);
					}
					results.Add(result);
				}
				return results;
			}
			finally
			{
				connection.Disconnect();
			}
		}

		/// <summary>
		/// True when the attribute's syntax, or the syntax it inherits, is INTEGER.
		/// </summary>
		private static bool IsInteger(LdapSchema schema, string name)
		{
			LdapAttributeSchema type = schema.getAttributeSchema(name);
			while (type != null && String.IsNullOrEmpty(type.SyntaxString) && !String.IsNullOrEmpty(type.Superior))
			{
				type = schema.getAttributeSchema(type.Superior);
			}
			return type != null && type.SyntaxString != null && type.SyntaxString.Split('{')[0] == IntegerSyntax;
		}
	}
}

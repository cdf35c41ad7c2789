/*
 * Gathers account, domain and printer information from the local machine and the directory, and
 * works out which user owns a process. WindowsManager queries LDAP through
 * System.DirectoryServices and local accounts through NetUserEnum. It returns WindowsUser and
 * WindowsPrinter records whose string fields default to empty. WindowsUser's static methods map a
 * process to a user name by several routes: a process SID via WinStation calls backed by a static
 * SID cache, WMI's GetOwner, or process and thread tokens after enabling the debug privilege.
 * Privilege changes apply to the current process token and last for the rest of the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using DalvaRio.Core.Security;


namespace DalvaRio.Core
{
    public class WindowsManager
    {
        /// <summary>
        /// True when an LDAP search for domain objects on the default binding completes; any
        /// exception yields false. The results are disposed at once because only success matters.
        /// </summary>
        public static bool InDomain
        {
            get
            {
                System.DirectoryServices.DirectoryEntry entry;
                System.DirectoryServices.DirectorySearcher directorySearcher;
                try
                {
                    entry = new System.DirectoryServices.DirectoryEntry("LDAP://");
                    directorySearcher = new System.DirectoryServices.DirectorySearcher("objectCategory=Domain");
                    directorySearcher.FindAll().Dispose();
                    directorySearcher.Dispose();
                    entry.Dispose();
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Opens the current process token for privilege adjustment and enables every named
        /// privilege in one AdjustTokenPrivileges call, returning that call's result. Returns false
        /// if the token cannot be opened. An empty array sends a count of zero.
        /// </summary>
        public static bool EnablePrivileges(string[] priv)
        {
            IntPtr Token;
            if (Win32.OpenProcessToken(Win32.GetCurrentProcess(),
                Win32.TOKEN_ADJUST_PRIVILEGES, out Token))
            {
                TOKEN_PRIVILEGES tkp = new TOKEN_PRIVILEGES();
                tkp.PrivilegeCount = (uint)priv.Length;
                tkp.Privileges = new LUID_AND_ATTRIBUTES[priv.Length];
                for (int i = 0; i < priv.Length; i++)
                {
                    Win32.LookupPrivilegeValue(IntPtr.Zero, priv[i], out tkp.Privileges[i].Luid);
                    tkp.Privileges[i].Attributes = Win32.SE_PRIVILEGE_ENABLED;
                }
                bool res = Win32.AdjustTokenPrivileges(Token, false, ref tkp, 0, IntPtr.Zero, IntPtr.Zero);
                Win32.CloseHandle(Token);
                return res;
            }
            return false;
        }

        public static string MachineName
        {
            get
            {
                return System.Environment.MachineName;
            }
        }


        public static WindowsUser[] GetLocalUsers(string machineName)
        {
            // Ensures exactly two leading backslashes, so "host" and "\\host" both become
            // "\\host".
            machineName = @"\\" + machineName.TrimStart(new char[] {'\\'});
            ArrayList users = new ArrayList();
            int entriesRead;
            int totalEntries;
            int resumeHandle = 0;
            IntPtr bufPtr;
            int evr = 0;
            do
            {
                // Level 2 returns USER_INFO_2 records, FILTER_NORMAL_ACCOUNT limits them to
                // ordinary user accounts, and -1 lets the API size the buffer itself. The loop
                // repeats while the call reports ERROR_MORE_DATA.
                evr = Win32.NetUserEnum(machineName, 2, Win32.FILTER_NORMAL_ACCOUNT,
                                out bufPtr, -1, out entriesRead, out totalEntries, out resumeHandle);
                // The API buffer is read and freed only when entries came back.
                if (entriesRead > 0)
                {
                    USER_INFO_2[] infos = new USER_INFO_2[entriesRead];
                    IntPtr iter = bufPtr;
                    for (int i = 0; i < entriesRead; i++)
                    {
                        infos[i] = (USER_INFO_2)Marshal.PtrToStructure(iter, typeof(USER_INFO_2));
                        // Steps through the returned array one USER_INFO_2 at a time; the long cast
                        // keeps the whole 64-bit address.
                        iter = (IntPtr)((long)iter + Marshal.SizeOf(typeof(USER_INFO_2)));
                        WindowsUser user = new WindowsUser();
                        user.Login = infos[i].Username;
                        user.Name = infos[i].FullName;
                        // Both comment fields are joined with " / ", so two empty comments still
                        // give " / ".
                        user.Description = infos[i].Comment + " / " + infos[i].UserComment;
                        user.Type = infos[i].UserType;
                        // Locked-out accounts are reported as disabled too.
                        user.Disabled = ((infos[i].Flags & Win32.USER_ACCOUNT_DISABLED) == Win32.USER_ACCOUNT_DISABLED)
                            || ((infos[i].Flags & Win32.USER_LOCKOUT) == Win32.USER_LOCKOUT);
                        user.NoPassword = (infos[i].Flags & Win32.USER_ACCOUNT_NO_PASSWD) == Win32.USER_ACCOUNT_NO_PASSWD;
                        users.Add(user);
                    }
                    Win32.NetApiBufferFree(bufPtr);
                }
            } while (evr == Win32.ERROR_MORE_DATA);
            WindowsUser[] res = new WindowsUser[users.Count];
            users.CopyTo(res);
            return res;
        }

        /// <summary>
        /// Collects every value of the name property of each domain object found. An exception
        /// stops the search but keeps names already gathered, so the result may be partial or empty
        /// but is never null.
        /// </summary>
        public static string[] GetDomainList()
        {
            ArrayList domains = new ArrayList();
            try
            {
                System.DirectoryServices.DirectoryEntry entry = new System.DirectoryServices.DirectoryEntry("LDAP://");
                System.DirectoryServices.DirectorySearcher directorySearcher = new System.DirectoryServices.DirectorySearcher("objectCategory=Domain");
                System.DirectoryServices.SearchResultCollection results = directorySearcher.FindAll();
                foreach (System.DirectoryServices.SearchResult domain in results)
                {
                    System.DirectoryServices.ResultPropertyCollection props = domain.Properties;
                    foreach (object prop in props["name"])
                    {
                        domains.Add(prop);
                    }
                }
            }
            catch (Exception)
            { }
            {
                string[] res = new string[domains.Count];
                for (int i = 0; i < domains.Count; i++)
                {
                    res[i] = domains[i].ToString();
                }
                return res;
            }
        }

        /// <summary>
        /// Searches below the directory entry named by dom for print queues that have a name. Each
        /// printer field takes the first value of its property when present and stays empty
        /// otherwise. Search exceptions are not caught here.
        /// </summary>
        public static WindowsPrinter[] GetDomainPrinters(string dom)
        {
            ArrayList printers = new ArrayList();
            System.DirectoryServices.DirectorySearcher directorySearcher = new System.DirectoryServices.DirectorySearcher();
            directorySearcher.SearchRoot = new System.DirectoryServices.DirectoryEntry(dom);

            directorySearcher.Filter = "(&(objectCategory=printQueue)(name=*))";


            directorySearcher.PropertiesToLoad.Add("printername");
            directorySearcher.PropertiesToLoad.Add("shortservername");
            directorySearcher.PropertiesToLoad.Add("portname");
            directorySearcher.PropertiesToLoad.Add("description");
            directorySearcher.PropertiesToLoad.Add("uncname");
            directorySearcher.PropertiesToLoad.Add("location");
            System.DirectoryServices.SearchResultCollection results = directorySearcher.FindAll();

            foreach (System.DirectoryServices.SearchResult result in results)
            {
                WindowsPrinter printer = new WindowsPrinter();
                if (result.Properties["portname"].Count > 0)
                {
                    printer.Port = result.Properties["portname"][0].ToString();
                }
                if (result.Properties["description"].Count > 0)
                {
                    printer.Description = result.Properties["description"][0].ToString();
                }
                if (result.Properties["uncname"].Count > 0)
                {
                    printer.UNC = result.Properties["uncname"][0].ToString();
                }
                if (result.Properties["location"].Count > 0)
                {
                    printer.Location = result.Properties["location"][0].ToString();
                }
                if (result.Properties["shortservername"].Count > 0)
                {
                    printer.Server = result.Properties["shortservername"][0].ToString();
                }
                if (result.Properties["printername"].Count > 0)
                {
                    printer.Name = result.Properties["printername"][0].ToString();
                }
                printers.Add(printer);
            }
            results.Dispose();
            directorySearcher.SearchRoot.Dispose();
            directorySearcher.Dispose();
            {
                WindowsPrinter[] res = new WindowsPrinter[printers.Count];
                printers.CopyTo(res);
                return res;
            }
        }

        /// <summary>
        /// Searches the subtree of the searcher's default root for objects of both user class and
        /// user category. The display name comes from the first available of cn, name,
        /// displayprintable, displayname, or given name plus surname; if none exists, Name stays
        /// empty.
        /// </summary>
        public static WindowsUser[] GetDomainUsers(string dom)
        {
            ArrayList users = new ArrayList();
            System.DirectoryServices.DirectorySearcher directorySearcher = new System.DirectoryServices.DirectorySearcher("");
            directorySearcher.Filter = "(&(objectClass=user)(objectCategory=user))";
            directorySearcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            directorySearcher.PropertiesToLoad.Add("cn");
            directorySearcher.PropertiesToLoad.Add("name");
            directorySearcher.PropertiesToLoad.Add("displayname");
            directorySearcher.PropertiesToLoad.Add("displayprintable");
            directorySearcher.PropertiesToLoad.Add("displayname");
            directorySearcher.PropertiesToLoad.Add("givenname");
            directorySearcher.PropertiesToLoad.Add("samaccountname");
            directorySearcher.PropertiesToLoad.Add("description");
            directorySearcher.PropertiesToLoad.Add("useraccountcontrol");

            System.DirectoryServices.SearchResultCollection results = directorySearcher.FindAll();
            foreach (System.DirectoryServices.SearchResult result in results)
            {
                WindowsUser user = new WindowsUser();
                if (result.Properties["cn"].Count > 0)
                {
                    user.Name = result.Properties["cn"][0].ToString();
                }
                else if (result.Properties["name"].Count > 0)
                {
                    user.Name = result.Properties["name"][0].ToString();
                }
                else if (result.Properties["displayprintable"].Count > 0)
                {
                    user.Name = result.Properties["displayprintable"][0].ToString();
                }
                else if (result.Properties["displayname"].Count > 0)
                {
                    user.Name = result.Properties["displayname"][0].ToString();
                }
                else if(result.Properties["givenname"].Count > 0 && result.Properties["sn"].Count > 0)
                {
                    user.Name = result.Properties["givenname"][0].ToString() + " " + 
                        result.Properties["sn"][0].ToString();
                }

                if (result.Properties["samaccountname"].Count > 0)
                {
                    user.Login = result.Properties["samaccountname"][0].ToString();
                }
                if (result.Properties["useraccountcontrol"].Count > 0)
                {
                    // useraccountcontrol is read as an int and tested with the same disabled,
                    // lockout and no-password flags as local accounts.
                    int ac = (int)result.Properties["useraccountcontrol"][0];
                    user.Disabled = ((ac & Win32.USER_ACCOUNT_DISABLED) == Win32.USER_ACCOUNT_DISABLED)
                            || ((ac & Win32.USER_LOCKOUT) == Win32.USER_LOCKOUT);
                    user.NoPassword = (ac & Win32.USER_ACCOUNT_NO_PASSWD) == Win32.USER_ACCOUNT_NO_PASSWD;                    
                }
                if (result.Properties["description"].Count > 0)
                {
                    user.Description = result.Properties["description"][0].ToString();
                }
                // Every directory result is typed as an Active Directory user.
                user.Type = WindowsUserType.ActiveDirectoryUser;
                users.Add(user);
            }
            results.Dispose();
            directorySearcher.Dispose();
            {
                WindowsUser[] res = new WindowsUser[users.Count];
                users.CopyTo(res);
                return res;
            }
        }

        /// <summary>
        /// Enables only SE_DEBUG_NAME on the current process token. Returns false if the privilege
        /// cannot be looked up, the token cannot be opened or the adjustment fails. The token
        /// handle is closed after both adjustment outcomes.
        /// </summary>
        public static bool SetHighPrivilegesToCurrentProcess()
        {
            IntPtr pThisProcess = Win32.GetCurrentProcess();
            IntPtr hToken;
            TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES();
            LUID luid = new LUID();
            if (!Win32.LookupPrivilegeValue(IntPtr.Zero, Win32.SE_DEBUG_NAME, out luid))
            {
                return false;
            }
            // Открытие дескриптора доступа к маркеру текущего процесса
            if (!Win32.OpenProcessToken(pThisProcess,
                                Win32.TOKEN_ADJUST_PRIVILEGES,
                                out hToken))
            {
                return false;
            }
            tp.PrivilegeCount = 1;
            tp.Privileges = new LUID_AND_ATTRIBUTES[1];
            tp.Privileges[0].Attributes = Win32.SE_PRIVILEGE_ENABLED;
            tp.Privileges[0].Luid = luid;
            if (!Win32.AdjustTokenPrivileges(
                                hToken,
                                false,
                                ref tp,
                                (uint)Marshal.SizeOf(tp),
                                IntPtr.Zero,
                                IntPtr.Zero))
            {
                Win32.CloseHandle(hToken);
                return false;
            }
            Win32.CloseHandle(hToken);
            return true;
        }
    }
    //-------------------------------------
    public class WindowsUser
    {
        /// <summary>
        /// Access masks passed to OpenThread and OpenThreadToken in GetUserNameByProcessHandle.
        /// </summary>
        private const uint THREAD_QUERY_ACCESS = 0x00000840;
        private const uint TOKEN_QUERY_READ_CONTROL = 0x00020008;

        /// <summary>
        /// Public fields default to empty strings, so ToString and concatenation never meet null
        /// from a fresh object.
        /// </summary>
        public String Name = "";
        public String Login = "";
        public String Description = "";
        public WindowsUserType Type = WindowsUserType.ActiveDirectoryUser;
        public bool Disabled;
        public bool NoPassword;

        /// <summary>
        /// Identity is login plus type only. The same login as a local account and as a directory
        /// account gives two different users, while records with equal login and type are equal
        /// whatever their names or flags.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is WindowsUser)) { return false; }
            WindowsUser user = (WindowsUser)obj;
            bool res = true;
            res &= user.Login == this.Login;
            res &= user.Type == this.Type;
            return res;
        }

        /// <summary>
        /// The hash is built from login and type, the fields Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.Login + " [" + this.Type.ToString() + "]").GetHashCode();
        }

        public override string ToString()
        {
            // Example: Name "Test", Login "test", type ActiveDirectoryUser, an empty description
            // and Disabled set give "Test [test] [ActiveDirectoryUser] () disabled".
            return this.Name + " [" + this.Login + "] [" + this.Type.ToString() + "] (" + this.Description + ")" +
                (this.Disabled ? " disabled" : "") + (this.NoPassword ? " nopass" : "");
        }
        /// <summary>
        /// Resolves a SID on the local system ("."). The sizes start at zero, so the first call is
        /// expected to fail and report the lengths needed; the buffers are then grown and the call
        /// repeated. Any failure yields an empty string.
        /// </summary>
        public static string GetUserNameBySid(IntPtr Sid)
        {
            bool b = false;
            System.Text.StringBuilder Username = new System.Text.StringBuilder(1024);
            System.Text.StringBuilder Domain = new System.Text.StringBuilder(1024);
            Int32 UserSize = 0;
            Int32 DomainSize = 0;
            SID_NAME_USE SidType;
            b = Win32.LookupAccountSid(
                ".",
                Sid,
                Username,
                ref UserSize,
                Domain,
                ref DomainSize,
                out SidType);
            if (!b)
            {
                Username.EnsureCapacity(UserSize);
                Domain.EnsureCapacity(DomainSize);
                b = Win32.LookupAccountSid(
                    ".",
                    Sid,
                    Username,
                    ref UserSize,
                    Domain,
                    ref DomainSize,
                    out SidType);
                if (b)
                {
                    return Username.ToString();
                }
            }
            return "";
        }

        public static string GetUserNameByToken(IntPtr hToken)
        {
            Boolean b = false;
            uint RequiredBufferSize = 0;
            IntPtr pTokenUser = IntPtr.Zero;
            TOKEN_USER TokenUser = new TOKEN_USER();
            // Size query: with no buffer, the call only writes the byte count the TOKEN_USER data
            // needs.
            Win32.GetTokenInformation(
                hToken,
                TOKEN_INFORMATION_CLASS.TokenUser,
                IntPtr.Zero,
                0,
                out RequiredBufferSize);
            // The SID read from this block must remain valid until GetUserNameBySid returns, so
            // the block is freed only after that.
            pTokenUser = Marshal.AllocHGlobal((int)RequiredBufferSize);
            b = Win32.GetTokenInformation(
                hToken,
                TOKEN_INFORMATION_CLASS.TokenUser,
                pTokenUser,
                RequiredBufferSize,
                out RequiredBufferSize);
            string res = "";
            if (b)
            {
                TokenUser = (TOKEN_USER)Marshal.PtrToStructure(pTokenUser, typeof(TOKEN_USER));
                res = GetUserNameBySid(TokenUser.User.Sid);
            }
            Marshal.FreeHGlobal(pTokenUser);
            return res;
        }

        /// <summary>
        /// One cached lookup result, keyed in UserNameCache by the same SID string it stores.
        /// </summary>
        private struct UserNameCacheItem
        {
            public string Domain;
            public string Username;
            public string Sid;
        }

        /// <summary>
        /// Static map from string SID to UserNameCacheItem, shared by all callers and never emptied
        /// in this class, so each distinct account is looked up only once.
        /// </summary>
        private static SortedList UserNameCache = new SortedList();

        /// <summary>
        /// Builds the owner SID in unmanaged memory, converts it to string form and answers from
        /// the cache when possible. Otherwise it looks the name up with 256-character buffers and
        /// caches the result, even an empty one.
        /// </summary>
        public static void GetUserNameByProcessId(int pid, System.Runtime.InteropServices.ComTypes.FILETIME proStartTime, out string name, out string domain)
        {
            // выделяем буфер
            byte[] sid = new byte[0];
            int lengh = 0;
            IntPtr pu;
            // Process ids below 4 get the LocalSystem SID instead of being queried.
            if (pid < 4)
            {
                pu = IntPtr.Zero;
                lengh = 0;
                // Two-step pattern: the first call with no buffer reports the SID length, and the
                // second fills the allocated block.
                Win32.CreateWellKnownSid(WellKnownSIDType.WinLocalSystemSid, IntPtr.Zero, pu, ref lengh);
                pu = Marshal.AllocHGlobal(lengh);
                Win32.CreateWellKnownSid(WellKnownSIDType.WinLocalSystemSid, IntPtr.Zero, pu, ref lengh);
            }
            else
            {
                // Same two-step pattern: the empty array yields the length, then a sized array
                // receives the SID. The process start time is passed along with the pid.
                Win32.WinStationGetProcessSid(IntPtr.Zero, pid, proStartTime, sid, ref lengh);
                sid = new byte[lengh];
                Win32.WinStationGetProcessSid(IntPtr.Zero, pid, proStartTime, sid, ref lengh);

                // преобразование в поддерживаемый формат
                pu = Marshal.AllocHGlobal(lengh);
                Marshal.Copy(sid, 0, pu, lengh);
            }


            // узнаем имя по SID -у
            string strSid = "";
            Win32.ConvertSidToStringSid(pu, ref strSid);            
            // On a cache hit, the unmanaged SID is freed before returning.
            if (UserNameCache.ContainsKey(strSid))
            {
                UserNameCacheItem item = (UserNameCacheItem)UserNameCache[strSid];
                Marshal.FreeHGlobal(pu);
                name = item.Username;
                domain = item.Domain;
                return;
            }

            int size = 256;
            int domlenght = 256;
            System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder(size);
            System.Text.StringBuilder domainBuilder = new System.Text.StringBuilder(domlenght);
            SID_NAME_USE sidnameuse = SID_NAME_USE.SidTypeUser;
            Win32.LookupAccountSid(".", pu, nameBuilder, ref size, domainBuilder, ref domlenght, out sidnameuse);
            // Both the copied and the well-known SID are freed here.
            Marshal.FreeHGlobal(pu);
            name = nameBuilder.ToString();
            domain = domainBuilder.ToString();
            UserNameCacheItem newItem = new UserNameCacheItem();
            newItem.Username = name;
            newItem.Domain = domain;
            newItem.Sid = strSid;
            UserNameCache.Add(strSid, newItem);            
        }

        /// <summary>
        /// Starts from SYSTEM in NT AUTHORITY and replaces these with the owner that WMI's GetOwner
        /// reports; its output array holds the user at index 0 and the domain at index 1. For a pid
        /// above 8 one process is queried; otherwise every process with id up to 8 is, and the last
        /// one listed wins. Any exception leaves the values set so far.
        /// </summary>
        static public void GetUserNameByProcessIdWMI(int pid, out string name, out string domain)
        {
            string username = "SYSTEM";
            string userdomain = "NT AUTHORITY";
            name = username;
            domain = userdomain;
            try
            {
                System.Management.ObjectQuery oquery;
                if (pid > 8)
                {
                    oquery = new System.Management.ObjectQuery(
                        "SELECT * FROM Win32_Process WHERE ProcessID=" + pid);
                }
                else
                {
                    oquery = new System.Management.ObjectQuery(
                        "SELECT * FROM Win32_Process WHERE ProcessID<=8");
                }
                System.Management.ManagementObjectSearcher searcher =
                    new System.Management.ManagementObjectSearcher(oquery);
                System.Management.ManagementObjectCollection processList = searcher.Get();
                foreach (System.Management.ManagementObject obj in processList)
                {
                    string[] Args = new string[2];
                    obj.InvokeMethod("GetOwner", Args);
                    // A null output keeps the previous value, so in the up-to-8 case user and
                    // domain may come from different processes.
                    if (Args[0] != null)
                    {
                        username = Args[0];
                    }

                    if (Args[1] != null)
                    {
                        userdomain = Args[1];
                    }
                    name = username;
                    domain = userdomain;
                }
            }
            catch
            {
                // если процесс был завершен во время получения информации
            }
        }

        /// <summary>
        /// Enables the debug privilege, then reports SYSTEM for pid 8 or below. Otherwise it reads
        /// the user from the process token. If that token cannot be opened, it tries each thread's
        /// token in turn and returns the first name found, or an empty string when none opens.
        /// </summary>
        public static string GetUserNameByProcessHandle(ProcessThreadCollection threads, IntPtr hProcess, Int32 pid)
        {
            WindowsManager.SetHighPrivilegesToCurrentProcess();

            if (pid <= 8)
            {
                return "SYSTEM";
            }

            IntPtr hToken = IntPtr.Zero;

            if (Win32.OpenProcessToken(hProcess, Win32.TOKEN_QUERY, out hToken))
            {
                string res = GetUserNameByToken(hToken);
                Win32.CloseHandle(hToken);
                return res;
            }
            else
            {
                foreach (ProcessThread thr in threads)
                {
                    IntPtr hThread = Win32.OpenThread(THREAD_QUERY_ACCESS, true, thr.Id);
                    if (!hThread.Equals(IntPtr.Zero))
                    {
                        // OpenThreadToken fails for threads that hold no impersonation token; such
                        // threads are skipped after their handle is closed.
                        if (Win32.OpenThreadToken(hThread,
                            TOKEN_QUERY_READ_CONTROL,
                            true, out hToken))
                        {
                            string res = GetUserNameByToken(hToken);
                            Win32.CloseHandle(hThread);
                            Win32.CloseHandle(hToken);
                            return res;
                        }
                        else
                        {
                            Win32.CloseHandle(hThread);
                        }
                    }
                }
            }
            return "";
        }
    }
    //-----------------
    public class WindowsPrinter
    {
        /// <summary>
        /// Printer fields start empty and are overwritten only by properties the directory returns.
        /// </summary>
        public String Name = "";
        public String Port = "";
        public String Server = "";
        public String Description = "";
        public String Location = "";
        public String UNC = "";        
    }
}

// Stand-in for Windows sc.exe: creates, describes and deletes services in the service database
// the System.ServiceProcess stand-in reads (HKLM\SYSTEM\CurrentControlSet\Services\<name>).
//   sc create <name> binPath= "<command>" [DisplayName= "<text>"] [start= auto|demand|disabled] [type= own|share]
//   sc description <name> "<text>"
//   sc delete <name>
using System;
using Microsoft.Win32;

namespace DalvaRio.Stubs.Sc
{
    public class Program
    {
        private const string ServicesKey = "SYSTEM\\CurrentControlSet\\Services\\";

        public static int Main(string[] args)
        {
            string command = args.Length > 1 ? args[0].ToLower() : "";
            if (command == "create" && args.Length % 2 == 0)
                return Create(args);
            if (command == "description" && args.Length == 3)
                return Change(args[1], "ChangeServiceConfig2", args[2]);
            if (command == "delete" && args.Length == 2)
                return Change(args[1], "DeleteService", null);
            Console.WriteLine("Usage:");
            Console.WriteLine("  sc create <name> binPath= \"<command>\" [DisplayName= \"<text>\"] [start= auto|demand|disabled] [type= own|share]");
            Console.WriteLine("  sc description <name> \"<text>\"");
            Console.WriteLine("  sc delete <name>");
            return 1;
        }

        /// <summary>
        /// Options come as "name=" followed by the value, as with Windows sc. Defaults: demand
        /// start, own process.
        /// </summary>
        private static int Create(string[] args)
        {
            string binPath = null, displayName = null;
            int start = 3, type = 16;
            for (int i = 2; i < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i].ToLower())
                {
                    case "binpath=": binPath = value; break;
                    case "displayname=": displayName = value; break;
                    case "start=": start = Array.IndexOf(new string[] { "auto", "demand", "disabled" }, value.ToLower()) + 2; break;
                    case "type=": type = value.ToLower() == "share" ? 32 : value.ToLower() == "own" ? 16 : 0; break;
                    default: return Main(new string[0]);
                }
            }
            if (binPath == null || start < 2 || type == 0)
                return Main(new string[0]);
            if (Registry.LocalMachine.OpenSubKey(ServicesKey + args[1]) != null)
                return Fail("CreateService", 1073, "The specified service already exists.");
            RegistryKey k = Registry.LocalMachine.CreateSubKey(ServicesKey + args[1]);
            k.SetValue("Type", type, RegistryValueKind.DWord);
            k.SetValue("Start", start, RegistryValueKind.DWord);
            k.SetValue("ImagePath", binPath);
            if (displayName != null)
                k.SetValue("DisplayName", displayName);
            k.Close();
            Console.WriteLine("[SC] CreateService SUCCESS");
            return 0;
        }

        /// <summary>
        /// Sets the description, or deletes the service when description is null.
        /// </summary>
        private static int Change(string name, string call, string description)
        {
            RegistryKey k = Registry.LocalMachine.OpenSubKey(ServicesKey + name, true);
            if (k == null)
                return Fail("OpenService", 1060, "The specified service does not exist as an installed service.");
            if (description != null)
                k.SetValue("Description", description);
            k.Close();
            if (description == null)
                Registry.LocalMachine.DeleteSubKeyTree(ServicesKey + name);
            Console.WriteLine("[SC] " + call + " SUCCESS");
            return 0;
        }

        private static int Fail(string call, int code, string message)
        {
            Console.WriteLine("[SC] " + call + " FAILED " + code + ":");
            Console.WriteLine();
            Console.WriteLine(message);
            return 1;
        }
    }
}

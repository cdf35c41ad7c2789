/*
 * Supplies icons for file names and caches them per executable path or per extension. It also
 * converts icons and images to and from Base64 text. GetIcon checks the cache and falls back to
 * _GetIcon, which asks the shell through Win32 calls and uses embedded default icons on failure.
 * SerializeImage and DeserializeImage share one layout (width, height, then every pixel row by
 * row), so text from one reads back in the other. CleanShellIconCache changes a registry value and
 * broadcasts settings changes so the shell rebuilds its icons.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing.Imaging;
using System.Threading;

using DalvaRio.Utils;
using DalvaRio.Core.Security;

namespace DalvaRio.Core
{
    public class IconCache
    {
        private const string OFFSET_STRING_FORMAT = "0000000000";

        /// <summary>
        /// Index for GetSystemMetrics that yields the default icon width in pixels. It is used when
        /// the registry holds no icon size.
        /// </summary>
        private const int SM_CXICON = 11;

        private Hashtable cache;

        public IconCache()
        {
            cache = new Hashtable();
        }

        public void Clear()
        {
            cache.Clear();
        }

        /// <summary>
        /// Executables carry their own icons, so each path is cached separately. Other files share
        /// one entry per lower-cased extension, so "a.TXT" and "b.txt" both use key "txt". A hit
        /// returns the same Icon object every time, so disposing it affects later callers.
        /// </summary>
        public Icon GetIcon(string filename)
        {
            string ext = FileUtil.GetExt(filename).ToLower();
            string key = "";
            if (ext == "exe")
            {
                key = filename;
                if (cache.ContainsKey(filename))
                {
                    return (Icon)cache[filename];
                }
            }
            else
            {
                key = ext;
                if (cache.ContainsKey(ext))
                {
                    return (Icon)cache[ext];
                }
            }
            Icon res = _GetIcon(filename);
            cache.Add(key, res);
            return res;
        }

        private static Color TRANSPARENT_REPLACEMENT = Color.FromArgb(0xff, 10, 20, 30);
        private static Color TRANSPARENT = Color.Transparent;

        private Icon _GetIcon(string fileName)
        {
            string ext = FileUtil.GetExt(fileName).ToLower();
            // The names idle and system, in any letter case, and the empty name get the default
            // executable icon without any shell call.
            if (fileName.ToLower() == "idle" || fileName.ToLower() == "system" || fileName.Equals(String.Empty))
            {
                return (Icon)Core.Resources.defaultExeIcon.Clone();
            }            
            else if (ext == "exe")
            {
                sbyte extracted;
                try
                {
                    IntPtr[] icons = new IntPtr[1];
                    icons[0] = IntPtr.Zero;
                    // Only the small-icon array is filled here, asking for one icon at index 0. A
                    // count of zero or an exception leads to the default executable icon.
                    extracted = Win32.ExtractIconEx(fileName, 0, null, icons, 1);
                    if (extracted > 0)
                    {
                        Icon icon = Icon.FromHandle(icons[0]);
                        // Icon.FromHandle does not take ownership, so the icon is cloned before
                        // DestroyIcon releases the native handle.
                        Icon clonedIcon = (Icon)icon.Clone();
                        Win32.DestroyIcon(icons[0].ToInt32());
                        return clonedIcon;
                    }
                }
                catch (Exception)
                {
                }
                return (Icon)Core.Resources.defaultExeIcon.Clone();
            }
            else
            {
                SHFILEINFO shinfo = new SHFILEINFO();
                
                // The shell is asked for a small, shell-sized icon. If no handle comes back, or
                // cloning throws, the default document icon is returned.
                Win32.SHGetFileInfo(fileName, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo),
                        (uint)(Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON | Win32.SHGFI_SHELLICONSIZE));
                if (shinfo.hIcon != IntPtr.Zero)
                {
                    try
                    {
                        Icon icon = Icon.FromHandle(shinfo.hIcon);
                        object clonedIcon = icon.Clone();
                        Win32.DestroyIcon(shinfo.hIcon.ToInt32());
                        return (Icon)clonedIcon;
                    }
                    catch (Exception)
                    {}
                }
            }
            return (Icon)Core.Resources.defaultIcon.Clone();
        }

        /// <summary>
        /// Refreshes the shell icon cache: temporarily changes "Shell Icon Size"
        /// under "Control Panel\\Desktop\\WindowMetrics" and broadcasts a settings change
        /// to all top-level windows, then restores the old value.
        /// </summary>
        /// <param name="timeOut">Timeout for each broadcast message</param>
        public static void CleanShellIconCache(uint timeOut)
        {
            string registryPath = "Control Panel\\Desktop\\WindowMetrics";
            string keyName = "Shell Icon Size";


            Microsoft.Win32.RegistryKey rkey;
            rkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryPath);
            // The starting value is the system icon width, replaced by the registry value if one
            // exists. A stored "0" is treated as 32.
            string oldvalue = Win32.GetSystemMetrics(SM_CXICON).ToString();
            oldvalue = rkey.GetValue(keyName, oldvalue).ToString();
            oldvalue = oldvalue.Equals("0") ? "32" : oldvalue;
            // Example: a stored "32" becomes "33" for the first broadcast and is written back as
            // "32" before the second, so the shell sees two size changes. A non-numeric value
            // makes Convert.ToInt32 throw before anything is written.
            string newvalue = (Convert.ToInt32(oldvalue) + 1).ToString();
            rkey.SetValue(keyName, newvalue);
            IntPtr status = IntPtr.Zero;
            Win32.SendMessageTimeout(new IntPtr(Win32.HWND_BROADCAST),
                Win32.WM_SETTINGCHANGE, new IntPtr(Win32.SPI_SETNONCLIENTMETRICS), IntPtr.Zero,
                SendMessageTimeoutFlags.SMTO_NOTIMEOUTIFNOTHUNG, timeOut, out status);
            rkey.SetValue(keyName, oldvalue);
            Win32.SendMessageTimeout(new IntPtr(Win32.HWND_BROADCAST),
                Win32.WM_SETTINGCHANGE, new IntPtr(Win32.SPI_SETNONCLIENTMETRICS), IntPtr.Zero,
                SendMessageTimeoutFlags.SMTO_NOTIMEOUTIFNOTHUNG, timeOut, out status);
            rkey.Close();
        }

        /// <summary>
        /// An empty string stands for a null icon, and DeserializeIcon turns it back into null.
        /// </summary>
        public static string SerializeIcon(Icon icon)
        {
            if (icon == null)
            {
                return "";
            }
            string res = "";

            Bitmap bitmap = icon.ToBitmap();
            res = SerializeImage(bitmap);
            bitmap.Dispose();            

            return res;
        }

        public static Icon DeserializeIcon(string base64)
        {
            if (base64 == "")
            {
                return null;
            }
            Bitmap bitmap = DeserializeImage(base64);

            // GetHicon creates a native icon that an Icon from FromHandle does not own, so the
            // clone is taken before DestroyIcon releases it, as in GetIcon.
            IntPtr hicon = bitmap.GetHicon();
            Icon ico = (Icon)Icon.FromHandle(hicon).Clone();
            Win32.DestroyIcon(hicon);
            bitmap.Dispose();
            return ico;
        }
        
        public static string SerializeImage(Image image)
        {
            if (image == null)
            {
                return "";
            }
            string res = "";
            DALDADEXMemoryStream stream = new DALDADEXMemoryStream();
            Bitmap bitmap = new Bitmap(image);

            // Layout: width and height first, then one color per pixel, row by row from the top. A
            // 16 by 16 image stores 256 colors.
            stream.Write(bitmap.Width);
            stream.Write(bitmap.Height);

            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    stream.Write(bitmap.GetPixel(x, y));
                }
            }
            // GetBuffer returns the whole internal buffer, so the capacity is first cut to the
            // written length; otherwise unused trailing bytes would be encoded too.
            stream.Capacity = (int)stream.Length;
            res = Convert.ToBase64String(stream.GetBuffer());
            bitmap.Dispose();
            stream.Close();
            stream.Dispose();
            return res;
        }

        public static Bitmap DeserializeImage(string base64)
        {
            if (base64 == "")
            {
                return null;
            }
            DALDADEXMemoryStream stream = new DALDADEXMemoryStream(Convert.FromBase64String(base64));
            int width = stream.ReadInt32();
            int height = stream.ReadInt32();
            // Colors are read in write order and placed with x running fastest, so pixel (x, y)
            // takes index y * width + x.
            Color[] colors = stream.ReadColorArray(width*height);
            Bitmap res = new Bitmap(width, height);

            int scanCounter = 0;
            for (int y = 0; y < res.Height; y++)
            {
                for (int x = 0; x < res.Width; x++)
                {
                    res.SetPixel(x, y, colors[scanCounter]);
                    scanCounter++;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the first installed encoder whose extension list contains bmp, ignoring case, or
        /// null if none does. GetGifIci does the same for gif.
        /// </summary>
        public static ImageCodecInfo GetBmpIci()
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo encoder in encoders)
            {
                if (encoder.FilenameExtension.IndexOf("bmp", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    return encoder;
                }
            }
            return null;
        }

        public static ImageCodecInfo GetGifIci()
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo encoder in encoders)
            {
                if (encoder.FilenameExtension.IndexOf("gif", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    return encoder;
                }
            }
            return null;
        }
    }
}

/*
 * Turns autostart on or off by writing or deleting a value, named after the executable's file name
 * without extension, under the current user's Run key.
 */
using System.IO;
using Microsoft.Win32;

namespace Utility
{
    /// <summary>
    /// 开机启动：the program's entry under HKCU\Software\Microsoft\Windows\CurrentVersion\Run.
    /// </summary>
    public class Register
    {
        public void StartUp(string exePath, bool on)
        {
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
            {
                string name = Path.GetFileNameWithoutExtension(exePath);
                if (on)
                {
                    run.SetValue(name, exePath);
                }
                else
                {
                    // Passing false makes a missing value a no-op instead of an exception, so
                    // turning autostart off twice is harmless.
                    run.DeleteValue(name, false);
                }
            }
        }
    }
}

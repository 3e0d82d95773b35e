/*
 * Setup-engine hooks: after install, the "version" parameter is written to Version.txt inside the
 * "path" folder, and after uninstall that folder is deleted with all its contents.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Configuration.Install;

namespace UninstalActions
{
    [RunInstaller(true)]
    public class UninstalActions : Installer
    {
        // При удалении - чистит папку программы
        protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
        {
            // Any error is swallowed, so a missing folder does not fail the uninstall.
            try
            {
                Directory.Delete(this.Context.Parameters["path"], true);
            }
            catch { }
        }
        // Создание файла
        protected override void OnAfterInstall(System.Collections.IDictionary savedState)
        {
            string path = this.Context.Parameters["path"];
            // WriteAllText overwrites any existing Version.txt.
            File.WriteAllText(path + Path.DirectorySeparatorChar + "Version.txt", this.Context.Parameters["version"]);
        }
    }
}

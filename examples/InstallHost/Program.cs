// Stands in for the setup program: hands the custom actions "path" and "version"
// and runs the install or the uninstall.
// Usage: InstallHost.exe install DIR VERSION | InstallHost.exe uninstall DIR
using System.Collections;
using System.Configuration.Install;
using System.IO;

namespace InstallHost
{
    public static class Program
    {
        // Mono's Installer.Install/Uninstall are empty; these run the steps that
        // .NET Framework's Installer.Install/Uninstall run (the installer has no child installers).
        class Setup : UninstalActions.UninstalActions
        {
            public void RunInstall(IDictionary state) { OnBeforeInstall(state); OnAfterInstall(state); }
            public void RunUninstall(IDictionary state) { OnBeforeUninstall(state); OnAfterUninstall(state); }
        }

        public static int Main(string[] args)
        {
            var installer = new Setup();
            installer.Context = new InstallContext();
            installer.Context.Parameters["path"] = Path.GetFullPath(args[1]);
            if (args[0] == "install")
            {
                // The setup program creates the folder before its custom actions run
                Directory.CreateDirectory(args[1]);
                installer.Context.Parameters["version"] = args[2];
                installer.RunInstall(new Hashtable());
            }
            else
            {
                installer.RunUninstall(new Hashtable());
            }
            return 0;
        }
    }
}

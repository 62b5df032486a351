using System;
using System.IO;
using Examples;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class WizardTests : IDisposable
    {
        const string Library35Key = @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\FluorineFx 3.5";
        readonly string _library = Path.Combine(Path.GetTempPath(), "fluorinefx-lib");
        readonly string _install = Path.Combine(Path.GetTempPath(), "fluorinefx-install");

        public void Dispose()
        {
            foreach (string key in new[] { WizardHost.LibraryKey, Library35Key, WizardHost.InstallKey })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        [Fact]
        public void WebSiteGetsTheAssembliesTemplatesAndOtherProjects()
        {
            WizardHost.Install(_library, _install);
            Assert.Equal(new[]
            {
                "reference: " + Path.Combine(_library, "FluorineFx.dll"),
                "reference: " + Path.Combine(_library, "FluorineFx.ServiceBrowser.dll"),
                "reference: " + Path.Combine(_library, "log4net.dll"),
                "reference: " + Path.Combine(_library, "ICSharpCode.SharpZipLib.dll"),
                "item folder: " + Path.Combine(_install, "Templates"),
                "project reference: ClassLibrary1"
            }, WizardHost.Run(true));
        }

        [Fact]
        public void WebProjectGetsTheMainAssemblyAlsoFromTheFluorineFx35Folder()
        {
            WizardHost.Install(_library, _install);
            Assert.Equal(new[] { "reference: " + Path.Combine(_library, "FluorineFx.dll") }, WizardHost.Run(false));

            Registry.LocalMachine.DeleteSubKeyTree(WizardHost.LibraryKey);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Library35Key))
                key.SetValue("", _install);
            Assert.Equal(new[] { "reference: " + Path.Combine(_install, "FluorineFx.dll") }, WizardHost.Run(false));
        }
    }
}

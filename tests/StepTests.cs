using GrapeCity.Tools.TelnoVel.Containers;
using GrapeCity.Tools.TelnoVel.Operations;
using GrapeCity.Tools.TelnoVel.Variables;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GrapeCity.Tools.TelnoVel.Tests
{
    /// <summary>
    /// Runs each step as its page does, on this machine's GAC, registry and folders.
    /// </summary>
    public class StepTests
    {
        /// <summary>
        /// Four levels up from the build output; for example, tests/bin/Debug/net472/ resolves to
        /// the folder holding tests, so stubs must sit beside it.
        /// </summary>
        private static readonly string Stubs =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

        private int changed;
        private readonly List<bool> completed = new List<bool>();

        /// <summary>
        /// GlobalVariables is static and shared by every test, so each test starts by resetting the
        /// values that steps read and write.
        /// </summary>
        public StepTests()
        {
            // Cleared so that Contains checks on the log see only this test's output.
            GlobalVariables.Log = string.Empty;
            // Resolved through PATH, so the real gacutil is used.
            GlobalVariables.GacUtilPath = "gacutil";
            // Points at a stub so that no real extension is uninstalled.
            GlobalVariables.VsixInstallerPath = Path.Combine(Stubs, "VSIXInstaller");
        }

        private void OnChanged(object sender, EventArgs e) { changed++; }

        /// <summary>
        /// Assumes ProgressCompleted always raises ProgressCompletedArgs; any other argument type
        /// throws InvalidCastException here.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e) { completed.Add(((ProgressCompletedArgs)e).Success); }

        /// <summary>
        /// Wraps the fragment in a Remove root so it may hold several sibling nodes.
        /// </summary>
        private static void Document(string xml) { GlobalVariables.RemoveDocument = XDocument.Parse("<Remove>" + xml + "</Remove>"); }

        [Fact]
        public void StartFillsTheVariablesFromRemoveXml()
        {
            // Load also creates the temporary folder, which the test removes at the end; the
            // delete is not recursive and throws if Load put files in it.
            GlobalVariables.Load();
            Assert.True(Directory.Exists(GlobalVariables.TempDirectory));
            Assert.NotNull(GlobalVariables.RemoveDocument.Root.Descendants("Registries").FirstOrDefault());
            Assert.NotNull(GlobalVariables.RemoveDocument.Root.Descendants("vsixes").FirstOrDefault());
            Assert.Empty(GlobalVariables.MsiUninstallStrings);
            Directory.Delete(GlobalVariables.TempDirectory);
        }

        [Fact]
        public void UnGacRemovesTheAssemblyFromTheCache()
        {
            var dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xunit.abstractions.dll");
            // Installs a real assembly first so the step has something to remove; exit code 0
            // means gacutil succeeded.
            Assert.Equal(0, MiscOps.RunTool("gacutil", "/i \"" + dll + "\""));
            Document("<Assemblies><GacDll>xunit.abstractions</GacDll></Assemblies>");
            var op = new GacOps();
            op.ProgressChanged += OnChanged;
            op.ProgressCompleted += OnCompleted;
            op.UnGac();
            Assert.Equal(new[] { true }, completed);
            // One GacDll entry gives exactly one progress change.
            Assert.Equal(1, changed);
            // Cleared again so the assertion checks only the listing that follows.
            GlobalVariables.Log = string.Empty;
            MiscOps.RunTool("gacutil", "/l xunit.abstractions");
            Assert.Contains("Number of items = 0", GlobalVariables.Log);
        }

        [Fact]
        public void UnGacFailsWhenGacutilCannotStart()
        {
            GlobalVariables.GacUtilPath = "no-such-gacutil";
            // No Assemblies parent here; the test still expects the GacDll entry to be found and
            // reported as failed.
            Document("<GacDll>Some.Assembly</GacDll>");
            var op = new GacOps();
            op.ProgressCompleted += OnCompleted;
            op.UnGac();
            Assert.Equal(new[] { false }, completed);
            Assert.Contains("Failed: Some.Assembly", GlobalVariables.Log);
        }

        [Fact]
        public void RemoveRegistriesDeletesKeysWithSubkeys()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\TelnoVelTests\A\Sub"))
            {
                key.SetValue("Name", "value");
            }
            Registry.CurrentUser.CreateSubKey(@"Software\TelnoVelTests\B").Close();
            Document(@"<Registries><Key>HKEY_CURRENT_USER\Software\TelnoVelTests\A</Key>
                <Key>HKEY_CURRENT_USER\Software\TelnoVelTests\B</Key>
                <Key>HKEY_CURRENT_USER\Software\TelnoVelTests\Missing</Key></Registries>");
            var op = new RegRemOps();
            op.ProgressChanged += OnChanged;
            op.ProgressCompleted += OnCompleted;
            op.RemoveRegistries();
            Assert.Equal(new[] { true }, completed);
            // The missing key still counts as a progress change and does not fail the step.
            Assert.Equal(3, changed);
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\TelnoVelTests\A"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\TelnoVelTests\B"));
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TelnoVelTests", false);
        }

        [Fact]
        public void RemoveRegistriesFailsOnAnUnknownHiveAndGoesOn()
        {
            Registry.CurrentUser.CreateSubKey(@"Software\TelnoVelTests\B").Close();
            // The unknown hive fails the step, but the key after it must still be deleted.
            Document(@"<Registries><Key>HKEY_NOWHERE\Software\X</Key>
                <Key>HKEY_CURRENT_USER\Software\TelnoVelTests\B</Key></Registries>");
            var op = new RegRemOps();
            op.ProgressCompleted += OnCompleted;
            op.RemoveRegistries();
            Assert.Equal(new[] { false }, completed);
            Assert.Contains("HKEY_NOWHERE", GlobalVariables.Log);
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\TelnoVelTests\B"));
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TelnoVelTests", false);
        }

        [Fact]
        public void RegistryAndVsixStepsSucceedWithoutTheirNode()
        {
            // Neither Registries nor vsixes exists, and both steps must still report success.
            Document("<Msis />");
            var reg = new RegRemOps();
            reg.ProgressCompleted += OnCompleted;
            reg.RemoveRegistries();
            var vsix = new VsixOperations();
            vsix.ProgressCompleted += OnCompleted;
            vsix.UninstallVsix();
            Assert.Equal(new[] { true, true }, completed);
        }

        [Fact]
        public void UninstallMsisRemovesOnlyTheListedProducts()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            // Quoted path; the collected string must match this stored value exactly.
            var listed = "\"" + Path.Combine(Stubs, "msiexec") + "\" /I{11111111-2222-3333-4444-555555555555}";
            using (var key = Registry.LocalMachine.CreateSubKey(uninstall + "TelnoVelTestA"))
            {
                key.SetValue("DisplayName", "Listed Product 2.0");
                key.SetValue("UninstallString", listed);
            }
            using (var key = Registry.LocalMachine.CreateSubKey(uninstall + "TelnoVelTestB"))
            {
                key.SetValue("DisplayName", "Other Product");
                key.SetValue("UninstallString", Path.Combine(Stubs, "msiexec") + " /I{66666666-2222-3333-4444-555555555555}");
            }
            // The keys are under HKLM, so the finally block removes them even when an assertion
            // fails.
            try
            {
                // The match is not exact: "Listed Product" selects "Listed Product 2.0" but not
                // "Other Product".
                Document("<Msis><Msi>Listed Product</Msi></Msis>");
                GlobalVariables.MsiUninstallStrings = MsiOps.CollectUninstallStrings();
                Assert.Equal(new[] { listed }, GlobalVariables.MsiUninstallStrings);
                var op = new MsiOps();
                op.ProgressChanged += OnChanged;
                op.ProgressCompleted += OnCompleted;
                op.UninstallMsis();
                Assert.Equal(new[] { true }, completed);
                Assert.Equal(1, changed);
                Assert.Contains("Removed product {11111111-2222-3333-4444-555555555555}", GlobalVariables.Log);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(uninstall + "TelnoVelTestA", false);
                Registry.LocalMachine.DeleteSubKeyTree(uninstall + "TelnoVelTestB", false);
            }
        }

        [Fact]
        public void UninstallMsisFailsOnAMalformedProductCode()
        {
            // Set directly, which skips collection from the registry.
            GlobalVariables.MsiUninstallStrings = new[] { Path.Combine(Stubs, "msiexec") + " /I{not-a-code}" };
            var op = new MsiOps();
            op.ProgressCompleted += OnCompleted;
            op.UninstallMsis();
            Assert.Equal(new[] { false }, completed);
        }

        [Fact]
        public void RemoveDirectoriesDeletesFoldersWithTheirContents()
        {
            // A GUID name keeps repeated runs from sharing a folder.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "full", "sub"));
            File.WriteAllText(Path.Combine(root, "full", "sub", "file.txt"), "x");
            Environment.SetEnvironmentVariable("TELNOVEL_TEST_ROOT", root);
            // The first entry uses an environment variable and a forward slash; the second does
            // not exist, yet it still counts as a change and does not fail the step.
            Document("<Directories><Directory>%TELNOVEL_TEST_ROOT%/full</Directory>" +
                "<Directory>" + Path.Combine(root, "missing") + "</Directory></Directories>");
            var op = new DirectoryProcessingOps();
            op.ProgressChanged += OnChanged;
            op.ProgressCompleted += OnCompleted;
            op.RemoveDirectories();
            Assert.Equal(new[] { true }, completed);
            Assert.Equal(2, changed);
            Assert.False(Directory.Exists(Path.Combine(root, "full")));
            // A non-recursive delete throws unless root is now empty.
            Directory.Delete(root);
        }

        [Fact]
        public void DeleteDirectoryRemovesTheTemporaryFolder()
        {
            var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(temp);
            File.WriteAllText(Path.Combine(temp, "file.txt"), "x");
            var op = new DirectoryProcessingOps();
            op.ProgressCompleted += OnCompleted;
            op.DeleteDirectory(temp);
            Assert.Equal(new[] { true }, completed);
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void UninstallVsixUninstallsEveryIdentifier()
        {
            Document("<vsixes><Vsix>Ext.One</Vsix><Vsix>Ext.Two</Vsix></vsixes>");
            var op = new VsixOperations();
            op.ProgressChanged += OnChanged;
            op.ProgressCompleted += OnCompleted;
            op.UninstallVsix();
            Assert.Equal(new[] { true }, completed);
            Assert.Equal(2, changed);
            Assert.Contains("Uninstalled Ext.One", GlobalVariables.Log);
            Assert.Contains("Uninstalled Ext.Two", GlobalVariables.Log);
        }

        [Fact]
        public void UninstallVsixFailsOnAnEmptyIdentifierAndGoesOn()
        {
            // The empty identifier fails the step, but Ext.Two must still be uninstalled.
            Document("<vsixes><Vsix /><Vsix>Ext.Two</Vsix></vsixes>");
            var op = new VsixOperations();
            op.ProgressCompleted += OnCompleted;
            op.UninstallVsix();
            Assert.Equal(new[] { false }, completed);
            Assert.Contains("Uninstalled Ext.Two", GlobalVariables.Log);
        }
    }
}

/*
 * Exercises the LanteRix package against a test Host. Each test installs a component library into
 * a temporary directory, sites the package, resets its defaults, and then reads the toolbox tab
 * the package filled. The component classes declared here form that library and cover the cases
 * the package must include or skip. Every test starts with its own registry folder (through
 * MONO_REGISTRY_PATH), a fresh install directory and no product key, and Dispose closes the
 * package and removes both. Further tests check the about-box values and the resource strings.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Vsip.LanteRix;
using Vsip.LanteRix.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VsipLanteRix.Tests
{
    // The component library of these tests: this assembly, copied where the package looks for it.
    public class PlainComponent : Component { }
    /// <summary>
    /// DisplayName replaces the type name, so the item shows as "Renamed component".
    /// </summary>
    [DisplayName("Renamed component")] public class NamedComponent : Component { }
    /// <summary>
    /// The Load test expects no item for this class, nor for the abstract, internal and
    /// constructor-with-parameter classes below.
    /// </summary>
    [ToolboxItem(false)] public class HiddenComponent : Component { }
    [ToolboxItem(typeof(CustomItem))] public class CustomComponent : Component { }
    public abstract class AbstractComponent : Component { }
    internal class InternalComponent : Component { }
    public class NoDefaultConstructorComponent : Component { public NoDefaultConstructorComponent(int size) { } }
    /// <summary>
    /// Used through ToolboxItem(typeof(CustomItem)), so CustomComponent's item shows "Custom
    /// CustomComponent".
    /// </summary>
    public class CustomItem : ToolboxItem
    {
        public CustomItem(Type type) : base(type) { DisplayName = "Custom " + type.Name; }
    }

    public class PackageTests : IDisposable
    {
        static PackageTests()
        {
            // Runs once before any test and points Mono's registry at a new temporary folder, so
            // the Registry.LocalMachine writes of these tests land in a folder of their own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "vsip-tests-registry-" + Guid.NewGuid()));
        }

        readonly string installDir = Path.Combine(Path.GetTempPath(), "vsip-tests-" + Guid.NewGuid());
        readonly LanteRix package = new LanteRix();
        readonly Host host = new Host();
        /// <summary>
        /// Tab and Key are private settings of the package, read through Host.PackageSetting.
        /// </summary>
        string Tab { get { return Host.PackageSetting<string>(package, "categoryTab"); } }
        string Key { get { return Host.PackageSetting<string>(package, "productRegistryKeyName"); } }

        public PackageTests()
        {
            // false means no error when the key is absent; each test starts without a product key.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
        }

        public void Dispose()
        {
            ((IVsPackage)package).Close();
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            if (Directory.Exists(installDir)) Directory.Delete(installDir, true);
        }

        void Install(string edition = "Enterprise", string version = "5.5")
        {
            // The library installed is this test assembly, so the components declared above are
            // what the package loads.
            Host.Install(package, installDir, typeof(PlainComponent).Assembly.Location, edition, version);
        }

        string[] Site(uint flags = (uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS)
        {
            ((IVsPackage)package).SetSite(host);
            ((IVsPackage)package).ResetDefaults(flags);
            // The names are sorted so the asserts do not depend on the order in which items are
            // added.
            return host.Toolbox.GetToolboxItems(Tab).Cast<ToolboxItem>().Select(i => i.DisplayName).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Builds an item for PlainComponent under a chosen name, added to the tab before siting.
        /// </summary>
        ToolboxItem EarlierCopy(string displayName)
        {
            return new ToolboxItem(typeof(PlainComponent)) { DisplayName = displayName };
        }

        [Fact]
        public void Load_BuildsOneItemPerQualifyingComponent()
        {
            Install();
            Assert.Equal(new[] { "Custom CustomComponent", "PlainComponent", "Renamed component" }, Site());
        }

        [Fact]
        public void Load_WithoutProductKey_LoadsNothing()
        {
            Assert.Empty(Site());
        }

        [Fact]
        public void Load_KeyWithoutInstallDir_StopsInitialize()
        {
            Registry.LocalMachine.CreateSubKey(Key).SetValue("Version", "5.5");
            // With a Version but no InstallDir, initialization throws, and the message names the
            // missing value.
            Exception error = Assert.ThrowsAny<Exception>(() => Site());
            Assert.Contains("Unable to find the 'InstallDir' value", error.ToString());
        }

        [Fact]
        public void Load_MissingLibraryFile_StopsInitialize()
        {
            Install();
            // Deleting the install folder after Install leaves the key pointing at a library file
            // that no longer exists.
            Directory.Delete(installDir, true);
            Exception error = Assert.ThrowsAny<Exception>(() => Site());
            Assert.Contains("was not found", error.ToString());
        }

        [Fact]
        public void ToolboxInitialized_ReplacesEarlierCopiesAndSelectsTheTab()
        {
            Install();
            host.Toolbox.AddToolboxItem(EarlierCopy("PlainComponent"), Tab);
            host.Toolbox.AddToolboxItem(EarlierCopy("Unrelated"), Tab);
            host.Toolbox.SelectedCategory = "General";
            // The earlier PlainComponent copy is replaced rather than doubled, the unrelated item
            // stays, and the package's tab becomes selected.
            Assert.Equal(new[] { "Custom CustomComponent", "PlainComponent", "Renamed component", "Unrelated" }, Site());
            Assert.Equal(Tab, host.Toolbox.SelectedCategory);
        }

        [Fact]
        public void ToolboxUpgraded_RemovesEarlierCopiesAndAddsTheItemsAgain()
        {
            Install();
            host.Toolbox.AddToolboxItem(EarlierCopy("Renamed component"), Tab);
            host.Toolbox.SelectedCategory = "General";
            Assert.Equal(new[] { "Custom CustomComponent", "PlainComponent", "Renamed component" },
                Site((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXSETUP));
            Assert.Equal("General", host.Toolbox.SelectedCategory);
        }

        [Fact]
        public void AboutBox_ShowsEditionVersionAndIcon()
        {
            Install();
            Site();
            string name, details, id;
            uint icon, splash;
            package.OfficialName(out name);
            package.ProductDetails(out details);
            package.ProductID(out id);
            package.IdIcoLogoForAboutbox(out icon);
            package.IdBmpSplash(out splash);
            Assert.Equal(Host.PackageSetting<string>(package, "productDetails"), name);
            // The details join the name, the edition and "v" plus the version; the ID is the
            // version alone.
            Assert.Equal(name + " Enterprise Edition v5.5", details);
            Assert.Equal("5.5", id);
            // Icon ID 400 is a VSPackage resource holding an Icon; the splash ID is 0.
            Assert.Equal(400u, icon);
            Assert.Equal(0u, splash);
            Assert.NotNull(new ResourceManager("VSPackage", typeof(LanteRix).Assembly).GetObject("400") as System.Drawing.Icon);
        }

        [Fact]
        public void AboutBox_WithoutEditionAndVersion_ShowsThePlainName()
        {
            Install(null, null);
            Site();
            string details, id;
            package.ProductDetails(out details);
            package.ProductID(out id);
            // Without an edition and version, the details are the plain name and the ID is empty.
            Assert.Equal(Host.PackageSetting<string>(package, "productDetails"), details);
            Assert.Equal("", id);
        }

        [Fact]
        public void GetResourceString_ReturnsThePackageStrings()
        {
            Site();
            ResourceManager resources = new ResourceManager("VSPackage", typeof(LanteRix).Assembly);
            // The number and the "#"-prefixed string form read the same resource.
            Assert.Equal(resources.GetString("100"), LanteRix.GetResourceString(100));
            Assert.Equal(resources.GetString("102"), LanteRix.GetResourceString("#102"));
            Assert.False(string.IsNullOrEmpty(LanteRix.GetResourceString(102)));
        }
    }
}

// Example host program: installs the stand-in component library, sites the package as Visual Studio
// does, raises the toolbox events and prints what the package put into the toolbox and the About box.
using System;
using System.Drawing.Design;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;

namespace Vsip.LanteRix.Example
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // A first argument is made absolute; without one the library goes to a
            // component-library folder under the temp path.
            string installDir = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Path.GetTempPath(), "component-library");
            LanteRix package = new LanteRix();
            // ChartComponents.dll is taken from this program's own folder and installed with
            // edition Standard and version 5.5.
            Host.Install(package, installDir, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChartComponents.dll"), "Standard", "5.5");

            Host host = new Host();
            // The package is driven through IVsPackage as Visual Studio drives it: SetSite comes
            // first, then the toolbox-items and toolbox-setup resets.
            IVsPackage vsPackage = package;
            vsPackage.SetSite(host);
            vsPackage.ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
            vsPackage.ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXSETUP);

            Console.WriteLine("Toolbox tab '{0}' (selected):", host.Toolbox.SelectedCategory);
            // Listing a tab name that holds no items creates that tab empty and prints nothing
            // under the heading.
            foreach (ToolboxItem item in host.Toolbox.GetToolboxItems(host.Toolbox.SelectedCategory))
                Console.WriteLine("  {0} ({1})", item.DisplayName, item.TypeName);

            string name, details, id;
            uint icon, splash;
            package.OfficialName(out name);
            package.ProductDetails(out details);
            package.ProductID(out id);
            package.IdIcoLogoForAboutbox(out icon);
            package.IdBmpSplash(out splash);
            Console.WriteLine("About box: OfficialName={0}; ProductDetails={1}; ProductID={2}; Icon={3}; Splash={4}", name, details, id, icon, splash);
            Console.WriteLine("Resource string 100: {0}", LanteRix.GetResourceString(100));
            // The HRESULT of Close becomes the process exit code, so S_OK exits with 0.
            return vsPackage.Close();
        }
    }
}

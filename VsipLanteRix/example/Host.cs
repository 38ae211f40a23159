// Example host: plays Visual Studio's part for the package. It installs the component library as the
// product's installer would (file and registry values) and sites the package with the services it
// asks for: an in-memory toolbox, a resource manager and the activity log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Vsip.LanteRix.Example
{
    /// <summary>
    /// Serves as the package's site: the package asks for services by GUID through QueryService,
    /// and only the three objects registered in the constructor can be found.
    /// </summary>
    public class Host : IOleServiceProvider
    {
        /// <summary>
        /// Public so the caller can read what the package put into the toolbox; the same instance
        /// is registered in the service table as IToolboxService.
        /// </summary>
        public readonly Toolbox Toolbox = new Toolbox();
        /// <summary>
        /// Maps a service GUID to the object handed out for it; it is filled only in the
        /// constructor.
        /// </summary>
        readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();

        public Host()
        {
            // The activity log and the resource manager are keyed by their SVs service types'
            // GUIDs, while the toolbox is keyed by the IToolboxService interface GUID, which is
            // the GUID the package must ask for.
            services[typeof(SVsActivityLog).GUID] = new ActivityLog();
            services[typeof(IToolboxService).GUID] = Toolbox;
            services[typeof(SVsResourceManager).GUID] = new ResourceManagerService();
        }

        /// <summary>The package's own setting, read as the package holds it.</summary>
        public static T PackageSetting<T>(LanteRix package, string field)
        {
            // Reads a private instance field of the package by reflection. GetField gives null for
            // a wrong name, which fails here with a NullReferenceException, and a field of another
            // type fails the cast.
            return (T)typeof(LanteRix).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(package);
        }

        /// <summary>Copies the library under each file name the package looks for and writes the product's registry values.</summary>
        public static void Install(LanteRix package, string installDir, string libraryFile, string edition, string version)
        {
            // The package's list of relative file names decides where copies go; the same library
            // file is copied once for each name.
            foreach (string name in PackageSetting<string[]>(package, "assemblyFileNames"))
            {
                // Names are stored with backslashes and converted to the platform separator before
                // combining, so bin\A.dll becomes bin/A.dll where the separator is a slash and is
                // unchanged on Windows.
                string target = Path.Combine(installDir, name.Replace('\\', Path.DirectorySeparatorChar));
                // Creates any missing subfolders that a name contains; nothing happens when they
                // already exist.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Overwrite is true, so running the example again replaces earlier copies instead
                // of throwing.
                File.Copy(libraryFile, target, true);
            }
            // The key name comes from the package's own field, so the values land where the
            // package reads them. Writing under HKEY_LOCAL_MACHINE needs rights to that hive,
            // CreateSubKey opens the key when it already exists, and the using block closes it.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PackageSetting<string>(package, "productRegistryKeyName")))
            {
                key.SetValue("InstallDir", installDir);
                // Edition and Version are written only when given, so passing null leaves any
                // value from an earlier run in place rather than deleting it.
                if (edition != null) key.SetValue("Edition", edition);
                if (version != null) key.SetValue("Version", version);
            }
        }

        /// <summary>
        /// Looks up guidService only: for any riid the registered object's IUnknown pointer is
        /// returned with S_OK, and an unregistered GUID gives E_NOINTERFACE with a zero pointer.
        /// </summary>
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            object service;
            if (!services.TryGetValue(guidService, out service))
            {
                ppvObject = IntPtr.Zero;
                return VSConstants.E_NOINTERFACE;
            }
            // GetIUnknownForObject adds a reference to the returned pointer, and that reference
            // belongs to the caller.
            ppvObject = Marshal.GetIUnknownForObject(service);
            return VSConstants.S_OK;
        }
    }

    /// <summary>The toolbox: items grouped by tab.</summary>
    public class Toolbox : IToolboxService
    {
        /// <summary>
        /// Maps each tab name to its items in the order they were added; public so the example can
        /// read every tab.
        /// </summary>
        public readonly Dictionary<string, List<ToolboxItem>> Tabs = new Dictionary<string, List<ToolboxItem>>();

        /// <summary>
        /// A plain stored value with no effect inside this class; Program reads it to choose which
        /// tab to print.
        /// </summary>
        public string SelectedCategory { get; set; }

        /// <summary>
        /// Returns the tab's list and creates an empty one first when the name is new. A lookup
        /// through GetToolboxItems therefore also adds an empty tab.
        /// </summary>
        List<ToolboxItem> Tab(string category)
        {
            List<ToolboxItem> items;
            if (!Tabs.TryGetValue(category, out items)) Tabs[category] = items = new List<ToolboxItem>();
            return items;
        }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category) { Tab(category).Add(toolboxItem); }
        /// <summary>
        /// ToArray copies the list, so items added later do not show up in a collection that was
        /// already returned.
        /// </summary>
        public ToolboxItemCollection GetToolboxItems(string category) { return new ToolboxItemCollection(Tab(category).ToArray()); }
        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            // Removes the item from every tab. List.Remove drops only the first match in each
            // list, so an item added twice to one tab keeps one copy there.
            foreach (List<ToolboxItem> items in Tabs.Values) items.Remove(toolboxItem);
        }
        /// <summary>
        /// The tabs live only in memory, so there is nothing to redraw.
        /// </summary>
        public void Refresh() { }

        // Members the package does not call.
        public CategoryNameCollection CategoryNames { get { throw new NotSupportedException(); } }
        /// <summary>
        /// Each of these throws NotSupportedException, so any call to one stops with an exception
        /// instead of quietly returning an empty result.
        /// </summary>
        public void AddCreator(ToolboxItemCreatorCallback creator, string format) { throw new NotSupportedException(); }
        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { throw new NotSupportedException(); }
        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) { throw new NotSupportedException(); }
        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) { throw new NotSupportedException(); }
        public void AddToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
        public ToolboxItem DeserializeToolboxItem(object serializedObject) { throw new NotSupportedException(); }
        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
        public ToolboxItem GetSelectedToolboxItem() { throw new NotSupportedException(); }
        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) { throw new NotSupportedException(); }
        public ToolboxItemCollection GetToolboxItems() { throw new NotSupportedException(); }
        public ToolboxItemCollection GetToolboxItems(IDesignerHost host) { throw new NotSupportedException(); }
        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) { throw new NotSupportedException(); }
        public bool IsSupported(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
        public bool IsSupported(object serializedObject, ICollection filterAttributes) { throw new NotSupportedException(); }
        public bool IsToolboxItem(object serializedObject) { throw new NotSupportedException(); }
        public bool IsToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
        public void RemoveCreator(string format) { throw new NotSupportedException(); }
        public void RemoveCreator(string format, IDesignerHost host) { throw new NotSupportedException(); }
        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) { throw new NotSupportedException(); }
        public void SelectedToolboxItemUsed() { throw new NotSupportedException(); }
        public object SerializeToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
        public bool SetCursor() { throw new NotSupportedException(); }
        public void SetSelectedToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
    }

    /// <summary>Loads the package's strings from the VSPackage resources of the package's assembly.</summary>
    public class ResourceManagerService : IVsResourceManager
    {
        /// <summary>
        /// Serves strings only, from the package's own assembly; guidPackage and culture are not
        /// used.
        /// </summary>
        public int LoadResourceString(ref Guid guidPackage, int culture, string resourceName, out string value)
        {
            // A new ResourceManager is made on every call, and GetString without a culture looks
            // the name up for the current UI culture.
            ResourceManager resources = new ResourceManager("VSPackage", typeof(LanteRix).Assembly);
            // A name written as #100 becomes the key 100, so the numbered form and the plain key
            // find the same string.
            value = resources.GetString(resourceName.TrimStart('#'));
            // A missing key makes GetString return null, which is reported as E_FAIL with a null
            // value.
            return value == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        // Members the package does not call.
        public int LoadResourceBitmap(ref Guid guidPackage, int culture, string resourceName, out IntPtr hBitmap) { hBitmap = IntPtr.Zero; return VSConstants.E_NOTIMPL; }
        /// <summary>
        /// Each of these returns E_NOTIMPL with its out values set to zero or null, so the caller
        /// gets a failing HRESULT rather than an exception.
        /// </summary>
        public int LoadResourceIcon(ref Guid guidPackage, int culture, string resourceName, int cx, int cy, out IntPtr hIcon) { hIcon = IntPtr.Zero; return VSConstants.E_NOTIMPL; }
        public int LoadResourceBlob(ref Guid guidPackage, int culture, string resourceName, out IntPtr data, out int size) { data = IntPtr.Zero; size = 0; return VSConstants.E_NOTIMPL; }
        public int LoadResourceString2(string dllName, int culture, string resourceName, out string value) { value = null; return VSConstants.E_NOTIMPL; }
        public int LoadResourceBitmap2(string dllName, int culture, string resourceName, out IntPtr hBitmap) { hBitmap = IntPtr.Zero; return VSConstants.E_NOTIMPL; }
        public int LoadResourceIcon2(string dllName, int culture, string resourceName, int cx, int cy, out IntPtr hIcon) { hIcon = IntPtr.Zero; return VSConstants.E_NOTIMPL; }
        public int LoadResourceBlob2(string dllName, int culture, string resourceName, out IntPtr data, out int size) { data = IntPtr.Zero; size = 0; return VSConstants.E_NOTIMPL; }
        public int GetSatelliteAssemblyPath(string assemblyPath, int culture, out string path) { path = null; return VSConstants.E_NOTIMPL; }
    }

    /// <summary>The activity log: entries go to the console's error stream.</summary>
    public class ActivityLog : IVsActivityLog
    {
        /// <summary>
        /// Every overload ends here, writing to standard error with the numeric entry type and
        /// always returning S_OK. The variants add their Guid, HRESULT and path to the text, so
        /// LogEntryHr(1, "Pkg", "load", -1) prints "[log 1] Pkg: load hr=-1".
        /// </summary>
        int Log(uint type, string source, string text) { Console.Error.WriteLine("[log {0}] {1}: {2}", type, source, text); return VSConstants.S_OK; }
        public int LogEntry(uint type, string source, string text) { return Log(type, source, text); }
        public int LogEntryGuid(uint type, string source, string text, Guid guid) { return Log(type, source, text + " " + guid); }
        public int LogEntryHr(uint type, string source, string text, int hr) { return Log(type, source, text + " hr=" + hr); }
        public int LogEntryGuidHr(uint type, string source, string text, Guid guid, int hr) { return Log(type, source, text + " " + guid + " hr=" + hr); }
        public int LogEntryPath(uint type, string source, string text, string path) { return Log(type, source, text + " " + path); }
        public int LogEntryGuidPath(uint type, string source, string text, Guid guid, string path) { return Log(type, source, text + " " + guid + " " + path); }
        public int LogEntryHrPath(uint type, string source, string text, int hr, string path) { return Log(type, source, text + " hr=" + hr + " " + path); }
        public int LogEntryGuidHrPath(uint type, string source, string text, Guid guid, int hr, string path) { return Log(type, source, text + " " + guid + " hr=" + hr + " " + path); }
    }
}

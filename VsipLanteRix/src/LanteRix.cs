using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OLEConstants = Microsoft.VisualStudio.OLE.Interop.Constants;

namespace Vsip.LanteRix
{
	/// <summary>Package class</summary>
	[Microsoft.VisualStudio.Shell.InstalledProductRegistrationAttribute( true,
		"#100",
		"#102",
		"5.5",
		IconResourceID=400, // 400 (i.e. "ico file" in VSx.vsi manifest file)
		LanguageIndependentName="Dundas Chart for Windows Forms")]

	[Microsoft.VisualStudio.Shell.DefaultRegistryRootAttribute("Software\\Microsoft\\VisualStudio\\8.0")]
	[Microsoft.VisualStudio.Shell.ProvideLoadKeyAttribute("Standard", "5.0", "Dundas Chart", "Dundas Software", 1)]
	[Microsoft.VisualStudio.Shell.ProvideToolboxItems(550)]
	[System.Runtime.InteropServices.GuidAttribute("1b452ab2-5afb-4ef8-8b64-bcdc7194448d")]

	public sealed class LanteRix : Microsoft.VisualStudio.Shell.Package,
		IVsInstalledProduct
	{
		// ToolBox Tab
		private string categoryTab = "Dundas";

		// Product info is taken from the registry or
		// used as default if no info is found in the registry
		private string productRegistryKeyName = @"Software\Dundas Software\Charting\WinControlVS2005";
		private string productOfficialName = "Dundas Chart";
		private string productDetails = "Dundas Chart for Windows Forms";

		// Assembly files name to be checked
		private string[] assemblyFileNames = {@"Bin\DundasWinChart.dll"};

		private string productInstallDir = string.Empty;
		private string productEdition = string.Empty;
		private string productVersion = string.Empty;

		ArrayList GetAssemblyList()
		{
			ArrayList assemblies = new ArrayList();
			// Get product install dir from the registry
			RegistryKey localMachine = Registry.LocalMachine;
			if( localMachine != null )
			{
				RegistryKey productKey = localMachine.OpenSubKey( productRegistryKeyName );
				if( productKey != null )
				{
					// Get the list of field names and find product install dir.
					string[] nameArray = productKey.GetValueNames();
					// Get install dir
					if( ArrayContainsName(nameArray, "InstallDir") )
					{
						// The value is cast without a type check, so a non-string InstallDir would
						// throw here rather than fall back.
						this.productInstallDir = (string)productKey.GetValue("InstallDir");
						
						// A trailing backslash is guaranteed so the relative names in
						// assemblyFileNames can be appended directly, e.g. "C:\Chart" becomes
						// "C:\Chart\" and then "C:\Chart\Bin\DundasWinChart.dll".
						if(!productInstallDir.EndsWith(@"\"))
						{
							productInstallDir += @"\";
						}

					}
					else
					{
						// A product key without InstallDir is treated as a broken install and
						// stops package initialization; a missing key is not an error and yields
						// an empty list.
						productKey.Close();
						throw new ApplicationException("Unable to find the 'InstallDir' value in the product registry.");
					}
			
					// Get product edition (Standard, Enterprise, etc.)
					if( ArrayContainsName(nameArray, "Edition") )
					{
						// Edition and Version are optional; when absent they stay empty and the
						// About box falls back to the plain product name.
						this.productEdition = (string)productKey.GetValue("Edition");
					}
					
					// Get product version
					if( ArrayContainsName(nameArray, "Version") )
					{
						this.productVersion = (string)productKey.GetValue("Version");
					}
					productKey.Close();
				}
			}

			// Load assemblies
			if( productInstallDir.Length > 0 )
			{
				// Every listed file must exist; one missing file throws and no assemblies are
				// returned at all.
				foreach( string partialFileName in this.assemblyFileNames )
				{
					// Find full file name
					string fullFileName = productInstallDir + partialFileName;
					// Find file and load assembly
					if( System.IO.File.Exists(fullFileName) )
					{
						// LoadFile loads by exact path, so the component library comes from the
						// registered install folder rather than being resolved by probing.
						Assembly assembly = Assembly.LoadFile( fullFileName );
						if( assembly != null )
						{
							assemblies.Add( assembly );
						}
					}
					else
					{
						throw new ApplicationException("Filename '" + fullFileName + "' was not found.");
					}
				}
			}
			return assemblies;
		}

		/// <summary>
		/// Registry value names are compared case-sensitively here, so "installdir" would not match
		/// "InstallDir".
		/// </summary>
		bool ArrayContainsName(string[] stringArray, string name)
		{
			foreach( string str in stringArray )
			{
				if( str == name )
					return true;
			}
			return false;
		}

		ArrayList CreateToolboxItemList(Assembly assembly)
		{
			ArrayList toolboxItemList = new ArrayList();
			foreach( Type type in assembly.GetTypes() )
			{
				// Only public, concrete component types can be placed on a design surface, so
				// everything else is skipped.
				if(typeof(IComponent).IsAssignableFrom( type) &&	!type.IsAbstract && type.IsPublic)
				{
					// A type qualifies if it has either a constructor taking its Type or a
					// parameterless constructor.
					if(type.GetConstructor(new Type[] {typeof(Type)}) != null || 
						type.GetConstructor(new Type[0]) != null)
					{
						// Get attributes from type
						AttributeCollection attributes = TypeDescriptor.GetAttributes(type);
						ToolboxItemAttribute toolboxItemAttr = (attributes[typeof(ToolboxItemAttribute)]) as ToolboxItemAttribute;

						ToolboxItem toolboxItem = null;
						// Types marked ToolboxItem(false) compare equal to
						// ToolboxItemAttribute.None and are left out of the toolbox.
						if(toolboxItemAttr != null && !toolboxItemAttr.Equals(ToolboxItemAttribute.None))
						{
							// A non-default attribute names a custom ToolboxItem class; the (Type)
							// constructor is preferred, and otherwise the parameterless one is
							// used followed by Initialize.
							if( !toolboxItemAttr.IsDefaultAttribute() )
							{
								toolboxItem = null;
								// Find ToolboxItem by type
								Type toolboxItemType = toolboxItemAttr.ToolboxItemType;
								ConstructorInfo ctor = toolboxItemType.GetConstructor(new Type[] {typeof(Type)});
								if(ctor != null && toolboxItemType != null)
								{
									toolboxItem = (System.Drawing.Design.ToolboxItem)ctor.Invoke(new object[] {type});
								}
								else
								{
									ctor = toolboxItemType.GetConstructor(new Type[0]);
									if(ctor != null)
									{
										toolboxItem = (ToolboxItem)ctor.Invoke(new object[0]);
										toolboxItem.Initialize(type);
									}
								}
							}
							else
							{
								// The default attribute means no custom item class, so a plain
								// ToolboxItem is built for the type.
								toolboxItem = new ToolboxItem(type);
							}
						}

						if(toolboxItem != null)
						{
							DisplayNameAttribute dna = (attributes[typeof(DisplayNameAttribute)]) as DisplayNameAttribute;
							// A DisplayNameAttribute on the component overrides the name the
							// toolbox item derived from the type.
							if(dna != null && !dna.IsDefaultAttribute())
							{
								toolboxItem.DisplayName = dna.DisplayName;
							}
							toolboxItemList.Add( toolboxItem );
						}
					}
				}
			}
			return toolboxItemList;
		}

		bool IsToolboxItemInList( ToolboxItem item )
		{

			// An item matches when both its display name and assembly simple name match, so
			// versions of the same library count as one item.
			if( toolboxItemList != null )
			{
				foreach( ToolboxItem tbItem in this.toolboxItemList )
				{
					if( tbItem.DisplayName == item.DisplayName &&
						tbItem.AssemblyName.Name == item.AssemblyName.Name )
					{
						return true;
					}
				}
			}
			return false;
        }

		#region Resource string loading

		/// <summary>Loads a localize string resource.</summary>
		/// <param name="resourceName">
		/// Integer resource identifier in UI File (the UI file 
		/// MUST be included in the Resources set for the assembly using the "$ResourceName$" target within the Custom Build step!):
		/// DisplayName="#110"
		/// </param>
		/// <returns>String retrieved by resource identifier.</returns>
		static public string GetResourceString( string resourceName )
		{
			string strOutput;
			IVsResourceManager rm = ( IVsResourceManager )GetGlobalService( typeof( SVsResourceManager ) );
			Guid packageGuid = typeof( LanteRix ).GUID;
			ErrorHandler.ThrowOnFailure( rm.LoadResourceString(	ref packageGuid,		// Referencing-DLL PackageGUID.
				- 1,													// Indicates that current-culture (i.e. "CultureInfo.CurrentUICulture") should be used.
				resourceName,											// Desired resource within this PackageGUID.
				out strOutput ) );
			return strOutput;
		}
		/// <summary>Loads a localize string resource.</summary>
		/// <param name="resourceID">
		/// Integer resource identifier in UI File (the UI file 
		/// MUST be included in the Resources set for the assembly using the "$ResourceName$" target within the Custom Build step!):
		/// DisplayName="#110"
		/// </param>
		/// <returns>String retrieved by resource identifier.</returns>
		static public string GetResourceString( int resourceID )
		{
			return GetResourceString( string.Format( "#{0}", resourceID ) );
		}

		#endregion

		// Works only on Initialize event !!!
		private System.Collections.ArrayList toolboxItemList = new ArrayList();

		/// <summary>
		/// The trace goes through the instance's ToString, so the package type name appears in the
		/// output.
		/// </summary>
		public LanteRix()
		{
			Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

		/// <summary>
		/// This function is called when the package is being initalized.
		/// This allows the package to perform its initial setup. This setup may include
		/// setting properties on the package and registering services.
		/// </summary>
		protected override void Initialize()
		{
				Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			base.Initialize();

			// Toolbox items are built once here, before the toolbox events are subscribed, because
			// both handlers only read toolboxItemList.
			ArrayList assemblies = GetAssemblyList();
			if( assemblies != null )
			{
				
				foreach( Assembly assembly in assemblies )
				{
					System.Collections.ArrayList tbItems = CreateToolboxItemList( assembly );
					foreach( ToolboxItem tbItem in tbItems )
					{
						this.toolboxItemList.Add( tbItem );
					}
				}
			}
			base.ToolboxInitialized+=new EventHandler(OnToolboxInitialized);
			base.ToolboxUpgraded+=new EventHandler(OnToolboxUpgraded);
		}

		private void OnToolboxUpgraded(object sender, System.EventArgs e)
		{
			// Existing copies of our items are removed before re-adding so an upgrade replaces
			// old-version entries rather than duplicating them.
			IToolboxService ts = GetService(typeof(IToolboxService)) as IToolboxService;
			ToolboxItemCollection tis = ts.GetToolboxItems(categoryTab);
			foreach (ToolboxItem ti in tis)
			{
				if (this.IsToolboxItemInList(ti))
				{
					ts.RemoveToolboxItem(ti);
				}
			}
			foreach( ToolboxItem ti in this.toolboxItemList)
			{
				ts.AddToolboxItem(ti, this.categoryTab);
			}
			ts.Refresh();
		}
		private void OnToolboxInitialized(object sender, System.EventArgs e)
		{ 
			IToolboxService ts = GetService(typeof(IToolboxService)) as IToolboxService;
			// Refreshing first makes the tab's current contents visible before duplicates are
			// searched.
			ts.Refresh();

			ToolboxItemCollection tis = ts.GetToolboxItems(categoryTab);
			foreach (ToolboxItem ti in tis)
			{
				if (this.IsToolboxItemInList(ti))
				{
					ts.RemoveToolboxItem(ti);
				}
			}
				
			// Add items to the tab
			foreach( ToolboxItem ti in this.toolboxItemList)
			{
                // A second pass removes any entry equal to the item about to be added, catching
                // duplicates the name check missed.
                foreach (ToolboxItem tiTest in ts.GetToolboxItems(categoryTab))
                {
                    if (tiTest.Equals(ti))
                        ts.RemoveToolboxItem(tiTest);
                }
				ts.AddToolboxItem(ti, categoryTab);
				// The tab is made current so the newly added components are shown to the user.
				ts.SelectedCategory = categoryTab;
			}
			ts.Refresh();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Dispose() of: {0}", this.ToString()));
				// Finalization is suppressed only on an explicit dispose, before base cleanup
				// runs.
				GC.SuppressFinalize(this);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Aboutbox///
		/// </summary>
		public int IdBmpSplash( out uint pIdBmp )
		{
			// Zero means no splash bitmap; the method still reports success.
			pIdBmp = 0; // "0" indicates no bmp to display for splashscreen
			return VSConstants.S_OK; // No bitmap
		}

		public int IdIcoLogoForAboutbox( out uint pIdIco )
		{
			// This must match IconResourceID in the registration attribute above.
			pIdIco = 400; // an .ico resource identifier in the package dll
			return VSConstants.S_OK;
		}

		public int OfficialName(out string pbstrName)
		{
			// The About box shows productDetails as the official name, not productOfficialName.
			pbstrName = productDetails;
			return VSConstants.S_OK; // used for help->about product details
		}

		public int ProductDetails(out string pbstrProductDetails)
		{
			if(productEdition.Length > 0)
			{
				// With the edition "Enterprise" and version "5.5" this yields "Dundas Chart for
				// Windows Forms Enterprise Edition v5.5".
				pbstrProductDetails = productDetails + " " + productEdition + " Edition v" + productVersion;
			}
			else
			{
				pbstrProductDetails = productDetails;
			}
			return VSConstants.S_OK; // used for help->about product details
		}

		public int ProductID(out string pbstrPID)
		{
			// The registry version doubles as the product ID; it is empty when the registry holds
			// no Version.
			pbstrPID = productVersion;
			return VSConstants.S_OK; // used for help->about ProductID
		}
	}
}

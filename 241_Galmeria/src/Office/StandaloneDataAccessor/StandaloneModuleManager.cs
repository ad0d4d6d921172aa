/*
 * Builds the list of installed external modules once, in the constructor, by reading the registry
 * under the local machine hive. The 32-bit registry view is searched first, and the 64-bit view is
 * used only if the key is absent there. Each subkey of that key describes one module. A module is
 * listed only when its executable file exists on disk. AvailableModules then exposes the fixed
 * list.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using Microsoft.Win32;

using Galmeria.Office.DataProvider;
// using Galmeria.Office.OfficeUtilities;
using Galmeria.Office.Standalone;

namespace Galmeria.Office.StandaloneDataAccessor
{
	internal class StandaloneModuleManager : IOasModuleManager
	{
		#region Implementation of IPdaModuleManager

		public StandaloneModuleManager()
		{
			this.availableModules = new List <StandaloneModule>();

			try
			{
				// Despite the names, both keys are local-machine roots; the two differ only in
				// registry view, and the ?? below makes the 32-bit view win whenever it has the
				// key.
				using( var userScenario = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
				using( var machineScenario = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
				{
					//on the local machine it runs as 32-bit on 64-bit windows, hence the registry differences
					var imcRegistryKey = GetImcRegistryKey( userScenario ) ?? GetImcRegistryKey( machineScenario );
					// With the key absent from both views, the list simply stays empty.
					if( imcRegistryKey != null )
					{
						foreach( var moduleName in imcRegistryKey.GetSubKeyNames() )
						{
							// Subkeys are opened read-only; a module subkey missing the
							// Executable or Name value makes GetValue return null
							// and the ToString call throw, aborting the whole scan.
							var iimc = imcRegistryKey.OpenSubKey( moduleName, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey );
							var modulePath = iimc.GetValue( MODULE_PATH ).ToString();
							// Entries whose executable path does not exist are skipped silently,
							// so stale registrations do not appear as modules.
							if( File.Exists( modulePath ) )
							{
								var name = iimc.GetValue( MODULE_NAME ).ToString();
								// CommandLineArgs is optional; a missing value falls back to an
								// empty string instead of throwing like the two required values.
								var arguments = iimc.GetValue( MODULE_COMMAND_LINE_ARGUMENT, string.Empty ).ToString();
								var module = new StandaloneModule( name, modulePath, arguments );
								this.availableModules.Add( module );
							}
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}

		private static RegistryKey GetImcRegistryKey( RegistryKey registryKey )
		{
			return registryKey.OpenSubKey( @"SOFTWARE\Galmeria\Imc", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey );
		}
		#endregion

		#region Implementation of IOasModuleManager

		public IEnumerable<IOasModule> AvailableModules { get { return availableModules; } }

		#endregion


		#region Internal data

		/// <summary>
		/// Filled only by the constructor and never changed afterwards.
		/// </summary>
		private readonly IList <StandaloneModule> availableModules;

		private const string	MODULE_NAME = "Name";
		private const string	MODULE_PATH = "Executable";
		private const string	MODULE_COMMAND_LINE_ARGUMENT = "CommandLineArgs";

		#endregion
	}
}

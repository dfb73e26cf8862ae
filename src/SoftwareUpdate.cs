using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using log4net;
using Microsoft.Win32;

[assembly: log4net.Config.XmlConfigurator]

namespace JaldeMex.SoftwareUpdate
{
	/// <summary>
	/// Holds what the whole service shares.
	/// </summary>
	public static class Global
	{
		/// <summary>
		/// The service's log, set up by the log4net section of the configuration file.
		/// </summary>
		public static readonly ILog Log = LogManager.GetLogger(typeof(Global));
	}

	/// <summary>
	/// An update that the Software Update client has downloaded.
	/// </summary>
	public sealed class UpdateHistory
	{
		public string Id { get; set; }

		public string LastSuccessfulDownloadPath { get; set; }
	}

	/// <summary>
	/// Reads the update history that the Software Update client writes.
	/// </summary>
	public static class UpdateManagerPersistent
	{
		/// <summary>
		/// The update history file: a list of UpdateHistory written by XmlSerializer.
		/// </summary>
		public static readonly string HistoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Messages.GetText36(), Messages.GetText37(), "UpdateHistory.xml");

		/// <summary>
		/// Returns the update with the given id, or null if the history has none.
		/// </summary>
		public static UpdateHistory GetHistoryById(string updateId)
		{
			using (var stream = File.OpenRead(HistoryPath))
				return ((List<UpdateHistory>)new XmlSerializer(typeof(List<UpdateHistory>)).Deserialize(stream)).FirstOrDefault(h => h.Id == updateId);
		}
	}

	/// <summary>
	/// Reads the settings of Software Update from the registry.
	/// </summary>
	public static class RegistryUtilities
	{
		/// <summary>
		/// Reads a value of the user's Software Update key under HKEY_USERS, or returns the default.
		/// </summary>
		public static string ReadSettingFromAnotherUsersRegistry(string userName, string settingName, string defaultValue)
		{
			using (var key = Registry.Users.OpenSubKey(userName + Messages.GetText46(), false))
				return key == null ? defaultValue : key.GetValue(settingName, defaultValue).ToString();
		}

		/// <summary>
		/// Reads the product key from the Software Update key under HKEY_LOCAL_MACHINE, or returns null.
		/// </summary>
		/// <param name="use32BitView">True to read the 32-bit view of the registry.</param>
		public static string ReadProductKeyFromRegistry(bool use32BitView)
		{
			using (var hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, use32BitView ? RegistryView.Registry32 : RegistryView.Default))
			using (var key = hive.OpenSubKey(Messages.GetText46().TrimStart('\\'), false))
				return key == null ? null : key.GetValue("ProductKey") as string;
		}
	}
}

using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

using JaldeMex.FusContracts;
using JaldeMex.SoftwareUpdate;

[System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
public sealed class FusService : IFusService
{

	/// <summary>
	/// This method simply acknowledges receipt of a specified value.
	/// </summary>
	/// <param name="intValue">The value to acknowledge.</param>
	/// <returns>True to indicate acknowledgment.</returns>
	bool IFusService.Ping(int intValue)
	{
		Global.Log.Info(Messages.GetText31() + intValue);

		return true;

	}

	/// <summary>
	/// This method installs a specified package.
	/// </summary>
	/// <param name="userName">The Windows user whose registry will be used</param>
	/// <param name="updateId">The update to install.</param>
	/// <param name="packageHash">The package's file hash.</param>
	/// <returns>True if successful.</returns>
	bool IFusService.InstallUpdate(string userName, string updateId, string packageHash)
	{
		bool result = false;
		UpdateHistory updateHistory = null;

		Global.Log.Info(Messages.GetText32() + userName);

		try
		{
			updateHistory = SetupUpdateFiles(userName, updateId, packageHash);
		}
		catch (Exception ex)
		{
			Global.Log.Error(Messages.GetText33(), ex);
		}
		if (updateHistory != null)
		{
			try
			{
				StartUpdateProcess(updateHistory.LastSuccessfulDownloadPath);
				result = true;
			}
			catch (Exception ex)
			{
				Global.Log.Error(Messages.GetText34(), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// This method determines updater location and integrity based on info provided by the FUS.
	/// </summary>
	/// <param name="userName">The Windows user whose registry will be used</param>
	/// <param name="updateId">The GUID of the update to utilize</param>
	/// <param name="packageHash">The package's file hash.</param>
	/// <returns>The update in question</returns>
	private static UpdateHistory SetupUpdateFiles(string userName, string updateId, string packageHash)
	{
		// Get location of Software Update folder
		LocateSUFolder(userName);
		UpdateHistory updateHistory = UpdateManagerPersistent.GetHistoryById(updateId);
		if (updateHistory == null)
		{
			throw new FileNotFoundException(Messages.GetText35());
		}

		byte[] salt = new byte[32];

		// Make sure updater knows where SU is
		using (var fs = File.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37(), Messages.GetText38())))
		{
			byte[] encryptedLocation = Convert.FromBase64String(RegistryUtilities.ReadSettingFromAnotherUsersRegistry(userName, Messages.GetText39(), string.Empty));
			Global.Log.Info(Messages.GetText40() + encryptedLocation.Length);
			File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37(), Messages.GetText39()), encryptedLocation);

			// Decrypt the update package with the product key.
			using (var inFile = File.OpenRead(updateHistory.LastSuccessfulDownloadPath + Messages.GetText41()))
			{
				inFile.Read(salt, 0, salt.Length);
				var key = new Rfc2898DeriveBytes(RegistryUtilities.ReadProductKeyFromRegistry(false), salt, 500000);
				var decryptor = Aes.Create();
				decryptor.KeySize = 256;
				decryptor.BlockSize = 128;
				decryptor.Key = key.GetBytes(256 / 8);
				decryptor.IV = key.GetBytes(128 / 8);
				decryptor.Mode = CipherMode.CFB;
				using (var decryptStream = new CryptoStream(inFile, decryptor.CreateDecryptor(), CryptoStreamMode.Read))
					decryptStream.CopyTo(fs);
			}
			File.Delete(updateHistory.LastSuccessfulDownloadPath + Messages.GetText41());
		}

		var fi = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37(), Messages.GetText38()));
		Global.Log.Info(String.Format(Messages.GetText42(), fi.Length));

		string fileHash;
		using (var sha = new HMACSHA512(salt))
		using (var stream = File.OpenRead(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37(), Messages.GetText38())))
		{
			fileHash = Convert.ToBase64String(sha.ComputeHash(stream));
			Global.Log.Info(Messages.GetText43() + fileHash);
		}

		if (fileHash != packageHash)
			throw new InvalidDataException(Messages.GetText44());

		return updateHistory;
	}

	/// <summary>
	/// This method locates SU
	/// </summary>
	/// <param name="userName">User to investigate</param>
	private static void LocateSUFolder(string userName)
	{
		string softwareUpdateFolder = Messages.GetText45();

		using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.Users, Microsoft.Win32.RegistryView.Default))
		using (var userKey = key.OpenSubKey(userName + Messages.GetText46(), false))
		{
			if (userKey == null)
				throw new FileNotFoundException(Messages.GetText47());

			softwareUpdateFolder = userKey.GetValue(Messages.GetText48()).ToString();
			if (string.IsNullOrEmpty(softwareUpdateFolder) || !Directory.Exists(softwareUpdateFolder))
				throw new FileNotFoundException(Messages.GetText49());
		}

		Global.Log.Info(Messages.GetText50() + softwareUpdateFolder + Messages.GetText51());

		string expectedPath = Path.Combine(softwareUpdateFolder, Messages.GetText36(), Messages.GetText37(), Messages.GetText52());
		if (!File.Exists(expectedPath))
			throw new FileNotFoundException(Messages.GetText53());

		string serviceFolderSUExecutable = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37(), Messages.GetText52());
		if (Path.GetFullPath(expectedPath).Trim().ToUpperInvariant() != Path.GetFullPath(serviceFolderSUExecutable).Trim().ToUpperInvariant())
		{
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37()));
			File.Copy(expectedPath, serviceFolderSUExecutable, true);
		}
	}

	/// <summary>
	/// This method starts the updater process.
	/// </summary>
	/// <param name="packagePath">The specified update package.</param>
	private static void StartUpdateProcess(string packagePath)
	{
		using (var process = new Process())
		{
			process.StartInfo.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37(), Messages.GetText38());
			FileInfo fi = new FileInfo(packagePath);
			if (fi.Name.StartsWith(Messages.GetText54()) && fi.Name.EndsWith(Messages.GetText55()))
			{
				Global.Log.Info(Messages.GetText56());
				process.StartInfo.Arguments = Messages.GetText57();
			}
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.CreateNoWindow = true;

			Global.Log.Info(Messages.GetText58() + process.ToString() + Messages.GetText59() + process.StartInfo.ToString() + Messages.GetText60());
			if (!process.Start())
				throw new Exception(Messages.GetText61());

			Global.Log.Info(Messages.GetText62() + process.Id);
		}
	}
}

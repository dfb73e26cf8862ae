/// <summary>
/// The texts of the service: names, paths, and log and error messages, each worked out from its caller.
/// </summary>
public static class Messages
{
	/// <summary>
	/// UpdateService's constructor uses this as its ServiceName.
	/// </summary>
	public static string GetServiceName() => "JaldeMexFusService";
	public static string GetText0() => "Verifies and starts the updates that JaldeMex Software Update downloads.";
	public static string GetText31() => "Ping received with value ";
	public static string GetText32() => "InstallUpdate requested for user ";
	public static string GetText33() => "Could not set up the update files.";
	public static string GetText34() => "Could not start the update process.";
	public static string GetText35() => "The update is not in the update history.";
	/// <summary>
	/// With GetText37 this forms the folder levels JaldeMex\SoftwareUpdate under
	/// CommonApplicationData for HistoryPath, and in the tests under the install folder and
	/// LocalApplicationData.
	/// </summary>
	public static string GetText36() => "JaldeMex";
	public static string GetText37() => "SoftwareUpdate";
	/// <summary>
	/// The install test reads this file and the one named by GetText39 from
	/// LocalApplicationData\JaldeMex\SoftwareUpdate; GetText39 is also a value name in the user's
	/// registry key.
	/// </summary>
	public static string GetText38() => "Updater.exe";
	public static string GetText39() => "EncryptedLocation";
	public static string GetText40() => "Length of the encrypted location in bytes: ";
	/// <summary>
	/// The tests append this to the full package path, giving Setup.exe.enc beside the package.
	/// </summary>
	public static string GetText41() => ".enc";
	/// <summary>
	/// The {0} placeholder takes the length through string.Format.
	/// </summary>
	public static string GetText42() => "The updater file is {0} bytes long.";
	public static string GetText43() => "Hash of the updater file: ";
	public static string GetText44() => "The updater file does not match the package hash.";
	public static string GetText45() => string.Empty;
	/// <summary>
	/// The leading backslash lets the path follow a user name directly under HKEY_USERS; the
	/// HKEY_LOCAL_MACHINE reader trims it.
	/// </summary>
	public static string GetText46() => @"\Software\JaldeMex\SoftwareUpdate";
	public static string GetText47() => "The user has no Software Update registry key.";
	public static string GetText48() => "InstallFolder";
	public static string GetText49() => "The Software Update folder does not exist.";
	public static string GetText50() => "Software Update is in the folder '";
	public static string GetText51() => "'.";
	public static string GetText52() => "SoftwareUpdate.exe";
	public static string GetText53() => "The Software Update executable is missing.";
	/// <summary>
	/// With GetText55 this forms the package name Setup.exe used by the tests.
	/// </summary>
	public static string GetText54() => "Setup";
	public static string GetText55() => ".exe";
	public static string GetText56() => "The package is a setup program: it runs silently.";
	/// <summary>
	/// The install test expects the package to receive exactly this as its whole argument list.
	/// </summary>
	public static string GetText57() => "/silent";
	public static string GetText58() => "Starting process ";
	public static string GetText59() => " with start info ";
	public static string GetText60() => ".";
	public static string GetText61() => "The update process did not start.";
	public static string GetText62() => "Started the update process with id ";
}

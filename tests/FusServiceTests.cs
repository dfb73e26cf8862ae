/*
 * Exercises FusService and UpdateService against real machine state. SetUp writes a product key
 * under HKEY_LOCAL_MACHINE, a user key under HKEY_USERS, a temporary install folder, a compiled
 * Setup.exe package with an encrypted copy, and the shared update history file; TearDown removes
 * them. The install test checks the updater files written to LocalApplicationData and that the
 * package runs with its silent argument. The failure test checks that three bad requests leave the
 * package unrun. The ping test drives the protected start and stop through reflection over the
 * fixed HTTP endpoint.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using JaldeMex.FusContracts;
using JaldeMex.SoftwareUpdate;
using Microsoft.Win32;
using NUnit.Framework;

public sealed class FusServiceTests
{
	private const string User = "fus-test-user";
	private string _folder, _packagePath, _hash;
	private byte[] _package;

	[SetUp]
	public void SetUp()
	{
		// A fresh GUID folder per test keeps runs from sharing files.
		_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(Path.Combine(_folder, Messages.GetText36(), Messages.GetText37()));
		File.WriteAllText(Path.Combine(_folder, Messages.GetText36(), Messages.GetText37(), Messages.GetText52()), "");
		// The trimmed path is the one ReadProductKeyFromRegistry opens, and "test-key" is also the
		// password that derives the AES key below.
		Registry.LocalMachine.CreateSubKey(Messages.GetText46().TrimStart('\\')).SetValue("ProductKey", "test-key");
		// User name plus GetText46 is exactly the path ReadSettingFromAnotherUsersRegistry opens
		// under HKEY_USERS.
		var userKey = Registry.Users.CreateSubKey(User + Messages.GetText46());
		userKey.SetValue(Messages.GetText48(), _folder);
		userKey.SetValue(Messages.GetText39(), "AQID");

		// The package: a program that writes its arguments to a file.
		_packagePath = Path.Combine(_folder, Messages.GetText54() + Messages.GetText55());
		// The compiled package writes its space-joined arguments to Setup.exe.ran, so the tests
		// can see whether and how it was launched.
		CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = _packagePath },
			"class P { static void Main(string[] a) { System.IO.File.WriteAllText(@\"" + _packagePath + ".ran\", string.Join(\" \", a)); } }");
		_package = File.ReadAllBytes(_packagePath);
		// The encrypted file is a 32-byte random salt followed by AES-256 CFB ciphertext; key and
		// IV are the first 32 and next 16 bytes of PBKDF2 output from the product key and that
		// salt over 500000 iterations.
		byte[] salt = new byte[32];
		new RNGCryptoServiceProvider().GetBytes(salt);
		var key = new Rfc2898DeriveBytes("test-key", salt, 500000);
		var aes = Aes.Create();
		aes.KeySize = 256;
		aes.Key = key.GetBytes(32);
		aes.IV = key.GetBytes(16);
		aes.Mode = CipherMode.CFB;
		using (var file = File.Create(_packagePath + Messages.GetText41()))
		{
			file.Write(salt, 0, salt.Length);
			using (var stream = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
				stream.Write(_package, 0, _package.Length);
		}
		// The expected hash is HMAC-SHA512 of the plain package keyed with the same salt,
		// Base64-encoded, so it only matches this run's salt.
		_hash = Convert.ToBase64String(new HMACSHA512(salt).ComputeHash(_package));

		Directory.CreateDirectory(Path.GetDirectoryName(UpdateManagerPersistent.HistoryPath));
		// An array and a List of UpdateHistory serialize to the same root element, so
		// GetHistoryById's List deserializer reads this file.
		using (var stream = File.Create(UpdateManagerPersistent.HistoryPath))
			new XmlSerializer(typeof(UpdateHistory[])).Serialize(stream, new[] { new UpdateHistory { Id = "update-1", LastSuccessfulDownloadPath = _packagePath } });
	}

	[TearDown]
	public void TearDown()
	{
		// Passing false makes a missing key tree no error.
		Registry.LocalMachine.DeleteSubKeyTree(@"Software\JaldeMex", false);
		Registry.Users.DeleteSubKeyTree(User, false);
		File.Delete(UpdateManagerPersistent.HistoryPath);
		Directory.Delete(_folder, true);
		// The install test leaves its updater files here; removing them keeps later tests from
		// seeing them.
		string updaterFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36());
		if (Directory.Exists(updaterFolder))
			Directory.Delete(updaterFolder, true);
	}

	[Test]
	public void InstallUpdateDecryptsVerifiesAndStartsThePackage()
	{
		Assert.That(((IFusService)new FusService()).InstallUpdate(User, "update-1", _hash), Is.True);

		string updaterFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Messages.GetText36(), Messages.GetText37());
		Assert.That(File.ReadAllBytes(Path.Combine(updaterFolder, Messages.GetText38())), Is.EqualTo(_package));
		Assert.That(File.ReadAllBytes(Path.Combine(updaterFolder, Messages.GetText39())), Is.EqualTo(new byte[] { 1, 2, 3 }));
		// The package runs as its own process, so this polls at most 100 times 100 ms, about ten
		// seconds.
		for (int i = 0; i < 100 && !File.Exists(_packagePath + ".ran"); i++)
			Thread.Sleep(100);
		Assert.That(File.ReadAllText(_packagePath + ".ran"), Is.EqualTo(Messages.GetText57()));
	}

	[Test]
	public void InstallUpdateFailsOnUnknownUpdateMissingUserOrWrongHash()
	{
		IFusService service = new FusService();
		Assert.That(service.InstallUpdate(User, "update-2", _hash), Is.False);
		Assert.That(service.InstallUpdate("unknown-user", "update-1", _hash), Is.False);
		// A leading "x" changes the Base64 text, so it can never equal the real hash.
		Assert.That(service.InstallUpdate(User, "update-1", "x" + _hash), Is.False);
		Assert.That(File.Exists(_packagePath + ".ran"), Is.False);
	}

	[Test]
	public void ServiceAnswersPingUntilStopped()
	{
		var service = new UpdateService();
		// OnStart and OnStop are protected, so reflection calls them without the Service Control
		// Manager; the null argument array is unused.
		typeof(UpdateService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { null });
		var factory = new ChannelFactory<IFusService>(new BasicHttpBinding(), "http://localhost:8733/FusService");
		try
		{
			Assert.That(factory.CreateChannel().Ping(5), Is.True);
		}
		finally
		{
			typeof(UpdateService).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
		}
		// Once OnStop closes the host, a new channel to the same address must fail with a
		// communication error.
		Assert.That(() => factory.CreateChannel().Ping(6), Throws.InstanceOf<CommunicationException>());
	}
}

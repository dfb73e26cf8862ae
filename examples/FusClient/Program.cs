using System;
using System.ServiceModel;

using JaldeMex.FusContracts;

/// <summary>
/// Calls the running FusService: "ping N" or "install USER UPDATE_ID HASH", and prints the answer.
/// </summary>
internal static class Program
{
	private static int Main(string[] args)
	{
		var factory = new ChannelFactory<IFusService>(new BasicHttpBinding(), "http://localhost:8733/FusService");
		IFusService service = factory.CreateChannel();
		if (args.Length == 2 && args[0] == "ping")
			Console.WriteLine(service.Ping(int.Parse(args[1])));
		else if (args.Length == 4 && args[0] == "install")
			Console.WriteLine(service.InstallUpdate(args[1], args[2], args[3]));
		else
		{
			Console.Error.WriteLine("Usage: FusClient.exe ping N | install USER UPDATE_ID HASH");
			return 1;
		}
		factory.Close();
		return 0;
	}
}

using System.ServiceProcess;

/// <summary>
/// This class is responsible for creating all service instances.
/// </summary>
internal static class Program
{
	/// <summary>
	/// The entry point for the Service.
	/// </summary>
	private static void Main()
	{
		ServiceBase.Run(new ServiceBase[] { new UpdateService() });
	}
}

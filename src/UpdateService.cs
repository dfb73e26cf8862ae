using System.ServiceModel;
using System.ServiceProcess;

using JaldeMex.SoftwareUpdate;

/// <summary>
/// The Windows service that hosts the FusService.
/// </summary>
public sealed class UpdateService : ServiceBase
{
	private ServiceHost _serviceHost;

	#region Constructors

	/// <summary>
	/// Creates the service under the name that FusServiceInstaller installs it with.
	/// </summary>
	public UpdateService()
	{
		this.ServiceName = Messages.GetServiceName();
	}

	#endregion

	#region Instance Methods

	/// <summary>
	/// Opens the host of the FusService on the endpoint of the configuration file.
	/// </summary>
	/// <param name="args">The start arguments, unused.</param>
	protected override void OnStart(string[] args)
	{
		_serviceHost = new ServiceHost(new FusService());
		_serviceHost.Open();
		Global.Log.Info("Service started: FusService listens on " + _serviceHost.Description.Endpoints[0].Address);
	}

	/// <summary>
	/// Closes the host of the FusService.
	/// </summary>
	protected override void OnStop()
	{
		_serviceHost.Close();
		Global.Log.Info("Service stopped: FusService host closed.");
	}

	#endregion
}

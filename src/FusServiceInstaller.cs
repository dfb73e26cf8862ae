using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

[RunInstaller(true)]
public sealed class FusServiceInstaller : Installer
{
	private IContainer components;

	private ServiceProcessInstaller _serviceProcessInstaller;

	private ServiceInstaller _serviceInstaller;

	#region Constructors

	/// <summary>
	/// Installs the Software Update Service.
	/// </summary>
	public FusServiceInstaller()
	{
		// This call is required by the Designer.

		this.InitializeComponent();
	}

	#endregion

	#region Instance Methods

	/// <summary>
	/// Disposes the installer.
	/// </summary>
	/// <param name="disposing">True to clean-up</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null)) { components.Dispose(); }
		base.Dispose( disposing );
	}

	#endregion

	#region Private Methods
	/// <summary>
	/// Installs the service on the host
	/// </summary>
	private void InitializeComponent()
	{
		// Service will run under system account
		_serviceProcessInstaller = new ServiceProcessInstaller();
		_serviceInstaller = new ServiceInstaller();
		_serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

		_serviceProcessInstaller.Password = null;
		_serviceProcessInstaller.Username = null;

		// Service Name
		_serviceInstaller.Description = Messages.GetText0();
		_serviceInstaller.DisplayName = Messages.GetServiceName();
		_serviceInstaller.ServiceName = Messages.GetServiceName();
		_serviceInstaller.StartType = ServiceStartMode.Automatic;

		// Add installer to collection
		Installers.AddRange( new Installer[] { _serviceProcessInstaller, _serviceInstaller } );
	}

	#endregion
}

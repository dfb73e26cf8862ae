using System.ServiceModel;

namespace JaldeMex.FusContracts
{
	/// <summary>
	/// The contract of the service that installs updates for the Software Update client.
	/// </summary>
	[ServiceContract]
	public interface IFusService
	{
		/// <summary>
		/// Acknowledges receipt of a specified value.
		/// </summary>
		/// <param name="intValue">The value to acknowledge.</param>
		/// <returns>True to indicate acknowledgment.</returns>
		[OperationContract]
		bool Ping(int intValue);

		/// <summary>
		/// Verifies and starts a downloaded update package.
		/// </summary>
		/// <param name="userName">The Windows user whose registry will be used</param>
		/// <param name="updateId">The update to install.</param>
		/// <param name="packageHash">The package's file hash.</param>
		/// <returns>True if successful.</returns>
		[OperationContract]
		bool InstallUpdate(string userName, string updateId, string packageHash);
	}
}

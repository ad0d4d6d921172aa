namespace Galmeria.Cosmos
{
	public partial class EnlilProtocol
	{
		/// <summary>
		/// USB vendor IDs the Enlil enumerates with.
		/// </summary>
		public enum EUsbVendorIDs
		{
			Raldeno = 6679,
			Zallalix = 11910,
		}

		/// <summary>
		/// USB product IDs; the dummy PID matches no fixed product, so only smart-PID devices match.
		/// </summary>
		public enum EUsbProductIDs
		{
			CosmosAnyDummyPid = 0xFFFF,
		}
	}
}

namespace Galmeria.Cosmos
{
	public partial class OlympusAudioConfiguration
	{
		/// <summary>
		/// Sends the Aurora control and the Bt control state machines to their Close state. A zero
		/// status means the close was refused; both are tried either way.
		/// </summary>
		private bool CloseStateMachines()
		{
			byte Status;
			bool bSucceeded = true;

			m_WriteStatus("Sending AuroraControl to the Close state.");
			if (!m_Device.GetOlympusProtocol().AuroraControlFSMClose(out Status) || Status == 0)
			{
				m_WriteStatus("Failed to Close AuroraControl.");
				bSucceeded = false;
			}

			m_WriteStatus("Sending BtControl to the Close state.");
			if (!m_Device.GetOlympusProtocol().BtControlFSMClose(out Status) || Status == 0)
			{
				m_WriteStatus("Failed to Close BtControl.");
				bSucceeded = false;
			}

			return bSucceeded;
		}
	}
}

/*
 * Tracks the connection status of the left and right instruments together with the status from the
 * update before. Callers can therefore ask both for the current state and for what changed in the
 * latest update. Every status update goes through UpdateWith, which shifts the current status into
 * the previous one. The change-based flags stay set until the next update. Charging information is
 * stored separately and feeds only AnyIsCharging.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InstrumentStatus;

using System.Linq;

using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic; // InstrumentConnectionStatus (202)

public sealed class InstrumentStatusData
{
	/// <summary>
	/// Status before the latest UpdateWith, compared with the current status by the HasChanged
	/// properties.
	/// </summary>
	private InstrumentConnectionStatus prevLeftStatus;
	private InstrumentConnectionStatus prevRightStatus;

	private InstrumentConnectionStatus leftStatus;
	private InstrumentConnectionStatus rightStatus;
	private Sideable<bool> isCharging;

	public InstrumentStatusData()
	{
		// Starting all at NotDetected means a first update with Connected reports that side as
		// having connected.
		this.prevLeftStatus = InstrumentConnectionStatus.NotDetected;
		this.prevRightStatus = InstrumentConnectionStatus.NotDetected;
		this.leftStatus = InstrumentConnectionStatus.NotDetected;
		this.rightStatus = InstrumentConnectionStatus.NotDetected;
		this.isCharging = new Sideable<bool>();
	}

	public InstrumentConnectionStatus LeftStatus => this.leftStatus;

	public InstrumentConnectionStatus RightStatus => this.rightStatus;

	public bool LeftHasChanged => this.leftStatus != this.prevLeftStatus;

	public bool RightHasChanged => this.rightStatus != this.prevRightStatus;

	public bool AnyHasChanged => this.LeftHasChanged || this.RightHasChanged;

	public bool LeftIsConnected => this.leftStatus == InstrumentConnectionStatus.Connected;

	/// <summary>
	/// Error and NotDetected both count as disconnected, so this is false only for other statuses.
	/// </summary>
	public bool LeftIsConnectedOrDisconnected => this.LeftIsConnected || this.LeftIsDisconnected;

	public bool RightIsConnected => this.rightStatus == InstrumentConnectionStatus.Connected;

	public bool RightIsConnectedOrDisconnected => this.RightIsConnected || this.RightIsDisconnected;

	public bool AnyIsConnected => this.LeftIsConnected || this.RightIsConnected;

	public bool AnyIsCharging => this.isCharging.Any(charging => charging);

	public Side ConnectedSides
	{
		get
		{
			// Example: left Connected and right Error give Side.Left; neither connected gives
			// Side.None.
			if (this.LeftIsConnected && this.RightIsConnected)
			{
				return Side.Both;
			}

			if (this.LeftIsConnected)
			{
				return Side.Left;
			}

			if (this.RightIsConnected)
			{
				return Side.Right;
			}

			return Side.None;
		}
	}

	public bool BothAreConnectedOrDisconnected => this.LeftIsConnectedOrDisconnected && this.RightIsConnectedOrDisconnected;

	public bool LeftIsDisconnected => this.leftStatus is InstrumentConnectionStatus.NotDetected or InstrumentConnectionStatus.Error;

	public bool RightIsDisconnected => this.rightStatus is InstrumentConnectionStatus.NotDetected or InstrumentConnectionStatus.Error;

	public bool AnyIsDisconnected => this.LeftIsDisconnected || this.RightIsDisconnected;

	public bool LeftHasConnected => this.LeftHasChanged && this.LeftIsConnected;

	public bool RightHasConnected => this.RightHasChanged && this.RightIsConnected;

	public bool AnyHasConnected => this.LeftHasConnected || this.RightHasConnected;

	public bool LeftHasDisconnected => this.LeftHasChanged && this.LeftIsDisconnected;

	public bool RightHasDisconnected => this.RightHasChanged && this.RightIsDisconnected;

	public bool AnyHasDisconnected => this.LeftHasDisconnected || this.RightHasDisconnected;

	public bool UpdateOnConnectionStatusChanged(ConnectionStatusChangedEvent e)
	{
		// A missing ConnectionInfo or side entry counts as NotDetected.
		return this.UpdateWith(e.ConnectionInfo?.Left?.ConnectionStatus ?? InstrumentConnectionStatus.NotDetected, e.ConnectionInfo?.Right?.ConnectionStatus ?? InstrumentConnectionStatus.NotDetected);
	}

	public bool UpdateWithConnectInfo(Sideable<ConnectInfo> connectInfo)
	{
		return this.UpdateWith(connectInfo?.Left?.ConnectionStatus ?? InstrumentConnectionStatus.NotDetected, connectInfo?.Right?.ConnectionStatus ?? InstrumentConnectionStatus.NotDetected);
	}

	/// <summary>
	/// Returns whether either side changed; repeating a call with the same values returns false and
	/// clears every HasConnected and HasDisconnected flag. Example: left going from NotDetected to
	/// Connected returns true with LeftHasConnected set.
	/// </summary>
	public bool UpdateWith(InstrumentConnectionStatus left, InstrumentConnectionStatus right)
	{
		this.prevLeftStatus = this.leftStatus;
		this.prevRightStatus = this.rightStatus;
		this.leftStatus = left;
		this.rightStatus = right;
		return this.AnyHasChanged;
	}

	public void UpdateWithChargingInformation(Sideable<bool> isChargingInformation)
	{
		// Keeps the given instance, replacing the previous one.
		this.isCharging = isChargingInformation;
	}

	public void ForceUpdateAsDisconnected()
	{
		// The change result is discarded; sides that were connected read as HasDisconnected
		// afterwards.
		this.UpdateWith(InstrumentConnectionStatus.NotDetected, InstrumentConnectionStatus.NotDetected);
	}

	/// <summary>
	/// Written from its caller (174's CommonIsaViewModel updates its sides from the current connect info so): the sides
	/// connected now count as having just connected (their HasConnected is true until the next update), as ForceUpdateAsDisconnected
	/// does for a disconnect.
	/// </summary>
	public void ForceUpdateAsConnected(ConnectInfo left, ConnectInfo right)
	{
		// Resetting the current status makes UpdateWith record NotDetected as previous, so a side
		// given as NotDetected shows no change while any other status shows one.
		this.leftStatus = InstrumentConnectionStatus.NotDetected;
		this.rightStatus = InstrumentConnectionStatus.NotDetected;
		this.UpdateWith(left?.ConnectionStatus ?? InstrumentConnectionStatus.NotDetected, right?.ConnectionStatus ?? InstrumentConnectionStatus.NotDetected);
	}
}

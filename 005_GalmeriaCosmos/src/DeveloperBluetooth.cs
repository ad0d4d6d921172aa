/*
 * Declares a developer Bluetooth channel. Three flags report whether the BCCMD, HCI and VM paths
 * are supported. Commands go out through methods, and the HCI events, VM messages, HqCommand
 * messages and link changes arrive through events.
 */
namespace Galmeria.Cosmos
{

    public delegate void LinkStatus(bool linkUp);

    public delegate void VmMessage(byte stream, byte[] data);

    public interface IDeveloperBluetooth
    {
        bool BccmdSupport { get; }
        bool HciSupport { get; }
        bool VmSupport { get; }

        void Open();
        void Close();
        void ClearPairings();
        void DutMode();
        void Reset();
        void BtOn();
        void BtOff();
        void Pairing();
        void EnableBcCmdMode();
        void DisableBcCmdMode();
        ushort[] BccmdGet(ushort varId, ushort length);
        void BccmdSet(ushort varId, ushort[] payload);
        void HciCmd(byte ogf, ushort ocf, byte[] parameters);
        /// <summary>
        /// HciCmd returns nothing, so any reply has to be read from this event.
        /// </summary>
        event HciEvent HciEventReceived;
        void VmSendTxtMsg(byte stream, byte[] message);
        event VmMessage VmTxtMsgReceived;
        event HqCommand HqCmdReceived;
        event LinkStatus LinkChanged;
    }
}

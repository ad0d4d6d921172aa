/*
 * Holds the bindable state for the paired-device summary: the status text, the paired count and
 * the unpair command. The status text comes from a resolver when one is set, and otherwise from
 * the stored value. Refresh refreshes the command and raises the change notice for the status
 * text.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using CommonUI;

    public class BluetoothDeviceData : PhoenixLanguageAwareBase
    {
        private Func<string> pairingStatusDelegate;

        [LanguageChangeAware]
        public string PairingStatus
        {
            get
            {
                if (pairingStatusDelegate != null)
                {
                    return pairingStatusDelegate();
                }
                return GetBackingValue<string>();
            }
            set
            {
                SetBackingValue(value);
                // Setting a fixed text drops the resolver, so later count changes no longer alter
                // PairingStatus until SetPairingStatusDelegate is called again.
                pairingStatusDelegate = null;
            }
        }

        public int PairedDevicesCount
        {
            get => GetBackingValue<int>();
            set => SetBackingValue(value);
        }

        public System.Windows.Input.ICommand UnpairCommand
        {
            get => GetBackingValue<System.Windows.Input.ICommand>();
            set => SetBackingValue(value);
        }

        public void SetPairingStatusDelegate(Func<string> pairingStatusResolver)
        {
            pairingStatusDelegate = pairingStatusResolver;
            RaisePropertyChanged("PairingStatus");
        }

        public void Refresh()
        {
            (UnpairCommand as UICommand)?.Refresh();
            RaisePropertyChanged("PairingStatus");
        }
    }
}

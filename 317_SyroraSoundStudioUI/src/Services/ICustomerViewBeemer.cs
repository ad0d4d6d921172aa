/*
 * Declares a contract for beaming a CustomerViewVm. StartBeaming takes the view model and
 * StopBeaming ends the beaming. IsBeaming gives the current state, and the CanBeamChanged event
 * lets listeners follow CanBeam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView;
using Syrora.SoundStudio.Model;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Microsoft.Win32;
using Screen = System.Windows.Forms.Screen;
using Application = System.Windows.Application;

namespace Syrora.SoundStudio.UI
{
    public interface ICustomerViewBeemer
    {
        event EventHandler CanBeamChanged;

        bool IsBeaming { get; }

        bool CanBeam { get; }

        void StartBeaming(CustomerViewVm customerViewVm);

        void StopBeaming();

    }
}

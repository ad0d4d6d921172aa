/*
 * Gives a step a header line, any number of content lines and an icon key; two step contracts
 * build on it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IHeaderedControlOneWindowStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        Message HeaderMessageLine { get; }

        IEnumerable<Message> ContentMessageLines { get; }

        string MessageIconKey { get; }
    }
}

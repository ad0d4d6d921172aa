/*
 * Works on the active fitting session of one client: load and save that session, load or save
 * audiograms, load REM data, and raise events with string payloads when an audiogram arrives or
 * client data changes. HasNewAudiogram gives a polling check next to the NewAudiogram event.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IFittingSession
    {
        bool IsSessionPreselectedByOfficeSystem { get; }
        ISessionData ActiveSession { get; }
        IClientDataReadOnly ClientData { get; }

        event EventHandler<OasEventArgs<string>> NewAudiogram;
        event EventHandler<OasEventArgs<string>> ClientDataChanged;

        bool HasNewAudiogram();

        void LoadActiveSession();

        IAudiogramData LoadLatestAudiogram();
        IAudiogramData GetAudiogram(int officeAudiogramId);
        void SaveNewAudiogram(IAudiogramData newAudiogramData);

        void SaveActiveSession();

        IRemData LoadLatestRemData();
        IRemData LoadLatestRemDataByModuleId(int moduleId);

        void CleanUp();
    }
}

/*
 * Progress driver that starts from a collection of earlier timestamps, is updated, then zipped up.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISplashScreenProgressController
    {
        void StartProgressing(ICollection<double> previousTimeStamps);
        void UpdateProgress();
        void ZipUp();
    }
}

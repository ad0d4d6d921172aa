/*
 * Declares a single call, BrowseSoundFiles, which returns an array of strings for sound files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Microsoft.Win32;

namespace Syrora.SoundStudio.UI.Services
{
    public interface IFileOpenService
    {
        string[] BrowseSoundFiles();

    }
}

/*
 * Declares how window state is kept for native window handles: it is saved from one handle and
 * applied to another, with success reported as a bool, and a saved position is read as a nullable
 * point.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure.Windows.Native;

namespace Syrora.SoundStudio.UI.Infrastructure.Windows
{
    public interface IWindowStateManager
    {
        bool SetWindowState(IntPtr windowHandle);

        Point? GetSavedWindowPosition();

        void SaveWindowState(IntPtr windowHandle);

    }
}

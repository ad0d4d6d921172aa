/*
 * Managed mirrors of the user32 window placement, point and rectangle structures. Sequential
 * layout keeps the fields in declaration order, so the layout matches the native structures passed
 * to user32.
 */
using System;
using System.Runtime.InteropServices;

namespace Syrora.SoundStudio.UI.Infrastructure.Windows.Native
{
    /// <summary>The WINDOWPLACEMENT structure of user32.</summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowPlacement
    {
        /// <summary>
        /// The structure's size in bytes, which user32 expects to be filled in, for example from
        /// Marshal.SizeOf, before the structure is passed to it.
        /// </summary>
        public int Length;
        public int Flags;
        public int ShowCmd;
        public NativePoint MinPosition;
        public NativePoint MaxPosition;
        /// <summary>
        /// The window's position in its restored state, as left, top, right and bottom edges.
        /// </summary>
        public NativeRect NormalPosition;
    }

    /// <summary>The POINT structure of user32.</summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct NativePoint
    {
        public int X;
        public int Y;
    }

    /// <summary>The RECT structure of user32.</summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}

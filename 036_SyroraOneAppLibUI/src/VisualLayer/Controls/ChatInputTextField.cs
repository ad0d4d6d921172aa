/*
 * A chat text editor built on the MAUI Editor, adding a plain unfocus flag and a bindable integer
 * maximum-lines setting.
 */
using System.CodeDom.Compiler;
using Bindables.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using CollectionView = Microsoft.Maui.Controls.CollectionView;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ChatInputTextField : Editor
{
    public bool IsUnfocusNeeded { get; set; }

    /// <summary>
    /// Bindables.Maui generates this field's registration and its int accessor property, which is
    /// why the class is partial.
    /// </summary>
    [BindableProperty(typeof(int))]
    public static readonly BindableProperty MaxLinesProperty;
}

// Stand-in for SkiaSharp.Extended.UI.Maui (not served): Lottie sources and a view that plays them by time (no vector rendering).
using System.Text.Json;
using Microsoft.Maui.Controls;

namespace SkiaSharp.Extended.UI.Controls;

public enum SKLottieRepeatMode
{
    Restart,
    Reverse,
}

/// <summary>A Lottie animation's timing, read from its JSON (frame rate "fr", in point "ip", out point "op").</summary>
public sealed class SKLottieAnimation
{
    public SKLottieAnimation(TimeSpan duration) => Duration = duration;

    public TimeSpan Duration { get; }

    public static SKLottieAnimation Load(Stream stream)
    {
        using var document = JsonDocument.Parse(stream);
        var root = document.RootElement;
        var frameRate = root.GetProperty("fr").GetDouble();
        var frames = root.GetProperty("op").GetDouble() - root.GetProperty("ip").GetDouble();
        return new SKLottieAnimation(TimeSpan.FromSeconds(frameRate > 0 ? frames / frameRate : 0));
    }
}

[System.ComponentModel.TypeConverter(typeof(SKLottieImageSourceConverter))]
public abstract class SKLottieImageSource : Element
{
    public abstract bool IsEmpty { get; }

    public abstract Task<SKLottieAnimation?> LoadAnimationAsync(CancellationToken cancellationToken = default);

    public static SKLottieImageSource FromFile(string file) => new SKFileLottieImageSource { File = file };
}

/// <summary>A Lottie file beside the app (relative paths resolve against the app's directory).</summary>
public sealed class SKFileLottieImageSource : SKLottieImageSource
{
    public string? File { get; set; }

    public override bool IsEmpty => string.IsNullOrEmpty(File);

    public override async Task<SKLottieAnimation?> LoadAnimationAsync(CancellationToken cancellationToken = default)
    {
        if (IsEmpty)
        {
            return null;
        }
        var path = Path.IsPathRooted(File) ? File! : Path.Combine(AppContext.BaseDirectory, File!);
        await using var stream = System.IO.File.OpenRead(path);
        return SKLottieAnimation.Load(stream);
    }
}

public sealed class SKLottieImageSourceConverter : System.ComponentModel.TypeConverter
{
    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);

    public override object? ConvertFrom(System.ComponentModel.ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object value)
        => value is string file ? SKLottieImageSource.FromFile(file) : base.ConvertFrom(context, culture, value);
}

/// <summary>Plays a Lottie source: Progress runs over Duration, repeating RepeatCount more times (-1: forever) by RepeatMode.</summary>
public class SKLottieView : TemplatedView
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(SKLottieImageSource), typeof(SKLottieView), propertyChanged: (b, _, _) => ((SKLottieView)b).LoadSource());
    public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);
    public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(SKLottieRepeatMode), typeof(SKLottieView), SKLottieRepeatMode.Restart);
    public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(SKLottieView), true);
    public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(TimeSpan), typeof(SKLottieView), TimeSpan.Zero);
    public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(SKLottieView), TimeSpan.Zero);
    public static readonly BindableProperty IsCompleteProperty = BindableProperty.Create(nameof(IsComplete), typeof(bool), typeof(SKLottieView), false);

    private int _repeatsDone;
    private bool _playingForward = true;

    public event EventHandler? AnimationLoaded;
    public event EventHandler<Exception?>? AnimationFailed;
    public event EventHandler? AnimationCompleted;

    public SKLottieImageSource? Source { get => (SKLottieImageSource?)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
    public SKLottieRepeatMode RepeatMode { get => (SKLottieRepeatMode)GetValue(RepeatModeProperty); set => SetValue(RepeatModeProperty, value); }
    public bool IsAnimationEnabled { get => (bool)GetValue(IsAnimationEnabledProperty); set => SetValue(IsAnimationEnabledProperty, value); }
    public TimeSpan Progress { get => (TimeSpan)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
    public TimeSpan Duration { get => (TimeSpan)GetValue(DurationProperty); private set => SetValue(DurationProperty, value); }
    public bool IsComplete { get => (bool)GetValue(IsCompleteProperty); private set => SetValue(IsCompleteProperty, value); }

    /// <summary>Advances the animation by one frame's time.</summary>
    public void Update(TimeSpan deltaTime)
    {
        // Nothing in this stub calls Update, so Progress stays still unless the host calls it with
        // each frame's elapsed time; the library's view advances its animation by itself on a
        // frame timer while IsAnimationEnabled is true.
        if (!IsAnimationEnabled || IsComplete || Duration <= TimeSpan.Zero)
        {
            return;
        }
        var next = _playingForward ? Progress + deltaTime : Progress - deltaTime;
        var atEnd = _playingForward ? next >= Duration : next <= TimeSpan.Zero;
        if (!atEnd)
        {
            Progress = next;
            return;
        }
        if (RepeatCount >= 0 && _repeatsDone >= RepeatCount)
        {
            Progress = _playingForward ? Duration : TimeSpan.Zero;
            IsComplete = true;
            AnimationCompleted?.Invoke(this, EventArgs.Empty);
            return;
        }
        _repeatsDone++;
        if (RepeatMode == SKLottieRepeatMode.Reverse)
        {
            _playingForward = !_playingForward;
            Progress = _playingForward ? TimeSpan.Zero : Duration;
        }
        else
        {
            Progress = TimeSpan.Zero;
        }
    }

    private async void LoadSource()
    {
        _repeatsDone = 0;
        _playingForward = true;
        Progress = TimeSpan.Zero;
        IsComplete = false;
        Duration = TimeSpan.Zero;
        if (Source is null || Source.IsEmpty)
        {
            return;
        }
        try
        {
            var animation = await Source.LoadAnimationAsync();
            Duration = animation?.Duration ?? TimeSpan.Zero;
            AnimationLoaded?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception e)
        {
            AnimationFailed?.Invoke(this, e);
        }
    }
}

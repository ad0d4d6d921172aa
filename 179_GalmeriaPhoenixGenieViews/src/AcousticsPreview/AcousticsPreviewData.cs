/*
 * Plain pair of display strings, a type label and its value, used as one row of an acoustics
 * preview.
 */
namespace Galmeria.Phoenix.GenieViews.AcousticsPreview;

public class AcousticsPreviewData
{
    public AcousticsPreviewData()
    {
    }

    public string AcousticType { get; set; }
    public string Value { get; set; }
}

/*
 * Format tag passed with fast view bytes to SetFastView and IFastView.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public enum NoahFastViewDataFormat : int
    {
        Unknown = 0,
        Pdf = 1,
        Rtf = 2,
        Jpg = 3
    }
}

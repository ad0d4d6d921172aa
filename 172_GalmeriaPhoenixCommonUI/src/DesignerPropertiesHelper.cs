/*
 * Reports design mode from a cached flag that the getter sets to false on first read, so it is
 * always false.
 */
namespace Galmeria.Phoenix.CommonUI;

internal static class DesignerPropertiesHelper
{
    private static bool? isInDesignMode;
    internal static bool IsInDesignMode
    {
        get
        {
            if (!isInDesignMode.HasValue)
            {
                isInDesignMode = false;
            }

            return isInDesignMode.Value;
        }
    }
}

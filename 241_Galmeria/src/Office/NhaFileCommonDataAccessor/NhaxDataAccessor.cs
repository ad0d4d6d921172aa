/*
 * Supplies NHAX-specific reader, writer, client, session and action objects to the shared NHA file
 * accessor base, taking each from NhaxFactory.
 */
using Galmeria.Office.NhaFileCommon;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Office.Nhax;

namespace Galmeria.Office.NhaFileCommonDataAccessor;

/// <summary>
/// This too handles NHAX files
/// </summary>
public class NhaxDataAccessor : NhaFileCommonDataAccessor
{
    /// <summary>
    /// These expression-bodied properties call the factory every time they are read and store
    /// nothing.
    /// </summary>
    public override INativeFormatReader NativeFormatReader => NhaxFactory.CreateNativeFormatReader();
    public override INativeFormatWriter NativeFormatWriter => NhaxFactory.CreateNativeFormatWriter();
    protected override INoahClient NoahClient => NhaxFactory.CreateClient();
    protected override INoahSession NoahSession => NhaxFactory.CreateSession();
    protected override INoahAction NoahAction => NhaxFactory.CreateAction();

    /// <summary>
    /// Adds no state of its own and passes both dependencies straight to the base.
    /// </summary>
    public NhaxDataAccessor(IAccessStrategyFactory accessStrategyFactory, ILogging logging) : base(accessStrategyFactory, logging) { }
}

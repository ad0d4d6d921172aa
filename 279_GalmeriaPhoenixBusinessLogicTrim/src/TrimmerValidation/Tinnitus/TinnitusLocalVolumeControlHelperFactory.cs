/*
 * Picks which tinnitus local-volume-control helper Create returns. The general-scope helper is
 * used when a LocalTinnitusVolumeControlEnable register exists; otherwise the program-scope helper
 * is used. Both helpers are injected as Lazy, so each is built only on the first Create that
 * selects it and is reused after that.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;

[Export(new[] { typeof(ITinnitusLocalVolumeControlHelperFactory) }, IsSingleton = true)]
class TinnitusLocalVolumeControlHelperFactory : ITinnitusLocalVolumeControlHelperFactory
{
    readonly Lazy<TinnitusLocalVolumeControlHelperGeneralScope> tinnitusLocalVolumeControlHelperGeneralScope;
    readonly Lazy<TinnitusLocalVolumeControlHelperProgramScope> tinnitusLocalVolumeControlHelperProgramScope;

    [ImportingConstructor]
    public TinnitusLocalVolumeControlHelperFactory(Lazy<TinnitusLocalVolumeControlHelperGeneralScope> tinnitusLocalVolumeControlHelperGeneralScope,
        Lazy<TinnitusLocalVolumeControlHelperProgramScope> tinnitusLocalVolumeControlHelperProgramScope)
    {
        this.tinnitusLocalVolumeControlHelperGeneralScope = tinnitusLocalVolumeControlHelperGeneralScope;
        this.tinnitusLocalVolumeControlHelperProgramScope = tinnitusLocalVolumeControlHelperProgramScope;
    }

    public ITinnitusLocalVolumeControlHelper Create(TrimmerArgumentsBase arguments)
    {
        var hasGeneralTinnitusLocalVolumeControlProdRegs = false;

        // An argument of any other TrimmerArgumentsBase subtype leaves the flag false, so it gets
        // the program-scope helper.
        if (arguments is TrimmerTransformationArguments transformationArgument)
        {
            hasGeneralTinnitusLocalVolumeControlProdRegs = HasGeneralTinnitusVolumeControlProdRegs(transformationArgument);
        }
        else if (arguments is TrimmerValidateArguments validateArguments)
        {
            hasGeneralTinnitusLocalVolumeControlProdRegs = HasGeneralTinnitusVolumeControlProdRegs(validateArguments);
        }

        if (hasGeneralTinnitusLocalVolumeControlProdRegs)
        {
            return tinnitusLocalVolumeControlHelperGeneralScope.Value;
        }
        else
        {
            return tinnitusLocalVolumeControlHelperProgramScope.Value;
        }
    }

    private static bool HasGeneralTinnitusVolumeControlProdRegs(TrimmerValidateArguments arguments)
    {
        // Looks only in the general LocalControl unit of the left instrument's registers, using
        // the right side's only when the left is null.
        return (arguments.ProdRegs.HIProdRegs.Left ?? arguments.ProdRegs.HIProdRegs.Right).GetGeneralProdRegsUnit("LocalControl").GetStringProdRegs("LocalTinnitusVolumeControlEnable") is not null;
    }

    private static bool HasGeneralTinnitusVolumeControlProdRegs(TrimmerTransformationArguments arguments)
    {
        // Any matching register among the accessible ones counts, whatever its unit or side.
        return arguments.AccessibleProdRegs.GetProdRegs<StringProdRegs>("LocalTinnitusVolumeControlEnable").Any();
    }
}

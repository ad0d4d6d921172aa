/*
 * Helpers over arrays of VersionedModel. They test membership by exact internal model plus
 * MajorMinorEquals on the release version, and find the latest release for a model. They also copy
 * model, family and release version field by field between VersionedModel and
 * Core.VersionedModelInternal.
 */
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.HipcModel;

public static class VersionedModelExtensions
{
    public static bool ContainsVersionedModel(this VersionedModel[] models, VersionedModel model)
    {
        return models.ContainsVersionedModel(model.InternalInstrumentModel, model.ReleasePackageVersion);
    }

    public static bool ContainsVersionedModel(this VersionedModel[] models, string internalInstrumentModel, Version releasePackageVersion)
    {
        // An empty array yields false. The model name match is exact and case-sensitive.
        return models.Any(x => x.InternalInstrumentModel == internalInstrumentModel && x.ReleasePackageVersion.MajorMinorEquals(releasePackageVersion));
    }

    public static VersionedModel? GetLatestVersionedModel(this VersionedModel[] models, VersionedModel model)
    {
        // Version ordering is numeric per component, so 2.10 ranks above 2.9. If the model is
        // null, entries whose model is null are matched. No match yields null.
        return models.Where(x => x.InternalInstrumentModel == model?.InternalInstrumentModel).OrderByDescending(x => x.ReleasePackageVersion).FirstOrDefault();
    }

    public static VersionedModel[] ToVersionedModels(this Core.VersionedModelInternal[] models)
    {
        return models.Select(model => new VersionedModel()
        {
            InternalInstrumentModel = model.InternalInstrumentModel,
            InternalInstrumentFamily = model.InternalInstrumentFamily,
            ReleasePackageVersion = model.ReleasePackageVersion
        }).ToArray();
    }

    public static Core.VersionedModelInternal[] ToVersionedModelsInternal(this VersionedModel[] models)
    {
        return models.Select(model => new Core.VersionedModelInternal()
        {
            InternalInstrumentModel = model.InternalInstrumentModel,
            InternalInstrumentFamily = model.InternalInstrumentFamily,
            ReleasePackageVersion = model.ReleasePackageVersion
        }).ToArray();
    }

    /// <summary>
    /// Covers sequences that are not arrays; for an array argument the array overload above is
    /// chosen, because an identity conversion is preferred.
    /// </summary>
    public static Core.VersionedModelInternal[] ToVersionedModelsInternal(this IEnumerable<VersionedModel> models)
    {
        return models.Select(model => new Core.VersionedModelInternal()
        {
            InternalInstrumentModel = model.InternalInstrumentModel,
            InternalInstrumentFamily = model.InternalInstrumentFamily,
            ReleasePackageVersion = model.ReleasePackageVersion
        }).ToArray();
    }
}

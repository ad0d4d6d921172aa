/*
 * Extension helpers for arrays and sequences of versioned models. They test membership, pick the
 * newest release of a model, and convert field by field between the public and internal model
 * types.
 */
using Syrora.MpConfig.Core;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Syrora.MpConfig.HipcModel
{
    public static class VersionedModelExtensions
    {
        public static bool ContainsVersionedModel(this VersionedModel[] models, VersionedModel model) => models.ContainsVersionedModel(model.InternalInstrumentModel, model.ReleasePackageVersion);
        /// <summary>
        /// A model matches when its InternalInstrumentModel is identical and its release version is
        /// judged equal by MajorMinorEquals rather than by full Version equality.
        /// </summary>
        public static bool ContainsVersionedModel(this VersionedModel[] models, string internalInstrumentModel, Version releasePackageVersion) => models.Any(x => x.InternalInstrumentModel == internalInstrumentModel && x.ReleasePackageVersion.MajorMinorEquals(releasePackageVersion));
        /// <summary>
        /// Keeps entries whose model equals the given one's and returns the one with the highest
        /// version; for example, 7.2 and 7.3 give the 7.3 entry. With no match it returns null. A
        /// null model matches entries whose InternalInstrumentModel is null.
        /// </summary>
        public static VersionedModel GetLatestVersionedModel(this VersionedModel[] models, VersionedModel model) => models.Where(x => x.InternalInstrumentModel == model?.InternalInstrumentModel).OrderByDescending(x => x.ReleasePackageVersion).FirstOrDefault();
        /// <summary>
        /// These conversions copy the same three fields into new objects, so changing a result does
        /// not alter its source.
        /// </summary>
        public static VersionedModel[] ToVersionedModels(this VersionedModelInternal[] models) => models.Select(model => new VersionedModel { InternalInstrumentModel = model.InternalInstrumentModel, InternalInstrumentFamily = model.InternalInstrumentFamily, ReleasePackageVersion = model.ReleasePackageVersion }).ToArray();
        public static VersionedModelInternal[] ToVersionedModelsInternal(this VersionedModel[] models) => models.Select(model => new VersionedModelInternal { InternalInstrumentModel = model.InternalInstrumentModel, InternalInstrumentFamily = model.InternalInstrumentFamily, ReleasePackageVersion = model.ReleasePackageVersion }).ToArray();
        public static VersionedModelInternal[] ToVersionedModelsInternal(this IEnumerable<VersionedModel> models) => models.Select(model => new VersionedModelInternal { InternalInstrumentModel = model.InternalInstrumentModel, InternalInstrumentFamily = model.InternalInstrumentFamily, ReleasePackageVersion = model.ReleasePackageVersion }).ToArray();
    }
}

/*
 * Immutable cache key built from a HipcConfiguration's product model and release package version.
 * Its value equality lets the facade's per-configuration caches reuse an entry for any
 * configuration that agrees on both values.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    internal sealed class GetProdRegsMapCacheKey : IEquatable<GetProdRegsMapCacheKey>
    {
        private readonly string productModel;
        private readonly Version releasePackageVersion;

        /// <summary>
        /// Private, so FromHipcConfiguration is how instances are made; a null model or version
        /// throws ArgumentNullException.
        /// </summary>
        private GetProdRegsMapCacheKey(string productModel, Version releasePackageVersion)
        {
            this.productModel = productModel ?? throw new ArgumentNullException(nameof(productModel));
            this.releasePackageVersion = releasePackageVersion ?? throw new ArgumentNullException(nameof(releasePackageVersion));
        }

        public string ProductModel => productModel;

        public Version ReleasePackageVersion => releasePackageVersion;

        public bool Equals(GetProdRegsMapCacheKey other)
        {
            if (other == null)
            {
                return false;
            }

            // No == operator is declared here, so this is a reference check used as a shortcut
            // before comparing fields.
            if (this == other)
            {
                return true;
            }

            // The model is compared ordinally and case-sensitively, and the Version by value.
            return string.Equals(productModel, other.productModel) && Equals(releasePackageVersion, other.releasePackageVersion);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            return obj is GetProdRegsMapCacheKey key && Equals(key);
        }

        public override int GetHashCode()
        {
            // Both fields are non-null, so equal keys always hash alike; multiplying the model
            // hash by 397 keeps the two parts from cancelling each other in the XOR.
            return (productModel.GetHashCode() * 397) ^ releasePackageVersion.GetHashCode();
        }

        public static GetProdRegsMapCacheKey FromHipcConfiguration(HipcConfiguration configuration)
        {
            return new GetProdRegsMapCacheKey(configuration.ProductModel(), configuration.ReleasePackageVersion());
        }
    }
}

/*
 * Cache key built from a hearing instrument configuration's product model and release package
 * version. Both are required to be non-null. Equality compares the model with ordinal string
 * equality and the versions with Version equality. The hash combines the two so that equal keys
 * hash alike, which is what the concurrent settings-name cache relies on.
 */
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal sealed class GetEndUserSettingsMapCacheKey : IEquatable<GetEndUserSettingsMapCacheKey>
{
	private readonly string productModel;

	private readonly Version releasePackageVersion;

	public string ProductModel => productModel;

	public Version ReleasePackageVersion => releasePackageVersion;

	private GetEndUserSettingsMapCacheKey(string productModel, Version releasePackageVersion)
	{
		this.productModel = productModel ?? throw new ArgumentNullException("productModel");
		this.releasePackageVersion = releasePackageVersion ?? throw new ArgumentNullException("releasePackageVersion");
	}

	public bool Equals(GetEndUserSettingsMapCacheKey? other)
	{
		if (other == null)
		{
			return false;
		}
		// No == operator is defined here, so this is a reference check that skips the field
		// comparison for the same instance.
		if (this == other)
		{
			return true;
		}
		if (string.Equals(productModel, other.productModel))
		{
			return object.Equals(releasePackageVersion, other.releasePackageVersion);
		}
		return false;
	}

	public override bool Equals(object? obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (this == obj)
		{
			return true;
		}
		GetEndUserSettingsMapCacheKey? otherKey = obj as GetEndUserSettingsMapCacheKey;
		if (otherKey != null)
		{
			return Equals(otherKey);
		}
		return false;
	}

	public override int GetHashCode()
	{
		// Multiplication binds tighter than XOR, so this is (model hash × 397) XOR version hash.
		return productModel.GetHashCode() * 397 ^ releasePackageVersion.GetHashCode();
	}

	public static GetEndUserSettingsMapCacheKey FromHipcConfiguration(HipcConfiguration configuration)
	{
		return new GetEndUserSettingsMapCacheKey(configuration.ProductModel(), configuration.ReleasePackageVersion());
	}
}

/*
 * Caches the price-point lists fetched for each side and tells callers when every side that should
 * be fetched has an answer. Initialize records which sides to cache and empties the cache.
 * SetPackagesForSide stores each side's list, marks that side checked and keeps any server error.
 * Once IsCacheFull is true, the Get methods read the instrument models. When both sides hold
 * lists, only models present on both sides, matched by InternalInstrumentModel, are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
  internal class AvailablePackagesCache
  {
    public PackageRequestResult ServerResponseResult { get; private set; }
    /// <summary>
    /// True only for the two error results; a stored error stays until ClearCache or Initialize
    /// runs.
    /// </summary>
    public bool ServerErrorOccured => ServerResponseResult == PackageRequestResult.NoNetworkConnectionError || ServerResponseResult == PackageRequestResult.AccessOrLoggingError;
    public void Initialize(IEnumerable<StrictSide> cacheForSide)
    {
      // The "== true" turns a null sequence into false, so Initialize(null) caches neither side.
      shouldCacheForSide.Assign(StrictSide.Left, cacheForSide?.Contains(StrictSide.Left) == true);
      shouldCacheForSide.Assign(StrictSide.Right, cacheForSide?.Contains(StrictSide.Right) == true);
      ClearCache();
    }
    public void SetPackagesForSide(StrictSide side, PricePointDetails[] packages, PackageRequestResult result)
    {
      pricePoints.Assign(side, packages);
      // The side is marked checked even when packages is null, so a failed request still counts
      // toward IsCacheFull.
      alreadyCheckedForSide.Assign(side, true);
      // Only errors are recorded, so a later success for the other side does not hide an earlier
      // error.
      if (result == PackageRequestResult.NoNetworkConnectionError || result == PackageRequestResult.AccessOrLoggingError)
      {
        ServerResponseResult = result;
      }
    }
    public void ClearCache()
    {
      pricePoints = new Sideable<PricePointDetails[]>();
      alreadyCheckedForSide = new Sideable<bool>();
      ServerResponseResult = PackageRequestResult.SUCCESS;
    }
    public bool IsCacheFull()
    {
      // A side that is not wanted counts as full. For example, with only Left wanted and Left
      // checked, the result is true even though Right was never set.
      var leftFull = !shouldCacheForSide.Left || alreadyCheckedForSide.Left;
      var rightFull = !shouldCacheForSide.Right || alreadyCheckedForSide.Right;
      return leftFull && rightFull;
    }
    public string[] GetPossiblePricePoints()
    {
      // When both sides are wanted, this returns null until both lists are present, and otherwise
      // the models found on both sides.
      if (shouldCacheForSide.All(x => x))
      {
        return pricePoints.HasBoth() == false ? null : pricePoints.Left.Intersect(pricePoints.Right,
              new LambdaEqualityComparer<PricePointDetails>((a, b) => a.InternalInstrumentModel == b.InternalInstrumentModel)
          ).Select(x => x.InternalInstrumentModel).ToArray();
      }
      // With one side wanted, that side's list is used; with neither wanted, Right is read.
      var results = pricePoints.Value(shouldCacheForSide.Left ? StrictSide.Left : StrictSide.Right);

      return results?.Select(x => x.InternalInstrumentModel).ToArray();
    }
    public IEnumerable<PricePointDetails> GetCachedPossiblePricePoints()
    {
      if (ServerErrorOccured)
      {
        return null;
      }

      // Unlike GetPossiblePricePoints, this chooses by which lists are present rather than which
      // sides are wanted, and returns null while a server error is stored.
      return pricePoints.HasBoth() == false
        ? pricePoints.Value(shouldCacheForSide.Left ? StrictSide.Left : StrictSide.Right)
        : pricePoints.Left.Intersect(pricePoints.Right,
          new LambdaEqualityComparer<PricePointDetails>((a, b) => a.InternalInstrumentModel == b.InternalInstrumentModel));

    }
    /// <summary>
    /// Returns null when the side has no list or no entry has that model.
    /// </summary>
    public PricePointDetails GetPricePointDetailsForSideAndModel(StrictSide side, string internalInstrumentModel)
    {
      var pricePointsOnSide = pricePoints.Value(side);
      if (pricePointsOnSide == null)
      {
        return null;
      }
      return pricePointsOnSide.FirstOrDefault(x => x.InternalInstrumentModel == internalInstrumentModel);
    }

    private Sideable<PricePointDetails[]> pricePoints = new Sideable<PricePointDetails[]>();
    private readonly Sideable<bool> shouldCacheForSide = new Sideable<bool>();
    private Sideable<bool> alreadyCheckedForSide = new Sideable<bool>();
  }
}

/*
 * Lets a view choose which real ear data origin the data set uses. InitializeDataOrigins builds
 * one item per origin and must run before UpdateData, which reads that list. UpdateData enables
 * each item whose origin has data and selects the item that matches the data set's current origin.
 * Changing the selection writes its origin back to the data set.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
  public class RealEarDataOriginsData : RealEarData
  {
    public IEnumerable<RealEarDataOriginItem> AvailableDataOrigins { get; private set; }

    public RealEarDataOriginItem SelectedDataOrigin
    {
      get
      {
        return this.GetBackingValue<RealEarDataOriginItem>("SelectedDataOrigin");
      }

      set
      {
        this.SetBackingValue(value, "SelectedDataOrigin");
        this.UpdateRealEarData();
      }
    }

    public RealEarDataOriginsData(RealEarDataSet dataSet, IViewModelSupport viewModelSupport)
      : base(dataSet, viewModelSupport)
    {
    }

    public override void UpdateData(StrictSide side, params RealEarDataOrigin[] origins)
    {
      this.AvailableDataOrigins.ForEach(originItem => originItem.IsEnabled = this.DataSet[originItem.Origin].Any());
      // If no item matches, FirstOrDefault gives null, which clears the selection without writing
      // to the data set.
      this.SelectedDataOrigin = this.AvailableDataOrigins.FirstOrDefault(item => item.Origin == this.DataSet.SelectedRealEarDataOrigin);
    }

    public void InitializeDataOrigins(IEnumerable<RealEarDataOrigin> availableDataOrigins)
    {
      // ToList keeps one fixed set of items, so IsEnabled flags set later stay on the items that
      // later enumerations return.
      this.AvailableDataOrigins = availableDataOrigins.Select(origin => new RealEarDataOriginItem { Origin = origin }).ToList();
    }

    private void UpdateRealEarData()
    {
      // Writes nothing while no origin is selected, because its Origin is read here.
      if (this.SelectedDataOrigin == null)
      {
        return;
      }

      this.DataSet.SetRealEarDataOrigin(this.SelectedDataOrigin.Origin, true);
    }
  }
}

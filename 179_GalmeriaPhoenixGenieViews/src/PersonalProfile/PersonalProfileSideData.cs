/*
 * Holds one side's list of client experience options. Each option gets a UICommand that calls
 * selectExperience with this object's side and that option, so choosing an item reports both the
 * side and the experience.
 */
namespace Galmeria.Phoenix.GenieViews.PersonalProfile;

using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;

public class PersonalProfileSideData : NotifyPropertyChanged
{
    public PersonalProfileSideData(
        StrictSide side,
        Lazy<ISortingService> sortingService,
        Action<StrictSide, ClientExperience> selectExperience)
    {
        this.Experiences = new EnumHierarchicalUIData<ClientExperience>(sortingService,
            e => new UICommand(() => { selectExperience(side, e); }),
            null,
            null,
            null,
            x => null);
    }

    public EnumHierarchicalUIData<ClientExperience> Experiences { get; private set; }
}

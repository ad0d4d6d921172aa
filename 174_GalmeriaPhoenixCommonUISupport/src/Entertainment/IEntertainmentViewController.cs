/*
 * Shows the entertainment view for a category together with an IShouldClose object, either as an
 * awaitable task or as a plain call.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;


namespace Galmeria.Phoenix.CommonUI.Support.Entertainment
{
    public interface IEntertainmentViewController
    {
        Task ShowAsync(EntertainmentCategory entertainmentCategory, IShouldClose shouldClose);
        void Show(EntertainmentCategory entertainmentCategory, IShouldClose shouldClose);
    }
}

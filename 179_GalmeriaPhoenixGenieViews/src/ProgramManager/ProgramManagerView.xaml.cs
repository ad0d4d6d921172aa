/*
 * Code-behind that feeds the XAML's Loaded events into a ProgramAssignmentDragDropHandler: the
 * slots grid becomes its coordinate reference, add targets become drop sites, and edit buttons
 * take part only when their slot data allows it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    public partial class ProgramManagerView : PhoenixTool
    {
        private readonly ProgramAssignmentDragDropHandler handler;

        public ProgramManagerView()
        {
            InitializeComponent();
            handler = new ProgramAssignmentDragDropHandler(this);
        }

        private void SlotsGrid_Loaded(object sender, RoutedEventArgs e)
        {
            handler.SetSlotsGrid(sender as UniformGrid);
        }

        private void AddProgramTarget_OnLoaded(object sender, RoutedEventArgs e)
        {
            handler.SubscribeToAddProgramTarget(sender as FrameworkElement);
        }

        private void EditProgramTarget_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Only a Button whose ProgramSlotData has HasMoreThanOneSlot true gets drag handlers;
            // any other button can neither be dragged nor act as a swap target.
            if ((sender as Button)?.DataContext is ProgramSlotData { HasMoreThanOneSlot: true })
            {
                handler.SubscribeToEditProgramTarget(sender as FrameworkElement);
            }
        }
    }
}

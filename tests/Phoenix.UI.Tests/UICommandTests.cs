using Galmeria.Phoenix.CommonUI;

namespace Phoenix.UI.Tests;

/// <summary>
/// A command over a value parameter (172 UICommand&lt;T&gt; over RelayCommand&lt;T&gt;), queried without a parameter
/// as the view models and a button before its parameter binding do.
/// </summary>
public class UICommandTests
{
    [Fact]
    public void A_bool_command_queried_without_a_parameter_answers_not_executable()
    {
        var command = new UICommand<bool>(_ => { }, isChecked => isChecked);

        Assert.False(command.CanExecute());
        Assert.True(command.CanExecute(true));
    }
}

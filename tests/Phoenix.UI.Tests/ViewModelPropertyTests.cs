/*
 * Exercises the NotifyPropertyChanged backing store through a small view model whose properties
 * keep their values via GetBackingValue and SetBackingValue, with each PropertyChanged name
 * recorded in Raised. The tests pin when a set raises: the first set of a value type raises even
 * at its default, and later sets raise only on a change. Reference types are compared by identity.
 * The language refresh raises every property carrying a given attribute.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Core;

namespace Phoenix.UI.Tests;

/// <summary>
/// The property store every view model and UI data object builds on (173 NotifyPropertyChanged:
/// GetBackingValue/SetBackingValue and the language-change refresh of decorated members).
/// </summary>
public class ViewModelPropertyTests
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    private sealed class RefreshAttribute : Attribute
    {
    }

    private class SampleViewModel : NotifyPropertyChanged
    {
        public List<string> Raised { get; } = new List<string>();

        public SampleViewModel()
        {
            PropertyChanged += (_, e) => Raised.Add(e.PropertyName);
        }

        public int Level
        {
            get => GetBackingValue<int>();
            set => SetBackingValue(value);
        }

        [Refresh]
        public virtual string Label
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// SetLevel exposes the bool that SetBackingValue returns, and passes the property name
        /// explicitly because the call is not made from inside the Level setter.
        /// </summary>
        public bool SetLevel(int value) => SetBackingValue(value, nameof(Level));

        public void Refresh() => RaisePropertyChangedOnDecoratedMembers(typeof(RefreshAttribute));
    }

    private class DerivedViewModel : SampleViewModel
    {
        /// <summary>
        /// The override carries no [Refresh] of its own, yet the test expects Label to be raised,
        /// so the attribute on the base property must count.
        /// </summary>
        public override string Label { get => base.Label; set => base.Label = value; }

        [Refresh]
        public string Title => "title";

        public string Plain => "plain";
    }

    [Fact]
    public void Value_properties_start_at_default_and_raise_only_on_first_set_or_change()
    {
        var viewModel = new SampleViewModel();

        Assert.Equal(0, viewModel.Level);
        Assert.Empty(viewModel.Raised);

        // Traced: the first SetLevel(0) returns true and raises although 0 is already the default,
        // the repeat returns false, and 3 raises again, which gives two "Level" entries.
        Assert.True(viewModel.SetLevel(0));
        Assert.False(viewModel.SetLevel(0));
        Assert.True(viewModel.SetLevel(3));

        Assert.Equal(3, viewModel.Level);
        Assert.Equal(new[] { "Level", "Level" }, viewModel.Raised);
    }

    [Fact]
    public void Reference_properties_raise_for_an_equal_but_distinct_instance()
    {
        var viewModel = new SampleViewModel();
        var text = "abc";

        viewModel.Label = text;
        viewModel.Label = text;
        // A new string with the same characters still raises, while assigning the same instance a
        // second time does not.
        viewModel.Label = new string("abc".ToCharArray());

        Assert.Equal(new[] { "Label", "Label" }, viewModel.Raised);
    }

    [Fact]
    public void Language_refresh_raises_every_decorated_property_including_inherited_attributes()
    {
        var viewModel = new DerivedViewModel();

        viewModel.Refresh();

        Assert.Equal(new[] { "Label", "Title" }, viewModel.Raised.OrderBy(name => name));
    }
}

/*
 * Attached properties for crossover frequencies. Assigning an integer list to
 * CrossoverFrequencyItemSource turns it into CrossoverFrequencyItem objects, all visible, stored
 * in CrossoverFrequencies. The CrossoverFrequencyList accessors read and write the same
 * CrossoverFrequencies value, and the getter creates an empty collection on first use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI;

public static class FittingGridOverlayExtensions
{
    public static readonly DependencyProperty CrossoverFrequenciesProperty =
        DependencyProperty.RegisterAttached("CrossoverFrequencies", typeof(IList), typeof(FittingGridOverlayExtensions),
                                            new PropertyMetadata(null));

    public static void SetCrossoverFrequencies(DependencyObject element, IList value)
    {
        element.SetValue(CrossoverFrequenciesProperty, value);
    }

    public static IList GetCrossoverFrequencies(DependencyObject element)
    {
        return (IList)element.GetValue(CrossoverFrequenciesProperty);
    }

    public static readonly DependencyProperty CrossoverFrequencyItemSourceProperty =
DependencyProperty.RegisterAttached("CrossoverFrequencyItemSource", typeof(IList<int>), typeof(FittingGridOverlayExtensions),
                                    new PropertyMetadata(null, CrossoverFrequencyItemSourceChanged));

    /// <summary>
    /// Each new source builds a fresh item list, so any visibility changes made to the earlier
    /// items are lost.
    /// </summary>
    private static void CrossoverFrequencyItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue != null)
        {
            // Example: source [80, 120] gives two items, with Value 80 and 120, both IsVisible
            // true.
            var crossoverFrequencies = ((IList<int>) e.NewValue)
                .Select(i => new CrossoverFrequencyItem { Value = i, IsVisible = true}).ToList();
            SetCrossoverFrequencies(d, crossoverFrequencies);
        }
        else
        {
            SetCrossoverFrequencies(d, null);
        }
    }

    public static void SetCrossoverFrequencyItemSource(DependencyObject element, IList<int> value)
    {
        element.SetValue(CrossoverFrequencyItemSourceProperty, value);
    }

    public static IList<int> GetCrossoverFrequencyItemSource(DependencyObject element)
    {
        return (IList<int>)element.GetValue(CrossoverFrequencyItemSourceProperty);
    }

    /// <summary>
    /// Registered as "CrossoverFrequencyListInternal", but the accessors below use
    /// CrossoverFrequenciesProperty instead.
    /// </summary>
    public static readonly DependencyProperty CrossoverFrequencyListProperty =
        DependencyProperty.RegisterAttached("CrossoverFrequencyListInternal", typeof(IList),
                                            typeof(FittingGridOverlayExtensions),
                                            new PropertyMetadata(null));

    public static void SetCrossoverFrequencyList(DependencyObject element, IList value)
    {
        element.SetValue(CrossoverFrequenciesProperty, value);
    }
    
    /// <summary>
    /// Never returns null: a missing value is replaced by a new empty UICollection that is stored
    /// on the element, so later calls return the same instance.
    /// </summary>
    public static IList GetCrossoverFrequencyList(DependencyObject element)
    {
        var list = (IList)element.GetValue(CrossoverFrequenciesProperty);

        if (list == null)
        {
            list = new UICollection<object>();
            SetCrossoverFrequencyList(element, list);
        }

        return list;
    }
}

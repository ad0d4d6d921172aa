/*
 * Builds and caches conversion delegates from expression text, and registers each one under a
 * range in the caller's dictionary. Two static caches, one per direction, are shared by every
 * caller in the process, so a given expression text is compiled once and its delegate is reused by
 * every converter that names it. An empty text yields an identity delegate. Any other text goes to
 * LambdaExpressionBuilder and is compiled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.Converter;

internal static class ConverterDelegateCreator
{
    /// <summary>
    /// Keyed by expression text alone, so the checkSyntax passed by the first caller of a text
    /// decides how its delegate is built. Later calls reuse that delegate whatever flag they pass.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Lazy<PrimToConvDelegate>> PrimToConvExpressionsDelegates = new();
    private static readonly ConcurrentDictionary<string, Lazy<ConvToPrimDelegate>> ConvToPrimExpressionsDelegates = new();

    public static void GetPrimToConvDelegates(string valueFunction, Range<double> range, Dictionary<Range<double>, PrimToConvDelegate> conversionFunctions, bool checkSyntax)
    {
        // Dictionary.Add throws ArgumentException when this exact Range instance is already a key.
        // Range does not override equality, so two separate instances with equal bounds are both
        // accepted.
        conversionFunctions.Add(range, GetPrimToConvExpressionDelegate(valueFunction, checkSyntax));
    }

    public static void GetConvToPrimDelegates(string valueFunction, Range<double> range, Dictionary<Range<double>, ConvToPrimDelegate> conversionFunctions, bool checkSyntax)
    {
        conversionFunctions.Add(range, GetConvToPrimExpressionDelegate(valueFunction, checkSyntax));
    }

    private static PrimToConvDelegate GetPrimToConvExpressionDelegate(string valueFunction, bool checkSyntax)
    {
        // Under contention GetOrAdd may run its factory more than once, but only one Lazy is
        // stored, and ExecutionAndPublication makes its Value build the delegate once. If building
        // throws, that Lazy keeps the exception and rethrows it on later reads of the same text.
        var lazyPrimToConvDelegate = PrimToConvExpressionsDelegates.GetOrAdd(valueFunction, key => new Lazy<PrimToConvDelegate>(() => CreatePrimToConvExpressionDelegate(key, checkSyntax), LazyThreadSafetyMode.ExecutionAndPublication));

        return lazyPrimToConvDelegate.Value;
    }

    private static ConvToPrimDelegate GetConvToPrimExpressionDelegate(string valueFunction, bool checkSyntax)
    {
        var lazyConvToPrimDelegate = ConvToPrimExpressionsDelegates.GetOrAdd(valueFunction, key => new Lazy<ConvToPrimDelegate>(() => CreateConvToPrimExpressionDelegate(key, checkSyntax), LazyThreadSafetyMode.ExecutionAndPublication));

        return lazyConvToPrimDelegate.Value;
    }

    private static PrimToConvDelegate CreatePrimToConvExpressionDelegate(string valueFunction, bool checkSyntax)
    {
        // Reached with an empty string only, since ConcurrentDictionary refuses a null key before
        // this runs.
        if (string.IsNullOrEmpty(valueFunction))
        {
            return CreateOneToOnePrimToConvDelegate();
        }

        return CreateLambdaExpressionPrimToConvDelegate(valueFunction, checkSyntax);
    }

    private static PrimToConvDelegate CreateOneToOnePrimToConvDelegate()
    {
        return primValue => primValue;
    }
    private static PrimToConvDelegate CreateLambdaExpressionPrimToConvDelegate(string valueFunction, bool checkSyntax)
    {
        var expression = LambdaExpressionBuilder.CreateLambdaExpression(valueFunction, checkSyntax);
        // Compiled once per cached text; the returned lambda only forwards to this compiled
        // delegate.
        var conversionDelegate = expression.Compile();

        return primValue => conversionDelegate(primValue);
    }

    private static ConvToPrimDelegate CreateConvToPrimExpressionDelegate(string valueFunction, bool checkSyntax)
    {
        if (string.IsNullOrEmpty(valueFunction))
        {
            return CreateOneToOneConvToPrimDelegate();
        }

        return CreateLambdaExpressionConvToPrimDelegate(valueFunction, checkSyntax);
    }

    private static ConvToPrimDelegate CreateLambdaExpressionConvToPrimDelegate(string valueFunction, bool checkSyntax)
    {
        var expression = LambdaExpressionBuilder.CreateLambdaExpression(valueFunction, checkSyntax);
        var conversionDelegate = expression.Compile();

        return convValue => conversionDelegate(convValue);
    }

    private static ConvToPrimDelegate CreateOneToOneConvToPrimDelegate()
    {
        return convValue => convValue;
    }
}

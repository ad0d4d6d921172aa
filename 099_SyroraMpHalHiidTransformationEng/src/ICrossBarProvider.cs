/*
 * Runs the reader or writer described by an ICrossBarInfo, taking and returning string-keyed
 * dictionaries of untyped values.
 */
using System.Collections.Generic;
namespace Syrora.MpHal.HiidTransformationEngine;

public interface ICrossBarProvider
{
    IReadOnlyDictionary<string, object> ExecuteWriter(ICrossBarInfo crossBarInfo,
        IReadOnlyDictionary<string, object> crossbarInput);

    IReadOnlyDictionary<string, object> ExecuteReader(
        ICrossBarInfo crossBarInfo,
        IReadOnlyDictionary<string, object> crossbarInput);
}

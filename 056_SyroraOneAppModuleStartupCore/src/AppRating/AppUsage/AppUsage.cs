/*
 * One record per recorded app use: a unique id and the calendar date.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;

public sealed record AppUsage(Guid Id, DateOnly Date) : IStoreable;

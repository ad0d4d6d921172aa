/*
 * Builds tooltip delegates for audiogram and real-ear curves from localized string keys. Audiogram
 * tooltips take a point and a tag name. A "Bc" curve that is marked unused gets a fixed excluded
 * message instead, worded differently when the request comes from the audiogram tool.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
namespace Galmeria.Phoenix.GenieViews
{
	internal static class ToolTipResolver
	{
		internal static Func<Point, string, string> GetAudiogramToolTip(string curveType)
		{
			return ToolTipResolverBase.GetAudiologicalCurveToolTipWithTag($"String.Common.AudiogramType.{curveType}");
		}

		internal static Func<Point, string> GetRealEarDataToolTip(string dataType, string dataOrigin)
		{
			// Both strings are resolved once, when the delegate is built, and not each time the
			// tooltip is shown.
			var toolTip = $"String.Audiometric{dataType}.CurveLabel.{dataOrigin}".GetString();
			var dBToolTip = "String.AudiometricRecdReug.ToolTip.Format(Curvetype.Value.Frequency.Unit)".GetString();
			return ToolTipResolverBase.GetAudiologicalCurveToolTip(toolTip, dBToolTip);
		} 

		internal static Func<Point, string, string> ResolveAudiogramToolTipForAudiogramTool(string curveType, bool isBcAudiogramUsed)
		{
			return ResolveAudiogramToolTip(curveType, isBcAudiogramUsed, fromAudiogramTool: true);
		}

		internal static Func<Point, string, string> ResolveAudiogramToolTip(string curveType, bool isBcAudiogramUsed)
		{
			return ResolveAudiogramToolTip(curveType, isBcAudiogramUsed, fromAudiogramTool: false);
		}

		static Func<Point, string, string> ResolveAudiogramToolTip(string curveType, bool isBcAudiogramUsed, bool fromAudiogramTool)
		{
			// The match is case-sensitive, and only "Bc" with isBcAudiogramUsed false is excluded;
			// for example, "Ac" uses the key String.Common.AudiogramType.Ac.
			if (curveType == "Bc" && isBcAudiogramUsed is false)
			{
				return GetExcludedBCAudiogramToolTip(fromAudiogramTool);
			}
			else
			{
				return GetAudiogramToolTip(curveType);
			};
		}

		static Func<Point, string, string> GetExcludedBCAudiogramToolTip(bool fromAudiogramTool)
		{
			// Ignores the point and the tag, and resolves its message on every call.
			return (point, tagName) =>
			{
				return fromAudiogramTool
					? "String.Audiogram.ToolTip.BcExcluded.AudiogramTool".GetString()
					: "String.Audiogram.ToolTip.BcExcluded".GetString();
			};
		}
	}
}

/*
 * Estimates monaural and binaural firmware update times from three fixed tables keyed by
 * communication medium. Both public methods go through GetUpdateTime, which normalises the medium
 * and then picks a table by generation and by wireless-upgrade support. Devices at generation 7.0
 * or later also need a style lookup in GetUpdateTimeForGeneration7PlusDevices. UpdateTime holds
 * one pair of figures, and this code builds the tables once and never changes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal static class HiEstimatedUpdateTime {
	/// <summary>
	/// A row with one figure gives the same monaural and binaural time, while DualLink here reads
	/// 135 for one device and 250 for two.
	/// </summary>
	private static readonly Dictionary<UpgradeCommunicationMedium, UpdateTime> OldGenerationDevices = new Dictionary<UpgradeCommunicationMedium, UpdateTime> {
			{ UpgradeCommunicationMedium.DualLink, new UpdateTime(135, 250) },
			{ UpgradeCommunicationMedium.HiproUsb, new UpdateTime(795, 1580) },
			{ UpgradeCommunicationMedium.ConnectLink, new UpdateTime(790) },
			{ UpgradeCommunicationMedium.NoahLinkWireless, new UpdateTime(75, 130) },
			{ UpgradeCommunicationMedium.USBTest, new UpdateTime(0) },
			{ UpgradeCommunicationMedium.Unknown, new UpdateTime(0) },
			{ UpgradeCommunicationMedium.ConnectLink3, new UpdateTime(114, 160) },
			{ UpgradeCommunicationMedium.InfraRed, new UpdateTime(35, 70) },
	};
	/// <summary>
	/// Used for every generation below 7.0 that supports wireless upgrade, not only 5 and 6, since
	/// no lower bound is checked.
	/// </summary>
	private static readonly Dictionary<UpgradeCommunicationMedium, UpdateTime> Generation5PlusDevices = new Dictionary<UpgradeCommunicationMedium, UpdateTime> {
			{ UpgradeCommunicationMedium.DualLink, new UpdateTime(440, 780) },
			{ UpgradeCommunicationMedium.HiproUsb, new UpdateTime(3550) },
			{ UpgradeCommunicationMedium.ConnectLink, new UpdateTime(1860) },
			{ UpgradeCommunicationMedium.NoahLinkWireless, new UpdateTime(310) },
			{ UpgradeCommunicationMedium.USBTest, new UpdateTime(210) },
			{ UpgradeCommunicationMedium.Unknown, new UpdateTime(390) },
			{ UpgradeCommunicationMedium.ConnectLink3, new UpdateTime(114, 160) },
			{ UpgradeCommunicationMedium.InfraRed, new UpdateTime(35, 70) },
	};
	/// <summary>
	/// Each medium maps arrays of styles to times, and every medium has an "Average" entry as
	/// fallback. Arrays compare by reference as dictionary keys, so a row can only be read with the
	/// exact array instance taken from Keys.
	/// </summary>
	private static Dictionary<UpgradeCommunicationMedium, Dictionary<string[], UpdateTime>> Generation7PlusDevices = new Dictionary<UpgradeCommunicationMedium, Dictionary<string[], UpdateTime>> {
			{ UpgradeCommunicationMedium.DualLink, new Dictionary<string[], UpdateTime>
				{

					{ new[] { "Average" }, new UpdateTime(530, 935) },
					{ new[] { "HIPC.Style.IIC", "HIPC.Style.CIC" }, new UpdateTime(295, 515) },
				}
			},
			{ UpgradeCommunicationMedium.HiproUsb, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(4260) },
					{ new[] { "HIPC.Style.IIC", "HIPC.Style.CIC" }, new UpdateTime(2515) },
				}
			},
			{ UpgradeCommunicationMedium.ConnectLink, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(2230) },
					{ new[] { "HIPC.Style.IIC", "HIPC.Style.CIC" }, new UpdateTime(1315) },
				}
			},
			{ UpgradeCommunicationMedium.NoahLinkWireless, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(370) },
					{ new[] { "HIPC.Style.IIC", "HIPC.Style.CIC" }, new UpdateTime(175, 225) },
				}
			},
			{ UpgradeCommunicationMedium.USBTest, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(260) },
				}
			},
			{ UpgradeCommunicationMedium.Unknown, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(510) },
				}
			},
			{ UpgradeCommunicationMedium.ConnectLink3, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(147, 195) },
				}
			},
			{ UpgradeCommunicationMedium.InfraRed, new Dictionary<string[], UpdateTime>
				{
					{ new[] { "Average" }, new UpdateTime(35, 70) },
				}
			},
	};

	/// <summary>
	/// Each call repeats the whole lookup, and each wrapper returns only one figure of the result.
	/// </summary>
	public static int MonauralUpdateTime(UpgradeCommunicationMedium medium, Version? generation, string? style, bool supportsWirelessUpgrade) =>
		GetUpdateTime(medium, generation, style, supportsWirelessUpgrade).Monaural;
	public static int BinauralUpdateTime(UpgradeCommunicationMedium medium, Version? generation, string? style, bool supportsWirelessUpgrade) =>
		GetUpdateTime(medium, generation, style, supportsWirelessUpgrade).Binaural;

	/// <summary>
	/// A null generation or style falls back to the old-generation table, as does any device
	/// without wireless upgrade support, whatever its generation. The tables hold the same media; a
	/// medium they do not hold takes their Unknown row.
	/// </summary>
	private static UpdateTime GetUpdateTime(UpgradeCommunicationMedium medium, Version? generation, string? style, bool supportsWirelessUpgrade) {
		if (!OldGenerationDevices.ContainsKey(medium)) {
			medium = UpgradeCommunicationMedium.Unknown;
		}

		if (generation == null || style == null) {
			return OldGenerationDevices[medium];
		}

		// Version.CompareTo ranks a missing component below zero, so 7.0 and 7.0.0 both pass and
		// 6.9 does not.
		if (generation.CompareTo(new Version(7, 0)) >= 0) {
			if (!supportsWirelessUpgrade) return OldGenerationDevices[medium];
			return GetUpdateTimeForGeneration7PlusDevices(medium, style);
		} else {
			if (!supportsWirelessUpgrade) return OldGenerationDevices[medium];
			return Generation5PlusDevices[medium];
		}
	}

	private static UpdateTime GetUpdateTimeForGeneration7PlusDevices(UpgradeCommunicationMedium medium, string style) {
		// Contains is an exact element match, not a substring test, and SingleOrDefault throws if
		// the style sits in more than one array of the medium's table.
		var key = Generation7PlusDevices[medium]
			.Keys
			.SingleOrDefault(key => key.Contains(style));

		// Reached for any style not listed for the medium, which covers every style on media with
		// only an Average row. For example DualLink with an unlisted style gives 530 and 935,
		// while "HIPC.Style.CIC" gives 295 and 515.
		key ??= Generation7PlusDevices[medium]
				.Keys
				.SingleOrDefault(key => key.Contains("Average"));
		
		
		// The key is not null because each medium holds an Average entry, and it is the instance
		// found in Keys, so the indexer matches it.
		return Generation7PlusDevices[medium][key!];
	}
    
	/// <summary>
	/// Immutable pair of estimates, and the one-argument constructor puts its value into both
	/// properties.
	/// </summary>
	private class UpdateTime {
		public int Monaural { get; }
		public int Binaural { get; }

		public UpdateTime(int updateTime) {
			Monaural = updateTime;
			Binaural = updateTime;
		}

		public UpdateTime(int monauralTime, int binauralTime) {
			Monaural = monauralTime;
			Binaural = binauralTime;
		}
	}
}

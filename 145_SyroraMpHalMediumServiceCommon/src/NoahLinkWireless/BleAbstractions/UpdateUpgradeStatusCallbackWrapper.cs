/*
 * Progress callback for firmware updates, given a percentage and a status code.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public delegate void UpdateUpgradeStatusCallbackWrapper(int percentage, int statusCode);

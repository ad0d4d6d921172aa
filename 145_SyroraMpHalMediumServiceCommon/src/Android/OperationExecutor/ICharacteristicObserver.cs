/*
 * Exposes the CharacteristicChanged event carrying ICharacteristicChangedEventArgs.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public interface ICharacteristicObserver
	{
		event EventHandler<ICharacteristicChangedEventArgs> CharacteristicChanged;
	}
}

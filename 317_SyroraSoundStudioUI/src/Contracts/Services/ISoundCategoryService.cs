/*
 * Contract for reading the preset sound categories and the user sound category, and for passing
 * updated user sounds and the full sound list back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary;

namespace Syrora.SoundStudio.UI.Contracts.Services {

	public interface ISoundCategoryService {
		IEnumerable<SoundCategoryVm> GetCategorizedPresetSounds();
		SoundCategoryVm GetUserSounds();
		void UpdateUserSounds( SoundCategoryVm userSoundCategory );
		void UpdateAllSoundList( ObservableCollection<SoundItemVm> sounds );
	}
}

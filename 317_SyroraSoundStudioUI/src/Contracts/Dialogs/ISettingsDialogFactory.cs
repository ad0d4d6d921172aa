/*
 * Contract for asynchronously showing a dialog about an interrupted calibration wizard and
 * returning its result.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Contracts.Dialogs {
	public interface ISettingsDialogFactory {
		Task<DialogResult> ShowCalibrationWizardInterruptedDialog();
	}
}

/*
 * Stores print templates: it loads or initializes the template list, fetches one template by id,
 * adds or updates one, removes one by id, and validates a template into a
 * PrintTemplateValidationResult.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IPrintTemplateStorageSupport
{
	IList<PrintTemplateDto> InitializeOrLoadPrintTemplatesProperty();

	PrintTemplateDto GetPrintTemplateById(string templateId);

	void AddOrUpdatePrintTemplate(PrintTemplateDto printTemplate);

	void RemoveTemplate(string templateId);

	PrintTemplateValidationResult ValidatePrintTemplate(PrintTemplateDto printTemplate);
}

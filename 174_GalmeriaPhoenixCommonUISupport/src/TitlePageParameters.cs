/*
 * Title page input: an optional template and optional table-of-contents entries.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System.Collections.Generic;

public class TitlePageParameters
{
    public PrintTemplateDto? Template { get; set; }

    public IList<TableOfContentsEntry>? Contents { get; set; }
}

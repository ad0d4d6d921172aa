/*
 * One table-of-contents line: its title and page number.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public class TableOfContentsEntry
{
    public string Title { get; set; } = null!;

    public int Page { get; set; }
}

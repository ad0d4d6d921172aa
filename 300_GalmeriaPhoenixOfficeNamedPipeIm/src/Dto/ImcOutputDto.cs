/*
 * Holds an untyped PvData payload together with an integer Result.
 */
namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public class ImcOutputDto
{
	public object PvData { get; set; }

	public int Result { get; set; }
}

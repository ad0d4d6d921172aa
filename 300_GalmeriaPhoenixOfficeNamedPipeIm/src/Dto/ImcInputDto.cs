/*
 * Settable holder for an IMC command id, an info value, an untyped PvData payload with two fields
 * about it, and a result.
 */
namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public class ImcInputDto
{
	public int CommandId { get; set; }

	public int Info { get; set; }

	public object PvData { get; set; }

	public bool IsPvDataEnum { get; set; }

	public string OriginalPvDataType { get; set; }

	public int Result { get; set; }
}

/*
 * Reads aided and unaided SII values for each ear from a JSON reply into a Sideable of SiiData,
 * using private classes that mirror the expected JSON shape.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;
using Newtonsoft.Json;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.ApplicationService.LoggingService;

/// <summary>
/// JSON extractor for IMC2.
/// </summary>
[Export(typeof(IIMC2JsonExtractor), IsSingleton = true)]
public class IMC2JsonExtractor : IIMC2JsonExtractor
{
  public Sideable<SiiData> ExtractSiiData(string json)
  {
    var siiData = new Sideable<SiiData>
    {
      Left = new SiiData(),
      Right = new SiiData(),
    };

    // Empty or blank input yields two SiiData with their default values rather than null.
    if (string.IsNullOrWhiteSpace(json))
    {
      return siiData;
    }

    // Values are copied only on a clean parse; any missing level in the JSON leaves the matching
    // value null.
    if (TryParseJson(json, out Imc2JsonData data))
    {
      siiData.Right.Unaided = data.Result?.Side?.Right?.Sii?.Unaided;
      siiData.Right.Aided = data.Result?.Side?.Right?.Sii?.Aided;
      siiData.Left.Unaided = data.Result?.Side?.Left?.Sii?.Unaided;
      siiData.Left.Aided = data.Result?.Side?.Left?.Sii?.Aided;
    }

    return siiData;
  }

  public static bool TryParseJson<T>(string input, out T result)
  {
    bool success = true;
    // The error callback marks failure and handles the error, so DeserializeObject returns instead
    // of throwing. MissingMemberHandling.Error makes any JSON property without a matching member
    // count as a failure, so false may come with a partly filled or null result.
    var settings = new JsonSerializerSettings
    {
      Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) =>
      {
        success = false;
        args.ErrorContext.Handled = true;
      },
      MissingMemberHandling = MissingMemberHandling.Error,
    };
    result = JsonConvert.DeserializeObject<T>(input, settings);
    return success;
  }

  private class Imc2JsonData
  {
    public string? JsonRPC { get; set; }

    public Imc2JsonResultData? Result { get; set; }
  }

  private class Imc2JsonResultData
  {
    public Sideable<Imc2JsonSideData>? Side { get; set; }
  }

  private class Imc2JsonSideData
  {
    public Imc2JsonSiiData? Sii { get; set; }
  }

  private class Imc2JsonSiiData
  {
    public int? Unaided { get; set; }

    public int? Aided { get; set; }
  }
}

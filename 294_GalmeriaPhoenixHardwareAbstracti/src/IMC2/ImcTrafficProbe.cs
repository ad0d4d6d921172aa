/*
 * Extension methods on ILogging write IMC command requests, command responses and DataReady
 * notifications to two named loggers. They log at the Debug level set here, and only when the
 * logger has that level enabled. Payloads are rendered as "<NULL>" for null, verbatim for strings,
 * and otherwise as indented JSON with enum names.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

public static class ImcTrafficProbe
{
    private const string ImcCommandLogger = "IMC.Command";
    private const string ImcDataReadyLogger = "IMC.DataReady";
    /// <summary>
    /// CanLog maps this level to the matching Is*Enabled check, so changing it changes both the
    /// level used and the gate.
    /// </summary>
    private static Level LogLevel = Level.Debug;


    public static void LogCommandRequest(this ILogging logging, int commandNumber, object data, int parameter)
    {
        // The null check runs before CanLog, so a null logger throws ArgumentNullException instead
        // of failing on a property access.
        ThrowIfNull(logging);
        if (CanLog(logging))
        {
            logging.LogMessage(ImcCommandLogger, LogLevel, $"{CreateImcRequestCommandLog(commandNumber, data, parameter)}");
        }
    }

    public static void LogCommandResponse(this ILogging logging, int commandNumber, object data, int parameter, Himsa.IMC2.DataDefinitions.IMC2RetParam result)
    {
        ThrowIfNull(logging);
        if (CanLog(logging))
        {
            logging.LogMessage(ImcCommandLogger, LogLevel, $"{CreateImcResponseCommandLog(commandNumber, data, parameter, result)}");
        }            
    }

    public static void LogDataReady(this ILogging logging, object data)
    {
        ThrowIfNull(logging);
        if (CanLog(logging))
        {
            logging.LogMessage(ImcDataReadyLogger, LogLevel, $"{CreateDataReadyLog(data)}");
        }            
    }

    private static string CreateDataReadyLog(object data)
    {
        StringBuilder asString = new StringBuilder();
        asString.AppendLine("Imc DataReady received");           

        // Data of an erroneous DataReady is not logged
        if (data is Himsa.IMC2.DataDefinitions.DataReady versionDataReady)
        {            
            if (versionDataReady.Status == Himsa.IMC2.DataDefinitions.DataReadyType.DataError)
            {
                versionDataReady.Data = null;
                data = versionDataReady;
            }
        }
        asString.AppendLine(PvDataAsString(data));
        return asString.ToString();
    }

    private static string CreateImcRequestCommandLog(int commandNumber, object data, int parameter)
    {
        StringBuilder result = new StringBuilder();
        string requestData = PvDataAsString(data);

        // The raw command number is cast to the command enum so the log shows its name. A number
        // with no defined member prints as the number.
        result.AppendLine($"CommandId: {(Himsa.IMC2.DataDefinitions.IMCCommandEnum)commandNumber}");
        result.AppendLine($"Param: {parameter}");
        result.AppendLine($"Request PvData: {requestData}");            
        return result.ToString();
    }
    
    private static string CreateImcResponseCommandLog(int commandNumber, object data, int parameter, Himsa.IMC2.DataDefinitions.IMC2RetParam result)
    {
        StringBuilder asString = new StringBuilder();
        string responseData = PvDataAsString(data);
            
        asString.AppendLine($"CommandId: {(Himsa.IMC2.DataDefinitions.IMCCommandEnum)commandNumber}");
        asString.AppendLine($"Param: {parameter}");                        
        asString.AppendLine($"Response PvData: {responseData}");
        asString.AppendLine($"Result: {result}");
        return asString.ToString();
    }
    
    private static string PvDataAsString(object? data)
    {
        if (data is null)
        {
            return "<NULL>";
        }

        if (data is string text)
        {
            return text;
        }

        return Serialize(data);
    }

    private static string Serialize(object? data)
    {
        // StringEnumConverter writes enum values as their names instead of their integers.
        return JsonConvert.SerializeObject(data, Formatting.Indented, new StringEnumConverter());
    }

    private static void ThrowIfNull(ILogging? logger)
    {
        if (logger == null) { throw new ArgumentNullException(nameof(logger), "Logger cannot be null"); }
    }

    private static bool CanLog(ILogging logging)
    {
        switch (LogLevel)
        {
            case Level.Trace: return logging.IsTraceEnabled;
            case Level.Info: return logging.IsInfoEnabled;
            case Level.Debug: return logging.IsDebugEnabled;
            case Level.Warn: return logging.IsWarnEnabled;
            case Level.Error: return logging.IsErrorEnabled;
            case Level.Fatal: return logging.IsFatalEnabled;
            // Any Level value outside the six listed throws ArgumentOutOfRangeException, so every
            // logging call would fail with such a level.
            default: throw new ArgumentOutOfRangeException(nameof(logging));
        }
    }
}

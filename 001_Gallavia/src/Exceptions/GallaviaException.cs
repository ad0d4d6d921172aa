/*
 * Turns error codes from the API server into ErrorEnum values and back again, and unpacks a JSON
 * error reply into a GallaviaException holding a code, a message and an id. The string constructor
 * parses the reply and uses ExceptionHelper to map its code. ApplicationException and
 * ServerException then copy Code, Message and ID into Error, the base message and Command. Only a
 * parsed or hand-built GallaviaException reaches those public exceptions.
 */
namespace Gallavia.Exceptions
{
    using System;
    using Newtonsoft.Json.Linq;

    internal static class ExceptionHelper
    {
        /// <summary>
        /// Matches the exact text of the code, so "4102" gives Overdrive and "-32601" gives
        /// InvalidCommand. The leading minus is part of the match, and a value such as " 4102" or
        /// "4102.0" matches no case.
        /// </summary>
        internal static ErrorEnum getErrorEnumFromCode(string errorCode)
        {
            switch (errorCode)
            {
                case "4000":
                    return ErrorEnum.ApplicationException;
                case "4100":
                    return ErrorEnum.Cancelled;
                case "4200":
                    return ErrorEnum.NoFittingFormula;
                case "4300":
                    return ErrorEnum.NALNL2MissingThresholdAC;
                case "4001":
                    return ErrorEnum.Uncalibrated;
                case "4101":
                    return ErrorEnum.NoRefMic;
                case "4201":
                    return ErrorEnum.NoThresholds;
                case "4301":
                    return ErrorEnum.NALNL2MissingThresholdBC;
                case "4002":
                    return ErrorEnum.Unequalized;
                case "4102":
                    return ErrorEnum.Overdrive;
                case "4202":
                    return ErrorEnum.NoTargetsForStimulus;
                case "4003":
                    return ErrorEnum.SystemBusy;
                case "4103":
                    return ErrorEnum.MaxTMSPL;
                case "4203":
                    return ErrorEnum.NoTargetsForLevel;
                case "4004":
                    return ErrorEnum.InvalidBinauralEqualization;
                case "4104":
                    return ErrorEnum.BinauralImbalanceExceedsLimits;
                case "4005":
                    return ErrorEnum.ProbeguideAgeRestriction;
                case "-32000":
                    return ErrorEnum.ServerException;
                case "-32001":
                    return ErrorEnum.ConnectionUnavailable;
                case "-32002":
                    return ErrorEnum.IncompatibleVersion;
                case "-32003":
                    return ErrorEnum.ApplicationUnavailable;
                case "-32601":
                    return ErrorEnum.InvalidCommand;
                case "-32602":
                    return ErrorEnum.InvalidParamters;
                case "403":
                    return ErrorEnum.Unauthorized;

            }

            // Any code not in the table, and an empty string, all fall through to here.
            return ErrorEnum.UnknownException;
        }

        /// <summary>
        /// This is the reverse of getErrorEnumFromCode. The 24 pairs listed in both switches match
        /// exactly, so each of those values survives a round trip.
        /// </summary>
        internal static string getErrorCodeFromEnum(ErrorEnum errorEnum)
        {
            switch (errorEnum)
            {
                case ErrorEnum.Unauthorized:
                    return "403";

                // Application Error Codes
                case ErrorEnum.ApplicationException:
                    return "4000";
                case ErrorEnum.Uncalibrated:
                    return "4001";
                case ErrorEnum.Unequalized:
                    return "4002";
                case ErrorEnum.SystemBusy:
                    return "4003";
                case ErrorEnum.InvalidBinauralEqualization:
                    return "4004";
                case ErrorEnum.ProbeguideAgeRestriction:
                    return "4005";
                case ErrorEnum.Cancelled:
                    return "4100";
                case ErrorEnum.NoRefMic:
                    return "4101";
                case ErrorEnum.Overdrive:
                    return "4102";
                case ErrorEnum.MaxTMSPL:
                    return "4103";
                case ErrorEnum.BinauralImbalanceExceedsLimits:
                    return "4104";
                case ErrorEnum.NoFittingFormula:
                    return "4200";
                case ErrorEnum.NoThresholds:
                    return "4201";
                case ErrorEnum.NoTargetsForStimulus:
                    return "4202";
                case ErrorEnum.NoTargetsForLevel:
                    return "4203";
                case ErrorEnum.NALNL2MissingThresholdAC:
                    return "4300";
                case ErrorEnum.NALNL2MissingThresholdBC:
                    return "4301";

                // Server Error Codes
                case ErrorEnum.ServerException:
                    return "-32000";
                case ErrorEnum.ConnectionUnavailable:
                    return "-32001";
                case ErrorEnum.IncompatibleVersion:
                    return "-32002";
                case ErrorEnum.ApplicationUnavailable:
                    return "-32003";
                case ErrorEnum.InvalidCommand:
                    return "-32601";
                case ErrorEnum.InvalidParamters:
                    return "-32602";
            }

            // Enum values with no case, UnknownException among them, give this code.
            // getErrorEnumFromCode has no case for it, so passing it back returns
            // UnknownException.
            return "1000";
        }
    }

    /// <summary>
    /// Used internally to validate the response and ID of the
    /// GallaviaException call through the API.
    /// </summary>
    internal class GallaviaException
    {
        /// <summary>
        /// Set from error.code when that is present, otherwise UnknownException.
        /// </summary>
        internal ErrorEnum Code;
        internal string Message;
        /// <summary>
        /// Taken from the top-level "id" member rather than from inside "error". The exception
        /// classes store it as Command.
        /// </summary>
        internal string ID;

        internal GallaviaException(string errorString)
        {
            // The reply must be a JSON object with an "error" object inside it. Only "code",
            // "message" and "id" may be left out.
            JObject o = Newtonsoft.Json.Linq.JObject.Parse(errorString);

            // ToString on the code token gives its text, so {"error":{"code":4003}} becomes "4003"
            // and then SystemBusy.
            if (o["error"]["code"] != null) Code = ExceptionHelper.getErrorEnumFromCode(o["error"]["code"].ToString());
            else Code = ErrorEnum.UnknownException;

            // A missing message becomes an empty string rather than null, and that string becomes
            // the base Exception message.
            if (o["error"]["message"] != null) Message = o["error"]["message"].ToString();
            else Message = "";

            if (o["id"] != null) ID = o["id"].ToString();
            else ID = "";

        }

        /// <summary>
        /// Builds the exception directly from known values, without any JSON, for callers that
        /// already hold a code, a message and an id.
        /// </summary>
        internal GallaviaException(ErrorEnum code, String message, String id)
        {
            this.Code = code;
            this.Message = message;
            this.ID = id;
        }
    }
}

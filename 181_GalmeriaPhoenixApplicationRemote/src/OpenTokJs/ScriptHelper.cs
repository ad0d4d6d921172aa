/*
 * Builds one-statement JavaScript calls on the page's `app` object, returned as strings for the
 * caller to run, such as `app.toggleAudio();`. Every string argument is encoded with
 * HttpUtility.JavaScriptStringEncode and placed inside single quotes. Every boolean becomes the
 * literal true or false.
 */
using System;
using System.Web;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    [Export(typeof(IScriptHelper))]
    public class ScriptHelper : IScriptHelper
    {
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

        [ImportingConstructor]
        public ScriptHelper(Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
        {
            this.featureToggles = featureToggles;
        }

        public string CreateInitializeVideoCheck(bool blurVideoBackground)
        {
            return "app.initializeVideoCheck(" + BoolToJSBoolString(blurVideoBackground) + ");";
        }

        public string CreateSelectAudioDevice(string deviceId)
        {
            return "app.selectAudioDevice('" + EscapeJSString(deviceId) + "');";
        }

        public string CreateSelectVideoDevice(string deviceId)
        {
            return "app.selectVideoDevice('" + EscapeJSString(deviceId) + "');";
        }

        /// <summary>
        /// Argument order must match the script's signature; for example key "k", session "s",
        /// token "t", devices "a" and "c", blur true, video false, audio true gives
        /// app.startSession('k','s','t','a','c',true,false,true);
        /// </summary>
        public string CreateStartSession(string apiKey, string sessionId, string token, string audioDeviceId, string cameraDeviceId, bool blurVideoBackground, bool publishVideo, bool publishAudio)
        {
            return "app.startSession('" + EscapeJSString(apiKey) + "','" + EscapeJSString(sessionId) + "','" + EscapeJSString(token) + "','" + EscapeJSString(audioDeviceId) + "','" + EscapeJSString(cameraDeviceId) + "'," + BoolToJSBoolString(blurVideoBackground) + "," + BoolToJSBoolString(publishVideo) + "," + BoolToJSBoolString(publishAudio) + ");";
        }

        public string CreateToggleAudio()
        {
            return "app.toggleAudio();";
        }

        public string CreateToggleVideo()
        {
            return "app.toggleVideo();";
        }

        public string CreateApplyBlur(bool enable)
        {
            return "app.applyBlur(" + BoolToJSBoolString(enable) + ");";
        }

        /// <summary>
        /// Used for every boolean argument, not only blur, despite the parameter name.
        /// </summary>
        private static string BoolToJSBoolString(bool blurVideoBackground)
        {
            return blurVideoBackground ? "true" : "false";
        }

        /// <summary>
        /// Escapes quotes and backslashes but adds no surrounding quotes, which is why callers wrap
        /// the result in single quotes; null gives an empty string.
        /// </summary>
        private static string EscapeJSString(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }
    }
}

/*
 * Reports the file extensions the CSCore codec factory can open and builds file-dialog filter
 * strings from its registered codecs. The filter list is built on first access and then cached for
 * the life of the instance.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using CSCore.Codecs;
    using Syrora.SoundStudio.Registration;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    [Component(Lifecycle.Singleton, Ownership.Internal, new Type[0])]
    internal sealed class SupportedAudioFormats : ISupportedAudioFormats
    {
        private string[] supportedFilesFilter;

        private string[] GetFormattedExtensions(CodecFactoryEntry codec) => 
            codec.FileExtensions.Select<string, string>(x => "*." + x).ToArray<string>();

        private string JoinExtensions(string seperator, CodecFactoryEntry codec) => 
            string.Join(seperator, this.GetFormattedExtensions(codec));

        public string[] SupportedExtensions =>
            CodecFactory.Instance.GetSupportedFileExtensions();

        public string[] SupportedFilesFilter
        {
            get
            {
                if (this.supportedFilesFilter == null)
                {
                    // Reads the factory's private _codecs dictionary by reflection; if that
                    // field's name or type does not match, GetField returns null or the cast
                    // throws.
                    Dictionary<object, CodecFactoryEntry> codecs = (Dictionary<object, CodecFactoryEntry>) typeof(CodecFactory).GetField("_codecs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CodecFactory.Instance);
                    // A key "mp3" with extension mp3 gives "MP3 Files (*.mp3)|*.mp3"; several
                    // extensions are joined with ", " for the label and with ";" for the pattern.
                    this.supportedFilesFilter = (from codec in codecs
                        select $"{codec.Key.ToString().ToUpper()} Files ({this.JoinExtensions(", ", codec.Value)})|{this.JoinExtensions(";", codec.Value)}").ToArray<string>();
                }
                return this.supportedFilesFilter;
            }
        }
    }
}

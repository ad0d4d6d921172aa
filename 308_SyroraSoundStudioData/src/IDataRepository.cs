/*
 * A top-level repository with separate containers for tags, pictures, sounds, scenes and
 * backgrounds. It also stores streams by URI, checks whether a resource exists and can be flushed.
 */
using System;
using System.IO;

namespace Syrora.SoundStudio.Data
{
    public interface IDataRepository
    {
        ITagDataContainer Tags { get; }

        IPicturesDataContainer Pictures { get; }
        
        ISoundDataContainer Sounds { get; }

        ISceneDataContainer Scenes { get; }

        IBackgroundDataContainer Backgrounds { get; }
        
        Stream LoadStreamForUri(Uri uri);
        void StoreStreamForUri(Uri uri, Stream stream);
        void DeleteStreamForUri(Uri uri);
        void Flush();

        bool HasResource(Uri uri);
    }
}

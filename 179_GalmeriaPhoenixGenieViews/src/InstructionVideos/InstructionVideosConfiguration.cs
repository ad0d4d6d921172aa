/*
 * Describes the XML shape of the instruction videos configuration: a root holds categories, and
 * each category has an Id attribute and a list of video files. Each repeated element maps to one
 * entry in these lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galmeria.Phoenix.GenieViews.InstructionVideos.ConfigurationClasses;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos
{
    [Serializable]
    public class InstructionVideosConfiguration
    {
        [XmlElement("VideoCategory")]
        public List<VideoCategory> VideoCategories { get; private set; }

        /// <summary>
        /// XmlSerializer fills a collection property with a private setter through its getter, so
        /// the list must already exist here.
        /// </summary>
        public InstructionVideosConfiguration()
        {
            VideoCategories = new List<VideoCategory>();
        }
    }

    [Serializable]
    public class VideoCategory
    {
        [XmlAttribute] 
        public string Id { get; set; }

        [XmlElement("VideoFile")]
        public List<VideoFile> VideoFiles { get; private set; }

        public VideoCategory()
        {
            VideoFiles = new List<VideoFile>();
        }
    }

    [Serializable]
    public class VideoFile : File
    {
        public VideoFile()
        {
        }
    }

}

/*
 * Maps an update-package identification XML document to objects with XmlSerializer, and back
 * again. Load builds a fresh object from the built-in template string. Save writes an object to a
 * file and ToString renders it as a string, and both pass back the namespace declarations that
 * Load captured, so the root keeps its impact prefix. The nested classes mirror the template, and
 * all values stay strings exactly as they appear in the XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace Galmeria.Cosmos
{
    [XmlRootAttribute(ElementName = "UpdatePackageIdentificationData", Namespace = "http://www.syrora.com/Impact")]
    public class HattoriUpdatePackageIdentificationData
    {
        [XmlAttribute(AttributeName = "Version")]
        public string Version;

        [XmlAttribute(AttributeName = "SchemaVersion")]
        public string SchemaVersion;

        /// <summary>
        /// XmlNamespaceDeclarations collects the xmlns declarations read during deserialization,
        /// here the impact prefix, so that Save and ToString can write them out again.
        /// </summary>
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces NameSpaces;

        /// <summary>
        /// Every child element sets Namespace to empty to match the template, where only the root
        /// is prefixed. Without it, the serializer would look for the children in the root's
        /// namespace and leave these fields null.
        /// </summary>
        [XmlElement(ElementName = "ProductCategory", Namespace = "")]
        public HattoriProductCategory ProductCategory;

        [XmlElement(ElementName = "HIIDConfiguration", Namespace = "")]
        public HattoriHIIDConfiguration HIIDConfiguration;


        /// <summary>
        /// Creates or overwrites FileName. Protocol must not be null, because its NameSpaces is
        /// read before serializing.
        /// </summary>
        public static void Save(string FileName, HattoriUpdatePackageIdentificationData Protocol)
        {
            StreamWriter s = new StreamWriter(FileName);
            XmlSerializer serializer = new XmlSerializer(typeof(HattoriUpdatePackageIdentificationData));
            serializer.Serialize(s, Protocol, Protocol.NameSpaces);
            s.Close();
        }

        /// <summary>
        /// Takes no input: each call parses the built-in template into a new object, so changes to
        /// one result never reach the next Load.
        /// </summary>
        public static HattoriUpdatePackageIdentificationData Load()
        {
            HattoriUpdatePackageIdentificationData p;

            XmlSerializer serializer = new XmlSerializer(typeof(HattoriUpdatePackageIdentificationData));
            using (TextReader t = new StringReader(BlankUpdatePackageIdentificationData))
            {
                p = (HattoriUpdatePackageIdentificationData)serializer.Deserialize(t);
            }

            return p;
        }

        /// <summary>
        /// Writes through StringWriterUTF8 so the XML declaration says utf-8; a plain StringWriter
        /// reports UTF-16, and the declaration would say utf-16.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            StringWriterUTF8 writer = new StringWriterUTF8(builder);
            XmlSerializer serializer = new XmlSerializer(typeof(HattoriUpdatePackageIdentificationData));
            serializer.Serialize(writer, this, NameSpaces);
            writer.Close();
            return builder.ToString();
        }

        /// <summary>
        /// The literal must begin directly with the XML declaration, since the parser rejects any
        /// character before it. The XML comments inside are skipped when deserializing.
        /// </summary>
        private static string BlankUpdatePackageIdentificationData = @"<?xml version=""1.0"" encoding=""utf-8""?>
                    <impact:UpdatePackageIdentificationData Version=""1.0.0"" SchemaVersion=""6.6"" xmlns:impact=""http://www.syrora.com/Impact"">
                        <ProductCategory>
                          <Variables>
                            <Variable Link=""ProductCategory"" PrimValue=""XX""/>
                            <!--
                              The product Category can be one of the following:
                                 HI
                                 TVA3
                                 AC
                              The product type determines, which kind of product the UpdatePackageInfo relates to. 
                            -->
                          </Variables>
                        </ProductCategory>
                        <HIIDConfiguration>
                          <!-- This part of the UpdatePackageIdentificationData corresponds to the HIIDInterface
                                 Variable Link-names binds by name directly to Property-names in the HIIDInterface and data-formats must correspond to 
                                 the Type and Dimension specification in the HIIDInterface-version used for the Generic Model in question -->
                          <ContentSetups>
                            <ContentSetup Link=""EIMProductModelKey"">
                              <Variables>
                                <Variable Link=""InternalInstrumentBrand"" PrimValue=""X""/>
                                <Variable Link=""InternalInstrumentModel"" PrimValue=""1""/>
                                <Variable Link=""BrandedProductModelVersion"" PrimValue=""1""/>
                              </Variables>
                            </ContentSetup>
                            <ContentSetup Link=""EIMGenericModelKey"">
                              <Variables>
                                <Variable Link=""GenericModel"" PrimValue=""1"" />
                                <Variable Link=""GenericModelVersion"" PrimValue=""1"" />
                              </Variables>
                            </ContentSetup>
                            <ContentSetup Link=""EIMHardwarePlatformConfigurationKey"">
                              <Variables>
                                <Variable Link=""HardwarePlatformConfiguration"" PrimValue=""1"" />
                                <Variable Link=""HardwarePlatformConfigurationVersion"" PrimValue=""1"" />
                              </Variables>
                            </ContentSetup>
                            <ContentSetup Link=""ApplicationStagingInfo"">
                              <Variables>
                                <Variable Link=""FittingApplicationVersion"" PrimValue=""[0,0,0,0]"" />
                                <Variable Link=""FittingApplicationMinimumVersion"" PrimValue=""[0,0,0,0]""/>
                              </Variables>
                            </ContentSetup>
                            <ContentSetup Link=""PlatformVersionInfo"">
                              <Variables>
                                <Variable Link=""ReleasePackageVersion"" PrimValue=""[X,X,X]""/>
                                <Variable Link=""FinalImageVersion"" PrimValue=""[X,X,X]""/>
                              </Variables>
                            </ContentSetup>
                            <ContentSetup Link=""Wireless"">
                              <Variables>
                                <Variable Link=""software_revision_string"" PrimValue=""X.X.X""/>
                              </Variables>
                            </ContentSetup>
                          </ContentSetups>
                        </HIIDConfiguration>
                    </impact:UpdatePackageIdentificationData>
                    ";

        /// <summary>
        /// Only the Encoding property changes. Text still goes into the StringBuilder as a .NET
        /// string, so the declared encoding is just a label.
        /// </summary>
        private class StringWriterUTF8 : StringWriter
        {
            public StringWriterUTF8(StringBuilder Output)
                : base(Output)
            {
            }

            public override Encoding Encoding
            {
                get
                {
                    return Encoding.UTF8;
                }
            }
        }

    }




    public class HattoriProductCategory
    {
        [XmlElement(ElementName = "Variables", Namespace = "")]
        public HattoriVariables Variables;
    }

    public class HattoriVariables
    {
        /// <summary>
        /// XmlElement on a List puts each Variable element directly inside Variables, with no extra
        /// wrapper, and keeps document order.
        /// </summary>
        [XmlElement(ElementName = "Variable", Namespace = "")]
        public List<HattoriVariable> VariableList;
    }

    /// <summary>
    /// Both attributes stay strings, so values such as a bracketed list come back verbatim, and any
    /// parsing is left to the caller.
    /// </summary>
    public class HattoriVariable
    {
        [XmlAttribute(AttributeName = "Link")]
        public string Link;

        [XmlAttribute(AttributeName = "PrimValue")]
        public string PrimValue;
    }

    public class HattoriHIIDConfiguration
    {
        [XmlElement(ElementName = "ContentSetups", Namespace = "")]
        public HattoriContentSetups ContentSetups;
    }

    public class HattoriContentSetups
    {
        /// <summary>
        /// Same flattening as VariableList: each ContentSetup element becomes one list entry, in
        /// order.
        /// </summary>
        [XmlElement(ElementName = "ContentSetup", Namespace = "")]
        public List<HattoriContentSetup> ContentSetupList;
    }

    public class HattoriContentSetup
    {
        [XmlAttribute(AttributeName = "Link")]
        public string Link;

        [XmlElement(ElementName = "Variables", Namespace = "")]
        public HattoriVariables Variables;
    }
}

/*
 * Reads a settings XML file into a tree of targets, collections and setting items, resolves each
 * item against a SettingsDefinitionFile into keyed instances carrying integer values, and writes
 * the item tree back out. Load clears prior lists and parses TARGET, COLLECTION and SETTING
 * elements through the three Parse methods. A second pass then looks up each target, collection
 * and setting definition and fills m_TargetInstanceList, whose keyed collections hold the same
 * CSettingsInstance objects listed in m_SettingInstanceList. Any failure returns false with the
 * reason in m_ErrorMessage. Save writes only m_TargetList with the device and version strings.
 */
namespace Galmeria.Cosmos {

   using System;
   using System.Collections.Generic;
   using System.ComponentModel.Composition;
   using System.Xml;
   using System.IO;

   public class SettingsFile
   {
      public String m_ErrorMessage = String.Empty;

      public String m_sDevice = String.Empty;
      public String m_sVersion = String.Empty;

      /// <summary>
      /// m_TargetList follows file order with ids as written. m_TargetInstanceList is keyed by the
      /// definition's target key, so two TARGET elements resolving to one key share a single
      /// instance.
      /// </summary>
      public List      <CSettingsTarget>    m_TargetList         = new List      <CSettingsTarget>( );
      public SortedList<Byte, CTargetInstance> m_TargetInstanceList = new SortedList<Byte, CTargetInstance>();

      public SettingsDefinitionFile m_SettingsDefinition;

      /// <summary>
      /// Flat list of every converted setting in file order; its entries are the same objects held
      /// in the collection instances' keyed lists.
      /// </summary>
      public List <CSettingsInstance> m_SettingInstanceList = new List<CSettingsInstance>();

      /// <summary>
      /// Parsed TARGET element before any definition lookup; CSettingsCollection and CSettingItem
      /// are the matching levels below it.
      /// </summary>
      public class CSettingsTarget
      {
         public String m_sId;
         public List<CSettingsCollection> m_CollectionList = new List<CSettingsCollection>( );
      }

      /// <summary>
      /// Resolved target under its definition key, holding collection instances sorted by their own
      /// definition keys.
      /// </summary>
      public class CTargetInstance
      {
         public String m_sId;
         public Byte   m_iKey;
         public SortedList<Byte, CCollectionInstance> m_CollectionList = new SortedList<Byte, CCollectionInstance>();
      }

      public class CSettingsCollection
      {
         public String m_sId;
         public List<CSettingItem> m_SettingsList = new List<CSettingItem>();
      }

      /// <summary>
      /// Resolved collection whose settings are sorted by the definition's 16-bit key; Load rejects
      /// a second setting with the same key.
      /// </summary>
      public class CCollectionInstance
      {
         public String m_sId;
         public Byte   m_iKey;
         public SortedList<UInt16, CSettingsInstance> m_SettingsList = new SortedList<UInt16, CSettingsInstance>();
      }

      /// <summary>
      /// Setting as written in the file. m_sValue is the raw element text, and m_iCount, 1 unless a
      /// count attribute says otherwise, must equal the number of values the definition converts it
      /// to.
      /// </summary>
      public class CSettingItem
      {
         /// <summary>
         /// Several names share one value: the six aliases equal ALWAYS (0) and ExistingOnly equals
         /// EXISTS (1), while INITIALIZE is 2 and the entries after FwDependant take 4 and 5. For a
         /// shared value ToString may return any of its names, so Save can write a different name
         /// than the one read.
         /// </summary>
         public enum ECondition
         {
            ALWAYS,
            EXISTS,
            INITIALIZE,
            // Names the device families use for the same conditions.
            BASIC_SETTING = ALWAYS, AlwaysSet = ALWAYS, AllSettings = ALWAYS, Normal = ALWAYS, None = ALWAYS, eCOND_NONE = ALWAYS,
            ExistingOnly = EXISTS,
            FwDependant = 3,
            RemainingToDefault,
            SelectedSettings,
            // Family condition names with their own values.
            IfSet = 200, IfExisting = 201, OnlyInitIfSet = 202, eCOND_INIT = 203,
            IfNotSet = 204, IfNotExisting = 205, OnlyInitIfNotSet = 206, eCOND_INIT_IF_MISSING = 207,
         }

         /// <summary>
         /// Result byte of a device setting access; anything but SUCCESS is a failure code.
         /// </summary>
         public enum EAccessResult : byte
         {
            SUCCESS = 1,
         }

         public ECondition	m_eCondition;
         public String		m_sId			= String.Empty;
         public Int32		m_iCount 		= 1;
         public String		m_sValue 		= String.Empty;
      }

      /// <summary>
      /// Setting resolved against its definition: target, collection, key and id come from the
      /// definition, and m_aValues stays null until the definition's Convert fills it.
      /// </summary>
      public class CSettingsInstance
      {
         public Byte   m_iTarget;
         public Byte   m_iCollection;
         public String m_sId;
         public UInt16 m_iKey;

         public CSettingItem.ECondition m_eCondition;
         public Int32[]                 m_aValues;

         public CSettingsInstance()
         {
            m_aValues   = null;
         }
      }

      // Setting that are going to be converted in CSettingsInstance classes
      private CSettingItem ParseSettingElement ( XmlNode node )
      {
         // An id attribute is required; count and condition are optional and default to 1 and
         // ALWAYS.
         XmlNode IdNode = node.Attributes.GetNamedItem ( "id" );

         if ( IdNode == null ) {
            PrintMessage ( "File contains TARGET element with no id attribute", "ERROR" );
            return null;
         }

         // Count is parsed as plain decimal with no range check. Zero or negative values pass here
         // and then fail in Load against the converted value count.
         Int32 iCount = 1;

         XmlNode CountNode = node.Attributes.GetNamedItem ( "count" );

         if ( CountNode != null  ) {
            try {
               iCount = Int32.Parse ( CountNode.Value );
            } catch {
               PrintMessage ( "File contains setting with invalid count identifier", "ERROR" );
               return null;
            }
         }

         CSettingItem.ECondition eCondition = CSettingItem.ECondition.ALWAYS;

         XmlNode ConditionNode = node.Attributes.GetNamedItem ( "condition" );

         // Only condition names are accepted: a numeric string is refused even when it matches a
         // defined value, so '0' and '200' both fail. Enum.Parse is case-sensitive, so 'always'
         // throws and is caught below. It also accepts a comma-separated list and ORs the values,
         // and IsDefined rejects results with no name, such as 'FwDependant, RemainingToDefault'
         // giving 7.
         if ( ConditionNode != null  ) {
            try {
               Int32 number;
               if (!Int32.TryParse(ConditionNode.Value, out number))
               {
                  eCondition = (CSettingItem.ECondition) Enum.Parse ( typeof( CSettingItem.ECondition ), ConditionNode.Value );
                  if ( Enum.IsDefined( typeof( CSettingItem.ECondition ), eCondition ) == false ) {
                     PrintMessage ("File contains setting with invalid condition identifier: "+ ConditionNode.Value, "ERROR");
                     return null;
                  }
               }
               else
               {
                  PrintMessage("File contains setting with invalid condition identifier: " + ConditionNode.Value, "ERROR");
                  return null;
               }
               
            } catch ( System.ArgumentException ) {
               PrintMessage("File contains setting with invalid condition identifier: " + ConditionNode.Value, "ERROR");
               return null;
            }
         }

         // InnerText keeps surrounding whitespace and joins the text of any nested elements into
         // the value.
         return new CSettingItem
         {
            m_sId        = IdNode.Value,
            m_iCount     = iCount,
            m_eCondition = eCondition,
            m_sValue     = node.InnerText,
         };
      }

      /// <summary>
      /// Requires an id attribute and parses each SETTING child in order. The first child that
      /// fails discards the collection and returns null; other kinds of children are skipped.
      /// </summary>
      private CSettingsCollection ParseCollectionElement ( XmlNode node )
      {
         XmlNode IdNode = node.Attributes.GetNamedItem ( "id" );

         if ( IdNode == null ) {
            PrintMessage ( "File contains TARGET element with no id attribute", "ERROR" );
            return null;
         }

         CSettingsCollection collection = new CSettingsCollection();

         collection.m_sId = IdNode.Value;

         for ( XmlNode child = node.FirstChild; child != null ; child = child.NextSibling ) {
            if ((( child.Name == "SETTING" )) && ( child.NodeType == XmlNodeType.Element )) {
               CSettingItem newSetting = ParseSettingElement ( child );

               if ( newSetting == null ) {
                  return null;
               }

               collection.m_SettingsList.Add ( newSetting );
            }
         }

         return collection;
      }

      /// <summary>
      /// Same pattern one level up: requires an id and parses COLLECTION children, and any failure
      /// below discards the whole target.
      /// </summary>
      private CSettingsTarget ParseTargetElement ( XmlNode node )
      {
         XmlNode IdNode = node.Attributes.GetNamedItem ( "id" );

         if ( IdNode == null ) {
            PrintMessage ( "File contains TARGET element with no id attribute", "ERROR" );
            return null;
         }

         CSettingsTarget target = new CSettingsTarget();

         target.m_sId = IdNode.Value;

         for ( XmlNode child = node.FirstChild; child != null ; child = child.NextSibling ) {
            if ((( child.Name == "COLLECTION" )) && ( child.NodeType == XmlNodeType.Element )) {
               CSettingsCollection newSettings = ParseCollectionElement ( child );

               if ( newSettings == null ) {
                  return null;
               }

               target.m_CollectionList.Add ( newSettings );
            }
         }

         return target;
      }

      /// <summary>
      /// Only ArgumentException is caught, so I/O errors propagate to the caller. Ids are
      /// written without XML escaping, and the declared ISO-8859-1 encoding does not match
      /// StreamWriter's default UTF-8.
      /// </summary>
      public Boolean Save ( String sFileName )
      {
         try {
            StreamWriter writer = new StreamWriter ( sFileName );

            writer.WriteLine ( "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" );
            writer.WriteLine ( "<NEBULA>" );

            writer.WriteLine ( "<SETTINGS device=\"{0}\" version=\"{1}\">", m_sDevice, m_sVersion );

            foreach ( CSettingsTarget target in m_TargetList ) {
               writer.WriteLine ( "  <TARGET id=\"{0}\">", target.m_sId );

               foreach ( CSettingsCollection collection in target.m_CollectionList ) {
                  writer.WriteLine ( "    <COLLECTION id=\"{0}\">", collection.m_sId );

                  foreach ( CSettingItem setting in collection.m_SettingsList ) {
                     writer.Write ( "      <SETTING id=\"{0}\"", setting.m_sId );

                     // Count and condition are left out at their parse defaults, 1 and ALWAYS, so
                     // the file reads back to the same items; every alias of value 0 is omitted
                     // the same way.
                     if ( setting.m_iCount != 1 ) {
                        writer.Write ( " count=\"{0}\"", setting.m_iCount );
                     }
                     if ( setting.m_eCondition != CSettingItem.ECondition.ALWAYS ) {
                        writer.Write ( " condition=\"{0}\"", setting.m_eCondition.ToString() );
                     }

                     // Ampersands are escaped first; doing it after the other two would turn
                     // '&lt;' into '&amp;lt;'.
                     writer.Write ( ">{0}", setting.m_sValue.Replace ( "&", "&amp;" ).Replace ( "<", "&lt;" ).Replace ( ">", "&gt;" ) );
                     writer.WriteLine ( "</SETTING>" );
                  }

                  writer.WriteLine ( "    </COLLECTION>" );
               }
               writer.WriteLine ( "  </TARGET>" );
            }

            writer.WriteLine ( "</SETTINGS>" );
            writer.WriteLine ( "</NEBULA>" );
            writer.Close();
         } catch ( ArgumentException ) {
            return false;
         }

         return true;
      }
      /// <summary>
      /// Encodings whose settings may have an empty value. Load tests membership with an exact,
      /// case-sensitive match, and IsTextString checks the same four names one by one.
      /// </summary>
      List<String> TextEncodingTypes = new List<String>() {"ASCII", "UTF-8", "UTF-16", "CSR_STRING"};
      private Boolean IsTextString(SettingsDefinitionFile.SettingDefinition definition)
      {
         Boolean result = false;

         if (definition.GetEncoding() == "ASCII") result = true;
         if (definition.GetEncoding() == "CSR_STRING") result = true;
         if (definition.GetEncoding() == "UTF-8") result = true;
         if (definition.GetEncoding() == "UTF-16") result = true;

         return result;
      }

      /// <summary>
      /// Stores the definition and clears the lists before reading, so a failed load leaves partial
      /// content rather than the previous file's. m_sDevice and m_sVersion are replaced only when a
      /// SETTINGS element is found.
      /// </summary>
      public Boolean Load ( String sFileName, SettingsDefinitionFile settingsDefinition )
      {
         m_SettingsDefinition = settingsDefinition;

         m_ErrorMessage = String.Empty;

         m_TargetList.Clear( );
         m_TargetInstanceList.Clear();
         m_SettingInstanceList.Clear();
         XmlDocument doc = new XmlDocument();

         try {
            doc.XmlResolver = null; // Prevent resolving WebRequestHandler cf http://www.xml.com/pub/a/2003/09/17/stax.html?page=2
            doc.Load(sFileName);
         } catch {
            PrintMessage ( "Could not load xml document " + sFileName, "ERROR" );
            return false;
         }

         if ( doc.DocumentElement.Name != "NEBULA" ) {
            PrintMessage ( "File is not a NEBULA file", "ERROR" );
            return false;
         }

         bool bFileParsed = false;
         XmlNode node;
         // Every SETTINGS element under the root is read: the last one's device and version win,
         // and targets from all of them are appended.
         for (	node = doc.DocumentElement.FirstChild; node != null; node = node.NextSibling ) {
            if ((( node.Name == "SETTINGS" )) && ( node.NodeType == XmlNodeType.Element )) {
               XmlNode deviceNode = node.Attributes.GetNamedItem ( "device" );

               if ( deviceNode != null ) {
                  m_sDevice = deviceNode.Value;
               } else {
                  PrintMessage ( "File contains SETTINGS with no device attribute", "ERROR" );
                  return false;
               }

               XmlNode versionNode = node.Attributes.GetNamedItem ( "version" );

               if ( versionNode != null ) {
                  m_sVersion = versionNode.Value;
               } else {
                  PrintMessage ( "File contains SETTINGS with no version attribute", "ERROR" );
                  return false;
               }

               bFileParsed = true;

               for ( XmlNode child = node.FirstChild; child != null ; child = child.NextSibling ) {
                  if (( child.Name == "TARGET" ) && ( child.NodeType == XmlNodeType.Element )) {
                     CSettingsTarget newTarget = ParseTargetElement ( child );

                     if ( newTarget == null ) {
                        return false;
                     }

                     m_TargetList.Add ( newTarget );
                  }
               }
            }
         }

         if ( false == bFileParsed ) {
            PrintMessage ( "File is not a NEBULA SETTINGS file", "ERROR" );
            return false;
         }

         // Second pass: each parsed item must have a definition at every level, checked as target,
         // then collection, then setting, and the first missing one fails the whole load.
         foreach ( CSettingsTarget settingTarget in m_TargetList )
         {
            // Get the corresponding target
            SettingsDefinitionFile.CSettingsDefinitionTarget definitionTarget = settingsDefinition.GetTarget(settingTarget.m_sId);
            if (definitionTarget == null)
            {
               PrintMessage("File contains target '" + settingTarget.m_sId + "' with no settings definition", "ERROR");
               return false;
            }

            CTargetInstance targetInstance;

            Byte key = settingsDefinition.GetTarget(settingTarget.m_sId).m_iKey;

            // Instances are found or created by key, so a target id repeated in the file merges
            // into the existing instance instead of adding a second one.
            if (! m_TargetInstanceList.ContainsKey(key))
            {
               targetInstance = new CTargetInstance();
               targetInstance.m_sId = settingTarget.m_sId;
               targetInstance.m_iKey = key;
               m_TargetInstanceList.Add(targetInstance.m_iKey, targetInstance);
            }
            else
            {
               targetInstance = m_TargetInstanceList[key];
            }

            // For the collection
            foreach (CSettingsCollection settingCollection in settingTarget.m_CollectionList) 
            {
               // Verify there is one settings in the setting definition corresponding
               if (definitionTarget.GetCollection(settingCollection.m_sId) == null) {
                  PrintMessage("File contains collection '" +settingCollection.m_sId + "' with no settings definition in target '" + settingTarget.m_sId + "'", "ERROR");
                  return false;
               }

               CCollectionInstance collectionInstance;

               Byte collectionKey = definitionTarget.GetCollection(settingCollection.m_sId).m_iKey;

               // The same find-or-create by key applies to collections within the target instance.
               if (targetInstance.m_CollectionList.ContainsKey(collectionKey) == false)
               {
                  collectionInstance = new CCollectionInstance();
                  collectionInstance.m_sId = settingCollection.m_sId;
                  collectionInstance.m_iKey = collectionKey;
                  targetInstance.m_CollectionList.Add(collectionInstance.m_iKey, collectionInstance);
               }
               else
               {
                  collectionInstance = targetInstance.m_CollectionList[collectionKey];
               }

               // For the settings
               //
               // need to search throughout the setting definition to find the correct
               // setting defintion

               foreach (CSettingItem setting in settingCollection.m_SettingsList)
               {
                  // Definitions are looked up by dotted path; for example, target 'T', collection
                  // 'C' and setting 'S' give 'T.C.S'.
                  String nfullpath = settingTarget.m_sId + "." + settingCollection.m_sId + "." + setting.m_sId;

                  // Get the corresponding setting defintion
                  SettingsDefinitionFile.SettingDefinition definition = settingsDefinition.GetSettingsMap().GetSetting(nfullpath);
                  if (definition == null)
                  {
                     PrintMessage("File contains setting '" + setting.m_sId + "' with no settings definition in collection '" + settingCollection.m_sId + "' and target '" + settingTarget.m_sId + "'", "ERROR");
                     return false;
                  }

                  // Create the setting instance and set the properties
                  CSettingsInstance settingInstance = new CSettingsInstance();

                  settingInstance.m_iCollection = definition.GetCollection();
                  settingInstance.m_iTarget     = definition.GetTarget();
                  settingInstance.m_iKey        = definition.GetKey();
                  settingInstance.m_sId         = definition.GetId();
                  settingInstance.m_eCondition  = setting.m_eCondition;
                  // Text encodings may have an empty value, since an empty string can be valid
                  // text; every other encoding needs element text to convert.
                  Boolean bTextualData = TextEncodingTypes.Contains(definition.GetEncoding());

                  if (setting.m_sValue.Length == 0 && bTextualData == false)
                  {
                     PrintMessage("Empty setting (" + nfullpath + ")", "ERROR");
                     return false;
                  }

                  if (definition.Convert(setting.m_sValue, out settingInstance.m_aValues) == false)
                  { 
                     PrintMessage("Unable to convert setting (" + nfullpath + ") to actual values", "ERROR");
                     return false;
                  }
                  // the count value is set from the xml <SETTING id= count=>
                  if (setting.m_iCount != settingInstance.m_aValues.Length)
                  {
                     PrintMessage("Mismatch between setting (" + nfullpath + ") count attribute and actual number of values", "ERROR");
                     return false;
                  }

                  // The instance joins the flat list before the duplicate check, so a load that
                  // fails on a duplicate key leaves that instance in m_SettingInstanceList.
                  m_SettingInstanceList.Add(settingInstance);

                  // Keys are unique per collection instance. A repeat can come from the same
                  // setting written twice, or from a repeated TARGET or COLLECTION element that
                  // merged into this instance.
                  if (collectionInstance.m_SettingsList.ContainsKey(settingInstance.m_iKey) == true)
                  {
                     PrintMessage("Wrong Setting file(The key=" + nfullpath + "is duplicated)", "ERROR");
                     return false;
                  }
                  collectionInstance.m_SettingsList.Add(settingInstance.m_iKey, settingInstance);
               } // foreach (CSettingItem setting in settingCollection.m_SettingsList)
            }// foreach (CSettingsCollection settingCollection in settingTarget.m_CollectionList) 
         } // foreach ( CSettingsTarget settingTarget in m_TargetList )

         return true;
      }


      /// <summary>
      /// Stores only the latest message, as 'ERROR: ' followed by the text.
      /// </summary>
      private void PrintMessage ( String Message, String ErrorType ) {
         m_ErrorMessage = ErrorType + ": " + Message;
      }

      /// <summary>
      /// Works as in FirmwarePackage: '0x' or '0X' selects hex read as a raw 32-bit pattern, so
      /// '0xFFFFFFFF' yields -1. Anything else is parsed as decimal, and a failure gives false with
      /// Output 0.
      /// </summary>
      private Boolean StringToInt ( String sInput, out Int32 Output )
      {
         try {
            if ( String.Compare ( sInput, 0, "0x", 0, 2, true ) == 0 ) {
               String hex = sInput.Substring ( 2, sInput.Length - 2 );

               Output = Int32.Parse( hex, System.Globalization.NumberStyles.AllowHexSpecifier );
            } else {
               Output = Int32.Parse ( sInput );
            }
         } catch {
            Output = 0;
            return false;
         }

         return true;
      }
   }
}

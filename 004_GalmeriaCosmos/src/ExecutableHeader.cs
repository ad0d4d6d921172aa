/*
 * Reads firmware package descriptions from XML and checks binary executable images against their
 * own header. LoadPackageFile records the package file's directory, then walks each PACKAGE
 * element under the root. It stores the package's four attributes and hands each FIRMWARE child to
 * ParseFirmwareElement, which builds one Firmware of IMAGE, REQUIREMENT and SETTINGS items whose
 * file paths are joined to that directory. A failure at any level returns null or false up the
 * chain and leaves the reason in m_ErrorMessage through PrintMessage. FindCompatibleFirmware then
 * picks a loaded entry by device and board, while the static ExecutableHeader helpers decode a
 * 64-byte header and validate an image's stored size and CRC.
 */
namespace Galmeria.Cosmos {
   using System;
   using System.Collections.Generic;
   using System.ComponentModel.Composition;
   using System.Xml;
   using System.Text;
   using System.IO;

   public static class ExecutableHeader
   {
      /// <summary>
      /// Decoded header layout: the four UInt32 fields come from offsets 0, 4, 8 and 12, the four
      /// bytes from 16 to 19, aName from the 16 bytes at 20 and aBoard from the 28 bytes at 36,
      /// filling exactly 64 bytes.
      /// </summary>
      public struct SExecutableHeader
      {
         public UInt32 iSize;
         public UInt32 iCrc;
         public UInt32 iAddress;
         public UInt32 Entry;
         public Byte   Mode;
         public Byte   Major;
         public Byte   Minor;
         public Byte   Build;
         public String aName;
         public String aBoard;
      }

      /// <summary>
      /// The header spans 16 + 4 + 16 + 28 = 64 bytes. The exclude size covers the first 8 bytes,
      /// the size and CRC words, which ExecutableHeaderIsValid leaves out of the checksum.
      /// </summary>
      public const int iEXECUTABLE_HEADER_SIZE  = 64;
      public const int iEXECUTABLE_EXCLUDE_SIZE =  8;

      /// <summary>
      /// Reads the words with BitConverter in the machine's byte order. The buffer must hold at
      /// least iEXECUTABLE_HEADER_SIZE bytes or the reads throw, which is why
      /// ExecutableHeaderIsValid checks the length first. The names are decoded as ASCII, so bytes
      /// above 0x7F become '?', and only trailing NUL characters are trimmed; a NUL in the middle
      /// stays in the string.
      /// </summary>
      public static SExecutableHeader ReadExecutableHeader ( Byte[] buffer )
      {
         return new SExecutableHeader {
            iSize    = BitConverter.ToUInt32 ( buffer, 0 ),
            iCrc     = BitConverter.ToUInt32 ( buffer, 4 ),
            iAddress = BitConverter.ToUInt32 ( buffer, 8 ),
            Entry    = BitConverter.ToUInt32 ( buffer, 12 ),
            Mode     = (Byte) buffer [16],
            Major    = (Byte) buffer [17],
            Minor    = (Byte) buffer [18],
            Build    = (Byte) buffer [19],
            aName    = Encoding.ASCII.GetString ( buffer, 20, 16 ).TrimEnd ( (Char) 0x0 ),
            aBoard   = Encoding.ASCII.GetString ( buffer, 36, 28 ).TrimEnd ( (Char) 0x0 ),
         };
      }

      /// <summary>
      /// True only when the buffer is a whole image: at least 64 bytes, a stored size equal to the
      /// buffer length, and a stored CRC equal to the checksum of every byte after the first 8. For
      /// example, a 1000-byte buffer must carry 1000 in its size word, and the checksum runs over
      /// the 992 bytes from offset 8.
      /// </summary>
      public static bool ExecutableHeaderIsValid ( Byte[] buffer )
      {
         UInt32 iSize = (UInt32) buffer.Length;

         if ( buffer.Length < iEXECUTABLE_HEADER_SIZE ) {
            return false;
         }

         SExecutableHeader ExecutableHeader = ReadExecutableHeader ( buffer );

         UInt32 iExcludeSize = iEXECUTABLE_EXCLUDE_SIZE;

         // A buffer with extra bytes after the image, such as padding to a block size, fails here
         // even when the image inside it is intact.
         if ( iSize != ExecutableHeader.iSize ) {
            return false;
         }

         // The length check above guarantees iSize is at least 64, so subtracting 8 cannot wrap.
         Byte [] aData = new Byte[iSize - iExcludeSize];

         Array.Copy ( buffer, iExcludeSize, aData, 0, iSize - iExcludeSize );

         Crc32 crc = new Crc32();

         if ( crc.Crc32_CheckSum ( aData, (UInt32) aData.Length ) != ExecutableHeader.iCrc ) {
            return false;
         }

         return true;
      }
   }

   public partial class FirmwarePackage
   {
      /// <summary>
      /// One IMAGE element. m_FileName is the file attribute joined to the package directory, and
      /// m_Address stays 0 when no address attribute is given.
      /// </summary>
      public class FirmwareImage : IFirmwareItem
      {
         public String m_TargetName;
         public String m_TypeName;
         public String m_VersionName;
         public String m_FileName;
         public UInt32 m_Address;

         public FirmwareImage()
         {
            m_Address = 0;
         }
      }

      /// <summary>
      /// One SETTINGS element; m_DefinitionName is empty without a definition attribute, otherwise
      /// a path joined to the package directory like m_FileName.
      /// </summary>
      public class FirmwareSettings : IFirmwareItem
      {
         public String m_FileName;
         public String m_DefinitionName;

         public FirmwareSettings()
         {
         }
      }

      public class FirmwareRequirement : IFirmwareItem
      {
         public String m_sType;
         public Version m_Version;

         public FirmwareRequirement()
         {
         }
      }

      /// <summary>
      /// Entry for one hardware name. Items of all three kinds share one list in document order, so
      /// callers tell them apart by runtime type.
      /// </summary>
      public class Firmware
      {
         public String m_HardwareName;
         public List<IFirmwareItem> m_FirmwareItemList = new List<IFirmwareItem>();

         public Firmware()
         {
         }
      }

      /// <summary>
      /// LoadPackageFile fills this and never clears it, so loading a second file appends to the
      /// first file's entries. A load that fails partway keeps the firmware parsed before the
      /// failure.
      /// </summary>
      public List<Firmware> m_FirmwareList = new List<Firmware>();

      /// <summary>
      /// Holds only the latest message, as 'ERROR: ' followed by the text; a later message replaces
      /// an earlier one.
      /// </summary>
      public String m_ErrorMessage;

      public String m_PackageName;
      public String m_DeviceName;
      public String m_VendorName;
      public String m_VersionName;
      /// <summary>
      /// Set by LoadPackageFile before any element is parsed, because the IMAGE and SETTINGS
      /// parsers join their file attributes to it. A rooted file attribute replaces it, since
      /// Path.Combine returns the rooted part.
      /// </summary>
      public String m_DirectoryPath;

      public FirmwarePackage()
      {
         m_ErrorMessage = String.Empty;
      }

      /// <summary>
      /// Returns null when the device differs from the package's device or when no entry has the
      /// board as its hardware name. If several entries share a name, the first in file order wins.
      /// Both comparisons are exact and case-sensitive, so board 'Rev1' does not match hardware
      /// 'rev1'.
      /// </summary>
      public Firmware FindCompatibleFirmware ( String sDevice, String sBoard )
      {
         if ( sDevice != m_DeviceName ) {
            return null;
         }

         Firmware firmware = null;

         foreach ( Firmware fw in m_FirmwareList ) {
            if ( fw.m_HardwareName == sBoard ) {
               firmware = fw;
               break;
            }
         }

         return firmware;
      }

      /// <summary>
      /// Requires target, type, version and file attributes, checked in that order; the first one
      /// missing sets the message and returns null. The address attribute is optional and goes
      /// through StringToInt, so '0x100' and '256' both give 256.
      /// </summary>
      private FirmwareImage ParseFirmwareImageElement ( XmlNode node )
      {
         XmlNode targetNode = node.Attributes.GetNamedItem ( "target" );

         if ( targetNode == null ) {
            PrintMessage ( "File contains IMAGE element with no target attribute", "ERROR" );
            return null;
         }

         XmlNode typeNode = node.Attributes.GetNamedItem ( "type" );

         if ( typeNode == null ) {
            PrintMessage( "File contains IMAGE element with no type attribute", "ERROR" );
            return null;
         }

         XmlNode versionNode = node.Attributes.GetNamedItem ( "version" );

         if ( versionNode == null ) {
            PrintMessage( "File contains IMAGE element with no version attribute", "ERROR" );
            return null;
         }

         XmlNode fileNode = node.Attributes.GetNamedItem ( "file" );

         if ( fileNode == null ) {
            PrintMessage( "File contains IMAGE element with no file attribute", "ERROR" );
            return null;
         }

         Int32 iAddress = 0;

         XmlNode addressNode = node.Attributes.GetNamedItem ( "address" );

         if ( addressNode != null ) {
            String sAddressValue = addressNode.Value;

            if ( StringToInt( sAddressValue, out iAddress ) == false ) {
               PrintMessage( "File contains address attribute which is not an integer", "ERROR" );
               return null;
            }
         }

         // The address is kept as UInt32 by reinterpreting the Int32 bits: '0xFFFFFFFF' parses to
         // -1 and becomes 4294967295, and decimal '-1' ends up as the same value.
         return new FirmwareImage {
            m_TargetName  = targetNode.Value,
            m_TypeName    = typeNode.Value,
            m_VersionName = versionNode.Value,
            m_FileName    = Path.Combine(m_DirectoryPath, fileNode.Value),
            m_Address     = (UInt32) iAddress,
         };
      }

      private FirmwareSettings ParseFirmwareSettingsElement ( XmlNode node )
      {
         XmlNode FileNode = node.Attributes.GetNamedItem ( "file" );

         if ( FileNode == null ) {
            PrintMessage ( "File contains SETTINGS element with no file attribute", "ERROR" );
            return null;
         }

         String DefinitionPath = String.Empty;

         XmlNode DefinitionNode = node.Attributes.GetNamedItem ( "definition" );

         if ( DefinitionNode != null ) {
            DefinitionPath = Path.Combine(m_DirectoryPath, DefinitionNode.Value);
         }

         return new FirmwareSettings {
            m_FileName = Path.Combine(m_DirectoryPath, FileNode.Value),
            m_DefinitionName = DefinitionPath,
         };
      }

      /// <summary>
      /// An element with no text gives an empty InnerText, not null. Version.TryParse rejects it,
      /// and any malformed version, and null is returned.
      /// </summary>
      private FirmwareRequirement ParseFirmwareRequirementElement ( XmlNode node )
      {
         XmlNode TypeNode = node.Attributes.GetNamedItem ( "type" );

         if ( TypeNode == null ) {
            PrintMessage ( "File contains REQUIREMENT element with no type attribute", "ERROR");
            return null;
         }

         String sValue = node.InnerText;
         Version version;

         if ( Version.TryParse ( sValue, out version ) == false ) {
            PrintMessage ( "File contains empty or invalid REQUIREMENT element", "ERROR");
            return null;
         }

         return new FirmwareRequirement {
            m_sType = TypeNode.Value,
            m_Version = version,
         };
      }

      /// <summary>
      /// Requires the hardware attribute, then scans direct children. Elements named IMAGE,
      /// REQUIREMENT or SETTINGS are parsed in order, while text, comments and other elements are
      /// skipped. A child that fails discards the whole Firmware and leaves the child's message in
      /// place.
      /// </summary>
      private Firmware ParseFirmwareElement ( XmlNode node )
      {
         XmlNode hardwareNode = node.Attributes.GetNamedItem ( "hardware" );

         if ( hardwareNode == null ) {
            PrintMessage ( "File contains FIRMWARE element with no hardware attribute", "ERROR" );
            return null;
         }

         Firmware firmware = new Firmware();

         firmware.m_HardwareName = hardwareNode.Value;

         for ( XmlNode child = node.FirstChild; child != null ; child = child.NextSibling ) {
            if (( child.Name == "IMAGE" ) && ( child.NodeType == XmlNodeType.Element )) {
               FirmwareImage Image = ParseFirmwareImageElement ( child );

               if ( Image == null ) {
                  return null;
               }

               firmware.m_FirmwareItemList.Add ( Image );
            } else if (( child.Name == "REQUIREMENT" ) && ( child.NodeType == XmlNodeType.Element )) {
               FirmwareRequirement Requirement = ParseFirmwareRequirementElement ( child );

               if ( Requirement == null ) {
                  return null;
               }

               firmware.m_FirmwareItemList.Add ( Requirement );
            } else if (( child.Name == "SETTINGS" ) && ( child.NodeType == XmlNodeType.Element )) {
               FirmwareSettings Settings = ParseFirmwareSettingsElement ( child );

               if ( Settings == null ) {
                  return null;
               }

               firmware.m_FirmwareItemList.Add ( Settings );
            }
         }

         return firmware;
      }

      /// <summary>
      /// Returns true when the file loads, its root has the expected name, and at least one PACKAGE
      /// element with name, device, vendor and version attributes was read with all its FIRMWARE
      /// children parsed.
      /// </summary>
      public Boolean LoadPackageFile ( String sFilename )
      {
         String fullPath;

         try {
            fullPath = Path.GetFullPath(sFilename);
         } catch ( ArgumentException ) {
            PrintMessage ( "Path is not valid ", "ERROR");
            return false;
         }

         // The directory is fixed before parsing so that relative file attributes resolve against
         // the package file's own folder, not the working directory.
         m_DirectoryPath = Path.GetDirectoryName ( fullPath );

         // Cleared only after the path check, so a path failure above still leaves its own
         // message.
         m_ErrorMessage = "";
         XmlDocument doc = new XmlDocument();

         try {
            doc.XmlResolver = null; // Prevent resolving WebRequestHandler cf http://www.xml.com/pub/a/2003/09/17/stax.html?page=2
            doc.Load(sFilename);
         } catch {
            PrintMessage ( "Could not load xml document " + sFilename, "ERROR" );
            return false;
         }

         if ( doc.DocumentElement.Name != "NEBULA" ) {
            PrintMessage ( "File is not a NEBULA file", "ERROR" );
            return false;
         }

         bool bFileParsed = false;

         XmlNode node;

         for (	node = doc.DocumentElement.FirstChild;
                  node != null;
                  node = node.NextSibling ) {

            // Every PACKAGE element is processed: with more than one, the last one's attributes
            // win and the firmware of all of them accumulates in m_FirmwareList.
            if (( node.Name == "PACKAGE" ) && ( node.NodeType == XmlNodeType.Element )) {
               XmlNode nameNode = node.Attributes.GetNamedItem ( "name" );

               if ( nameNode != null ) {
                  m_PackageName = nameNode.Value;
               } else {
                  PrintMessage ( "File contains package with no name attribute", "ERROR" );
                  return false;
               }

               XmlNode deviceNode = node.Attributes.GetNamedItem ( "device" );

               if ( deviceNode != null ) {
                  m_DeviceName = deviceNode.Value;
               } else {
                  PrintMessage ( "File contains package with no device attribute", "ERROR" );
                  return false;
               }

               XmlNode vendorNode = node.Attributes.GetNamedItem ( "vendor" );

               if ( vendorNode != null ) {
                  m_VendorName = vendorNode.Value;
               } else {
                  PrintMessage ( "File contains package with no vendor attribute", "ERROR" );
                  return false;
               }

               XmlNode versionNode = node.Attributes.GetNamedItem ( "version" );

               if ( versionNode != null ) {
                  m_VersionName = versionNode.Value;
               } else {
                  PrintMessage ( "File contains package with no version attribute", "ERROR" );
                  return false;
               }

               // Set once the four attributes are present, so a PACKAGE with no FIRMWARE children
               // still counts as a parsed file.
               bFileParsed = true;

               for ( XmlNode child = node.FirstChild; child != null; child = child.NextSibling ) {
                  if (( child.Name == "FIRMWARE" ) && ( child.NodeType == XmlNodeType.Element )) {
                     Firmware newFirmware = ParseFirmwareElement ( child );

                     if ( newFirmware == null ) {
                        return false;
                     }

                     m_FirmwareList.Add ( newFirmware );
                  }
               }
            }
         }

         if ( false == bFileParsed ) {
            PrintMessage ( "File is not a NEBULA PACKAGE file", "ERROR" );
            return false;
         }

         return true;
      }

      private void PrintMessage ( String Message, String ErrorType ) {
         m_ErrorMessage = ErrorType + ": " + Message;
      }

      /// <summary>
      /// Reads hexadecimal after a '0x' or '0X' prefix, since the comparison ignores case, and
      /// decimal otherwise. Any parse error, including overflow, an empty string or a bare '0x',
      /// gives false with Output 0. Hex digits form the raw 32-bit pattern, so '0x80000000' yields
      /// Int32.MinValue, whereas decimal '2147483648' overflows and fails.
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

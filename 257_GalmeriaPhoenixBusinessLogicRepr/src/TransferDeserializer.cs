/*
 * Loads a transfer specification from an XML resource embedded in this assembly, chosen by a
 * partial resource name, and deserializes it into TransferUnits.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   /// <summary>
   /// Transfer list for transferring prodReg data between models during represcribtion.
   /// This could probably be handled like this way: http://stackoverflow.com/questions/3292488/reading-embedded-xml-in-net-assembly-via-xmlserializer
   /// </summary>
   public static class TransferDeserializer
   {
      public static TransferUnits Deserialize(string xmlDocument)
      {
         // An empty string throws the same ArgumentNullException as null.
         if (string.IsNullOrEmpty(xmlDocument))
         {
            throw new ArgumentNullException(nameof(xmlDocument));
         }

         Assembly assembly = typeof(TransferDeserializer).Assembly;
         TransferUnits unit;
         // Single throws unless exactly one manifest resource name contains the given text, so a
         // text matching two resources fails.
         var actualName = assembly.GetManifestResourceNames().Single(name => name.Contains(xmlDocument));
         using (Stream stream = assembly.GetManifestResourceStream(actualName))
         {
            XmlSerializer serializer = new XmlSerializer(typeof(TransferUnits));
            // A null resource stream is turned into an InvalidOperationException before
            // deserializing.
            unit = (TransferUnits)serializer.Deserialize(stream ?? throw new InvalidOperationException());
         }
         return unit;
      }
   }
}

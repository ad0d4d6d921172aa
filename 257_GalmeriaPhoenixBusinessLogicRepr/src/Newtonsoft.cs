/*
 * XML-serializable shapes of a transfer specification. A TransferUnits root has a Scope and
 * TransferSpecification elements, each named and holding Unit elements. Each Unit has a name, a
 * Condition, Include elements read into Retain, and Exclude elements; Include and Exclude carry
 * only a Name attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   /// <summary>
   /// One property name listed under a Unit to leave out of the transfer.
   /// </summary>
   [System.Diagnostics.DebuggerDisplay("Excluded Property {Name}")]
   [XmlRoot(ElementName = "Exclude")]
   public class Exclude
   {
      [XmlAttribute(AttributeName = "Name")]
      public string Name { get; set; }
   }

   /// <summary>
   /// One property name listed under a Unit to transfer.
   /// </summary>
   [System.Diagnostics.DebuggerDisplay("Transfer Property {Name}")]
   [XmlRoot(ElementName = "Include")]
   public class Include
   {
      [XmlAttribute(AttributeName = "Name")]
      public string Name { get; set; }
   }

   [System.Diagnostics.DebuggerDisplay("Transfer spec. name {Name}")]
   [XmlRoot(ElementName = "TransferSpecification")]
   public class TransferSpecification
   {
      [XmlElement(ElementName = "Unit")]
      public List<Unit> Unit { get; set; }

      [XmlAttribute(AttributeName = "Name")]
      public string Name { get; set; }
   }

   [XmlRoot(ElementName = "TransferUnits")]
   public class TransferUnits
   {
      [XmlElement(ElementName = "TransferSpecification")]
      public List<TransferSpecification> TransferSpecification { get; set; }

      [XmlAttribute(AttributeName = "Scope")]
      public string Scope { get; set; }
   }

   [System.Diagnostics.DebuggerDisplay("Unit {Name}")]
   [XmlRoot(ElementName = "Unit")]
   public class Unit
   {
      /// <summary>
      /// The Include elements are read into a property named Retain, not Include.
      /// </summary>
      [XmlElement(ElementName = "Include")]
      public List<Include> Retain { get; set; }

      [XmlAttribute(AttributeName = "Name")]
      public string Name { get; set; }

      [XmlAttribute(AttributeName = "Condition")]
      public string Condition { get; set; }

      [XmlElement(ElementName = "Exclude")]
      public List<Exclude> Exclude { get; set; }
   }
}

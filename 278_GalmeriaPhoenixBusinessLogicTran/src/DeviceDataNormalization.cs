/*
 * Puts a DeviceData graph into a canonical form in place, so that equal content ends up in the
 * same order and with the same rounding. Normalize works on the configuration properties, then the
 * hiid selection map, then the production registers. Units and programs are sorted ordinally by
 * name or slot. Each unit's properties are sorted by name, and their double, vector and matrix
 * values are rounded to a precision looked up through the injected facade. The configuration
 * object is passed down as the key for those lookups, and nulls at any level are left in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine;

[Export(typeof(IDeviceDataNormalization), IsSingleton = true)]
public sealed class DeviceDataNormalization : IDeviceDataNormalization, ILoggable
{
   /// <summary>
   /// The only collaborator: it is queried once per floating-point property for its precision,
   /// keyed by configuration, unit name and property name.
   /// </summary>
   private readonly HardwareAbstractionModelFacade hardwareAbstractionModelFacade;
   public ILogging Logging { get; private set; }

   [ImportingConstructor]
   public DeviceDataNormalization(HardwareAbstractionModelFacade hardwareAbstractionModelFacade,
                                  [Instance(IsOptional = true)] ILogging<DeviceDataNormalization> logging = null)
   {
      Logging = logging;
      this.hardwareAbstractionModelFacade = hardwareAbstractionModelFacade;
   }

   /// <summary>
   /// Mutates the given instance and its children and returns nothing; a null argument does
   /// nothing.
   /// </summary>
   public void Normalize(DeviceData deviceData)
   {
      if (deviceData is null)
      {
         return;
      }

      NormalizeHipcConfiguration(deviceData.HipcConfiguration);
      NormalizeHiidSelection(deviceData.HiidSelection);
      NormalizeProdRegs(deviceData.ProdRegs, deviceData.HipcConfiguration);
   }

   private void NormalizeHiidSelection(HiidData hiidSelection)
   {
      if (hiidSelection?.Properties is null)
      {
         return;
      }

      // Rebuilding the map as a SortedDictionary with the default string comparer makes
      // enumeration follow key order, however the original map was filled.
      hiidSelection.Properties = new SortedDictionary<string, PropertyBase>(hiidSelection.Properties);
   }

   private void NormalizeHipcConfiguration(HipcConfiguration hipcConfiguration)
   {
      if (hipcConfiguration is null)
      {
         return;
      }

      // ToArray turns the deferred OrderBy into a fixed array, so the sort is not re-run each time
      // the stored properties are enumerated.
      hipcConfiguration.Properties = NormalizeProperties(hipcConfiguration.Properties)?.ToArray();
   }

   private void NormalizeProdRegs(ProdRegs prodRegs, HipcConfiguration hiKey)
   {
      if (prodRegs is null)
      {
         return;
      }

      prodRegs.Units = NormalizeUnits(prodRegs.Units, hiKey);
      prodRegs.Programs = NormalizePrograms(prodRegs.Programs, hiKey);
   }

   private IEnumerable<Unit> NormalizeUnits(IEnumerable<Unit> units, HipcConfiguration hiKey)
   {
      if (units is null)
      {
         return null;
      }

      // Ordinal comparison sorts by char code, so "Zeta" comes before "alpha", and OrderBy is
      // stable, so units with equal names keep their input order. Materializing here lets the loop
      // mutate the same objects that are returned.
      Unit[] orderedUnits = units.OrderBy(u => u?.Name, StringComparer.Ordinal).ToArray();
      foreach (Unit unit in orderedUnits)
      {
         NormalizeUnit(unit, hiKey);
      }

      return orderedUnits;
   }

   private void NormalizeUnit(Unit unit, HipcConfiguration hiKey)
   {
      if (unit is null)
      {
         return;
      }

      // Properties may be null here; the callee then returns null.
      unit.Properties = NormalizePropertiesWithPrecision(unit.Properties?.ToArray(), hiKey, unit.Name);
   }

   private IEnumerable<Program> NormalizePrograms(IEnumerable<Program> programs, HipcConfiguration hiKey)
   {
      if (programs is null)
      {
         return null;
      }

      // A null program is sorted first like any other entry, and is kept but skipped by the loop
      // below.
      Program[] orderedPrograms = programs.OrderBy(p => p?.ProgramSlot, StringComparer.Ordinal).ToArray();
      foreach (Program program in orderedPrograms)
      {
         if (program is null)
         {
            continue;
         }

         // Units inside a program get the same sorting and rounding as top-level units.
         program.Units = NormalizeUnits(program.Units, hiKey);
      }

      return orderedPrograms;
   }

   private IEnumerable<PropertyBase> NormalizeProperties(IEnumerable<PropertyBase> properties)
   {
      if (properties is null)
      {
         return null;
      }

      // Returns a deferred sequence; the caller materializes it.
      return properties.OrderBy(p => p.Name, StringComparer.Ordinal);
   }

   private IEnumerable<PropertyBase> NormalizePropertiesWithPrecision(IEnumerable<PropertyBase> properties,
                                                                      HipcConfiguration hiKey,
                                                                      string unitName)
   {
      if (properties is null)
      {
         return null;
      }

      // Null entries survive the sort and are filtered out only in the rounding loops below, so
      // the returned array still contains them.
      var ordered = properties.OrderBy(p => p?.Name, StringComparer.Ordinal).ToArray();

      foreach (var doubleProperty in ordered.Where(p => p is not null).OfType<DoubleProperty>())
      {
         var precision = hardwareAbstractionModelFacade.GetPropertyType(hiKey, unitName, doubleProperty.Name);
         // Math.Round with an int precision rounds half to even: at precision 2, 0.125 becomes
         // 0.12 and 0.375 becomes 0.38. A precision outside 0 to 15 throws
         // ArgumentOutOfRangeException.
         doubleProperty.Value = Math.Round(doubleProperty.Value, precision.Precision);
      }

      foreach (var vectorDouble in ordered.Where(p => p is not null).OfType<VectorDoubleProperty>())
      {
         var precision = hardwareAbstractionModelFacade.GetPropertyType(hiKey, unitName, vectorDouble.Name);
         // The elements are rounded in place, so the property keeps its existing array instance.
         var values = vectorDouble.Value;
         for (int index = 0; index < values.Length; index++)
         {
            values[index] = Math.Round(values[index], precision.Precision);
         }
      }

      foreach (var matrixDouble in ordered.Where(p => p is not null).OfType<MatrixDoubleProperty>())
      {
         var precision = hardwareAbstractionModelFacade.GetPropertyType(hiKey, unitName, matrixDouble.Name);
         // Each row array is updated in place and walked to its own Length, so rows of different
         // lengths are handled.
         foreach (var row in matrixDouble.Value)
         {
            for (int index = 0; index < row.Length; index++)
            {
               row[index] = Math.Round(row[index], precision.Precision);
            }
         }
      }

      return ordered;
   }
}

/*
 * Checks a DeviceData graph against the hardware abstraction model and reports a single pass or
 * fail. AreDataValid runs four checks, for business data, configuration, hiid selection and
 * production registers, without stopping at the first failure, so that each problem is logged. The
 * production register check compares each unit's scope with "General" for top-level units or
 * "Program" for units inside programs. It then compares each property's runtime type and value
 * with the type descriptor the model returns for that configuration, unit and property. Nothing is
 * written back to the data.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
   [Export(typeof(IDeviceDataValidator), IsSingleton = true)]
   internal class DeviceDataValidator : IDeviceDataValidator, ILoggable
   {
      /// <summary>
      /// Optional import that answers the unit scope and property type lookups.
      /// </summary>
      private readonly HardwareAbstractionModelFacade hardwareAbstractionModel;
      public ILogging Logging { get; private set; }

      [ImportingConstructor]
      public DeviceDataValidator([Instance(IsOptional = true)] HardwareAbstractionModelFacade hardwareAbstractionModel = null,
                                 [Instance(IsOptional = true)] ILogging<DeviceDataValidator> logging = null)
      {
         Logging = logging;
         this.hardwareAbstractionModel = hardwareAbstractionModel;
      }

      /// <summary>
      /// Returns false for a null argument and otherwise the AND of all four checks; the Debug line
      /// is written only when every check passes.
      /// </summary>
      public bool AreDataValid(DeviceData deviceData)
      {
         bool result = true;

         if (deviceData is null)
         {
            this.Log().Warn("deviceData is null. There is nothing to validate");
            return false;
         }

         // Each check runs whatever the earlier results were, so when business data and hiid
         // selection are both missing, two errors are logged and the result is false.
         if (!ValidateBusinessData(deviceData))
         {
            result = false;
         }

         if (!ValidateHipcConfiguration(deviceData))
         {
            result = false;
         }

         if (!ValidateHiidData(deviceData))
         {
            result = false;
         }

         if (!ValidateProdRegs(deviceData))
         {
            result = false;
         }

         if (result)
         {
            this.Log().Debug("deviceData valid");
         }

         return result;
      }

      private bool ValidateProdRegs(DeviceData deviceData)
      {
         bool result = true;

         if (deviceData.ProdRegs is null)
         {
            this.Log().Error("ValidateProdRegs: deviceData.ProdRegs is null. There is nothing to validate");
            return false;
         }

         var prodRegsData = deviceData.ProdRegs;
         // The configuration is used as the lookup key here even though its own null check lives
         // in a separate method whose result does not stop this one.
         var hipcKey = deviceData.HipcConfiguration;

         if (prodRegsData.Units is null || prodRegsData.Programs is null)
         {
            this.Log().Error("ValidateProdRegs: deviceData.ProdRegs units or programs are null. There is nothing to validate");
            return false;
         }

         foreach (Unit unit in prodRegsData.Units)
         {
            // &= does not short-circuit, so every unit is validated and logged. With three units
            // where only the second fails, result goes true, false, false, and the third unit is
            // still checked.
            result &= ValidateUnit(hipcKey, unit, "General");
         }

         foreach (Program program in prodRegsData.Programs)
         {
            // Units inside programs must report the "Program" scope, while top-level units must
            // report "General".
            foreach (Unit unit in program.Units)
            {
               result &= ValidateUnit(hipcKey, unit, "Program");
            }
         }

         return result;
      }

      private bool ValidateUnit(HipcConfiguration hiKey, Unit unit, string expectedScope)
      {
         bool result = true;

         var unitScope = hardwareAbstractionModel.GetUnitScope(hiKey, unit.Name);
         // Needs an exact, case-sensitive match with the literal scope name.
         if (!expectedScope.Equals(unitScope))
         {
            result = false;
            this.Log().Error("Unit {0} expected: {1}. actual: {2}", unit.Name, expectedScope, unitScope);
         }

         foreach (var property in unit.Properties)
         {
            var propertyType = hardwareAbstractionModel.GetPropertyType(hiKey, unit.Name, property.Name);
            // Compares exact runtime types, so a subclass of the expected property type counts as
            // a mismatch.
            if (propertyType.ValueType != property.GetType())
            {
               result = false;
               this.Log().Error("Property {0}.{1}: expected type:{2}, actual: {3}", unit.Name, property.Name, propertyType.ValueType, property.GetType());
               // A type mismatch skips the value check for that property, and the loop moves on to
               // the next one.
               continue;
            }

            // The call comes before the && so that it always runs and logs, even when result is
            // already false.
            result = ValidatePropertyValue(unit.Name, property, propertyType) && result;
         }

         return result;
      }

      /// <summary>
      /// Matches the property against each supported concrete type and passes its value to the
      /// matching IsValid overload; a failing check logs and returns false. A property of any type
      /// not listed here passes.
      /// </summary>
      private bool ValidatePropertyValue(string unitName, PropertyBase baseProperty, PropertyType propType)
      {
         if (baseProperty is StringProperty property && !propType.IsValid(property.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong value: {2} ", unitName, baseProperty.Name, property.Value);
            return false;
         }

         if (baseProperty is DoubleProperty doubleProperty && !propType.IsValid(doubleProperty.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong value: {2} ", unitName, baseProperty.Name, doubleProperty.Value);
            return false;
         }

         if (baseProperty is VectorDoubleProperty vectorDoubleProperty && !propType.IsValid(vectorDoubleProperty.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong values", unitName, baseProperty.Name);
            return false;
         }

         if (baseProperty is MatrixDoubleProperty matrixDoubleProperty && !propType.IsValid(matrixDoubleProperty.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong values", unitName, baseProperty.Name);
            return false;
         }
         
         if (baseProperty is IntProperty intProperty && !propType.IsValid(intProperty.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong value: {2} ", unitName, baseProperty.Name, intProperty.Value);
            return false;
         }

         if (baseProperty is VectorIntProperty vectorIntProperty && !propType.IsValid(vectorIntProperty.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong values", unitName, baseProperty.Name);
            return false;
         }

         if (baseProperty is MatrixIntProperty matrixIntProperty && !propType.IsValid(matrixIntProperty.Value))
         {
            this.Log().Error("Property {0}.{1}: wrong values", unitName, baseProperty.Name);
            return false;
         }

         return true;
      }

      /// <summary>
      /// These three checks test only that the object is present; its contents are not examined.
      /// </summary>
      private bool ValidateHipcConfiguration(DeviceData deviceData)
      {
         if (deviceData.HipcConfiguration is null)
         {
            this.Log().Error("ValidateHipcConfiguration: deviceData.HipcConfiguration is null. There is nothing to validate");
            return false;
         }

         return true;
      }

      private bool ValidateHiidData(DeviceData deviceData)
      {
         if (deviceData.HiidSelection is null)
         {
            this.Log().Error("ValidateHiidData: deviceData.HiidSelection is null. There is nothing to validate");
            return false;
         }

         return true;
      }

      private bool ValidateBusinessData(DeviceData deviceData)
      {
         if (deviceData.BusinessData is null)
         {
            this.Log().Error("ValidateBusinessData: deviceData.BusinessData is null. There is nothing to validate");
            return false;
         }

         return true;
      }
   }
}

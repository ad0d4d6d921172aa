/*
 * Turns trimmer queries into concrete trimmer locators and tests whether prod-reg definitions
 * overlap a set of prod-reg locators. A query path is parsed and checked for queryability. It then
 * filters trimmer specs by name, unit and scope, and each remaining spec is expanded into one
 * locator per applicable side and program slot, using the program units in the system's prod regs.
 * The overlap test compares each definition with each locator, either through the definition's own
 * locator strings, where wildcards apply, or by name, unit and program scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config
{
	public static class ConfigFacadeUtils
	{
		/// <summary>
		/// The left side takes precedence when both sides are present; returns 0 when neither side
		/// exists.
		/// </summary>
		public static int GetProgramCount(TrimmerDefinition trimmerDefinition)
		{
			if (trimmerDefinition.InstrumentSelectionData.HasSide(StrictSide.Left))
			{
				return trimmerDefinition.InstrumentSelectionData.Left.Programs.ProgramSetups.Length;
			}
			if (trimmerDefinition.InstrumentSelectionData.HasSide(StrictSide.Right))
			{
				return trimmerDefinition.InstrumentSelectionData.Right.Programs.ProgramSetups.Length;
			}
			return 0;
		}

		/// <summary>
		/// A query that is not queryable yields an empty sequence; otherwise the parsed locator
		/// goes to the overload below.
		/// </summary>
		public static IEnumerable<TrimmerLocator> GetAllLocators(string trimmerQueryPath, SystemProdRegs hiSystemConfiguration, TrimmerSpec[] trimmerSpecs)
		{
			TrimmerLocator queryLocator = TrimmerLocator.Parse(trimmerQueryPath);
			if (!ProdRegsUtil.IsQueryable(trimmerQueryPath, queryLocator))
			{
				return Array.Empty<TrimmerLocator>();
			}
			return ConfigFacadeUtils.GetAllLocators(queryLocator, hiSystemConfiguration, trimmerSpecs);
		}

		public static IEnumerable<TrimmerLocator> GetAllLocators(TrimmerLocator queryLocator, SystemProdRegs hiSystemConfiguration, TrimmerSpec[] trimmerSpecs)
		{
			// Evaluation is deferred, so specs are filtered and expanded only as the result is
			// enumerated.
			return ConfigFacadeUtils.FilterTrimmerDefinitions(queryLocator, trimmerSpecs).SelectMany((TrimmerSpec trimmerSpec) => ConfigFacadeUtils.ExpandLocator(queryLocator, hiSystemConfiguration, trimmerSpec));
		}

		/// <summary>
		/// Yields nothing for scopes other than System and HI, and nothing for a System-scoped spec
		/// when the query names a side, because that case falls through to the HI check, which
		/// fails.
		/// </summary>
		public static IEnumerable<TrimmerLocator> ExpandLocator(TrimmerLocator queryLocator, SystemProdRegs hiSystemConfiguration, TrimmerSpec trimmerSpec)
		{
			// Enum.Parse throws if SystemPartScope is not a SystemPart name.
			SystemPart trimmerSpecScope = (SystemPart)Enum.Parse(typeof(SystemPart), trimmerSpec.SystemPartScope);
			// The base locator carries the query's program slot but no side; the clones below add
			// the side or program.
			TrimmerLocator generalLocator = new TrimmerLocator(trimmerSpecScope, null, queryLocator.ProgramSlot, trimmerSpec.TrimmerUnit, trimmerSpec.TrimmerName);
			if (trimmerSpecScope == SystemPart.System)
			{
				StrictSide? side = queryLocator.Side;
				if (!side.HasValue)
				{
					// A System trimmer that is not program-scoped yields a single side-less
					// locator.
					if (!trimmerSpec.TrimmerScope.Equals("Program"))
					{
						yield return generalLocator;
						yield break;
					}
					// A program-scoped System trimmer yields one locator per slot found on either
					// side.
					foreach (ProgramSlot programSlot in ConfigFacadeUtils.GetProgramSlotsWholeSystem(hiSystemConfiguration, queryLocator, trimmerSpec))
					{
						TrimmerLocator wiredProgram = generalLocator.CloneWithProgram(programSlot);
						yield return wiredProgram;
					}
					yield break;
				}
			}
			if (trimmerSpecScope == SystemPart.HI)
			{
				IEnumerable<StrictSide> sides;
				// A side-less query fans out over every side present in the prod regs, while a
				// named side that is absent from them yields nothing.
				if (!queryLocator.Side.HasValue)
				{
					sides = hiSystemConfiguration.HIProdRegs.StrictSides();
				}
				else
				{
					StrictSide side = queryLocator.Side.Value;
					if (!hiSystemConfiguration.HIProdRegs.HasSide(side))
					{
						yield break;
					}
					sides = new StrictSide[1] { side };
				}
				foreach (StrictSide gSide in sides)
				{
					TrimmerLocator sideLocator = generalLocator.CloneWithSide(gSide);
					if (trimmerSpec.TrimmerScope.Equals("Program"))
					{
						IEnumerable<ProgramSlot> sideProgramSlots;
						// A slot in the query limits each side to that slot; otherwise every
						// defined standard slot of the side's program units is used, so a side
						// with three units whose slots are all defined yields three locators.
						if (queryLocator.ProgramSlot.HasValue)
						{
							sideProgramSlots = new ProgramSlot[1] { queryLocator.ProgramSlot.Value };
						}
						else
						{
							sideProgramSlots = (from item in hiSystemConfiguration.HIProdRegs.Value(gSide).ProgramUnits
								select ProgramIdExtensions.ToStandardProgramSlot(item.ProgramId)).Where(ProdRegsUtil.ProgramSlotDefined());
						}
						foreach (ProgramSlot standardProgramSlot in sideProgramSlots)
						{
							TrimmerLocator wiredProgram = sideLocator.CloneWithProgram(standardProgramSlot);
							yield return wiredProgram;
						}
					}
					else
					{
						yield return sideLocator;
					}
				}
			}
		}

		/// <summary>
		/// When the locator has a slot, only that slot is returned. Otherwise, for each distinct
		/// unit the spec's prod regs name, it collects the slots of programs on each present side
		/// that contain a unit of that name. Left and right lists are concatenated and
		/// deduplicated, so a slot used on both sides appears once.
		/// </summary>
		public static IEnumerable<ProgramSlot> GetProgramSlotsWholeSystem(SystemProdRegs hiSystemConfiguration, TrimmerLocator locator, TrimmerSpec trimmerSpec)
		{
			IEnumerable<ProgramSlot> result;
			if (!locator.ProgramSlot.HasValue)
			{
				List<ProgramSlot> programsLeft = new List<ProgramSlot>();
				List<ProgramSlot> programsRight = new List<ProgramSlot>();
				foreach (string unitName in (from item in trimmerSpec.ProdReg
					select item.Unit).Distinct())
				{
					if (hiSystemConfiguration.HIProdRegs.HasSide(StrictSide.Left))
					{
						programsLeft.AddRange(hiSystemConfiguration.HIProdRegs.Value(StrictSide.Left).ProgramUnits
							.Where((ProgramProdRegs item) => item.ProgramUnits.Any((ProdRegsUnit program) => program.Name.Equals(unitName)))
							.Select((ProgramProdRegs item) => ProgramIdExtensions.ToStandardProgramSlot(item.ProgramId))
							.Where(ProdRegsUtil.ProgramSlotDefined()));
					}
					if (hiSystemConfiguration.HIProdRegs.HasSide(StrictSide.Right))
					{
						programsRight.AddRange(hiSystemConfiguration.HIProdRegs.Value(StrictSide.Right).ProgramUnits
							.Where((ProgramProdRegs item) => item.ProgramUnits.Any((ProdRegsUnit program) => program.Name.Equals(unitName)))
							.Select((ProgramProdRegs item) => ProgramIdExtensions.ToStandardProgramSlot(item.ProgramId))
							.Where(ProdRegsUtil.ProgramSlotDefined()));
					}
				}
				result = programsLeft.Concat(programsRight).Distinct();
			}
			else
			{
				result = new ProgramSlot[1] { locator.ProgramSlot.Value };
			}
			return result;
		}

		/// <summary>
		/// Each repository trimmer is projected to its name, unit, scope and read-only flag; the
		/// projection is deferred.
		/// </summary>
		public static IEnumerable<TrimmerInfo> TrimmerInfos(this TrimmerEngineConfiguration config)
		{
			return from tr in config.TrimmersRepository.Trimmers
				select new TrimmerInfo
				{
					Name = tr.TrimmerName,
					Unit = tr.TrimmerUnit,
					Scope = tr.TrimmerScope,
					IsReadOnly = tr.IsReadOnly
				};
		}

		/// <summary>
		/// Either array being null gives false; otherwise true when any definition matches any
		/// locator.
		/// </summary>
		public static bool HasCommonElements(ProdRegDefinition[] prodRegsDefinitions, HiProdRegsLocator[] prodRegsLocators)
		{
			if (prodRegsDefinitions == null || prodRegsLocators == null)
			{
				return false;
			}
			return prodRegsDefinitions.Any((ProdRegDefinition x) => ConfigFacadeUtils.HasCommonElements(x, prodRegsLocators));
		}

		private static bool HasCommonElements(ProdRegDefinition definition, HiProdRegsLocator[] prodRegsLocators)
		{
			return prodRegsLocators.Any((HiProdRegsLocator loc) => ConfigFacadeUtils.Match(definition, loc));
		}

		/// <summary>
		/// A definition with its own locator strings matches if any of those strings, once parsed,
		/// matches the locator. Otherwise name and unit must be exactly equal. A non-program
		/// definition then matches only a locator without a program id, and a program-scoped one
		/// matches either way.
		/// </summary>
		private static bool Match(ProdRegDefinition definition, HiProdRegsLocator loc)
		{
			if (definition.UsesProdRegsLocators())
			{
				return definition.ProdRegsLocators.Any((string l) => ConfigFacadeUtils.Match(HiProdRegsLocator.Parse(l), loc));
			}
			if (!string.Equals(definition.Name, loc.Name))
			{
				return false;
			}
			if (!string.Equals(definition.Unit, loc.Unit))
			{
				return false;
			}
			if (definition.ProdRegsScope != ProdRegsScope.Program)
			{
				return !loc.ProgramId.HasValue;
			}
			return true;
		}

		/// <summary>
		/// Scope, side and program id are compared only when both locators have a value, so a
		/// missing value acts as a wildcard. Unit and name match when either one is "*" or both are
		/// equal; for example, x with unit "*" and an equal name matches y whatever y's unit is.
		/// </summary>
		private static bool Match(HiProdRegsLocator x, HiProdRegsLocator y)
		{
			if (x.Scope.HasValue && y.Scope.HasValue)
			{
				SystemPart value = x.Scope.Value;
				if (!value.Equals(y.Scope.Value))
				{
					return false;
				}
			}
			if (x.Side.HasValue && y.Side.HasValue)
			{
				StrictSide value2 = x.Side.Value;
				if (!value2.Equals(y.Side.Value))
				{
					return false;
				}
			}
			if (x.ProgramId.HasValue && y.ProgramId.HasValue)
			{
				ProgramId value3 = x.ProgramId.Value;
				if (!value3.Equals(y.ProgramId.Value))
				{
					return false;
				}
			}
			if (!x.Unit.Equals("*") && !y.Unit.Equals("*") && !x.Unit.Equals(y.Unit))
			{
				return false;
			}
			if (!x.Name.Equals("*") && !y.Name.Equals("*") && !x.Name.Equals(y.Name))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A non-empty name or unit and a set scope in the locator each narrow the specs; a locator
		/// with none of them returns every spec. The filters are deferred, so an invalid
		/// SystemPartScope throws only when the result is enumerated.
		/// </summary>
		public static IEnumerable<TrimmerSpec> FilterTrimmerDefinitions(TrimmerLocator locator, TrimmerSpec[] trimmerSpecs)
		{
			IEnumerable<TrimmerSpec> trimmerDefinitions = trimmerSpecs.AsEnumerable();
			if (!string.IsNullOrEmpty(locator.Name))
			{
				trimmerDefinitions = from item in trimmerDefinitions
					where item.TrimmerName.Equals(locator.Name)
					select item;
			}
			if (!string.IsNullOrEmpty(locator.Unit))
			{
				trimmerDefinitions = from item in trimmerDefinitions
					where item.TrimmerUnit.Equals(locator.Unit)
					select item;
			}
			if (locator.Scope.HasValue)
			{
				trimmerDefinitions = from item in trimmerDefinitions
					where (SystemPart)Enum.Parse(typeof(SystemPart), item.SystemPartScope) == locator.Scope.Value
					select item;
			}
			return trimmerDefinitions;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;

namespace Galmeria.Phoenix.BusinessLogic
{
	namespace TrimmerEngine
	{
		namespace TrimmerRestrictions
		{
			[Serializable]
			public class TrimmerRestriction
			{
				/// <summary>
				///     Return true when this restriction is applicable
				///     Restrictions should return true if the 'Locator' part of the reference arguments is within their domain
				///     otherwise false
				/// </summary>
				/// <param name="arguments"></param>
				/// <returns></returns>
				public virtual bool Applicable(RestrictionArguments arguments)
				{
					return false;
				}

				/// <summary>
				///     Return true when the trimmer must become read only as a result of this restriction
				///     This method should only return true when Applicable(refArguments) returns true
				///     returns false by default
				/// </summary>
				/// <param name="arguments"></param>
				/// <returns></returns>
				public virtual bool IsReadOnly(RestrictionArguments arguments)
				{
					return false;
				}

				/// <summary>
				/// Return true when the trimmer should become blank in UI (usually when it is inapplicable, but inapplicable trimmers are not shown in UI anyway).
				/// The trimmer value will not be stored in prodreg but instead ommitted.
				/// The trimmers validity check would not raise an issue on this value having no valid value.
				/// This method should only return true when Applicable(refArguments) returns true.
				/// returns false by default.
				/// Note that IsEmpty trumps IsReadOnly that trumps IsApplicable.
				/// </summary>
				/// <param name="arguments"></param>
				/// <returns></returns>
				public virtual bool IsEmpty(RestrictionArguments arguments)
				{
					return false;
				}

				public virtual string[] InvalidateWhenProdRegsChanges { get; } = Array.Empty<string>();
			}

			[Serializable]
			public class TinnitusVolumeControlRestriction : TrimmerRestriction
			{
				public override bool Applicable(RestrictionArguments arguments)
				{
					// The rule applies only to devices that have no local control.
					if (HipcConfigurationExtensions.HasLocalControl(arguments.HIKey))
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}

			[Serializable]
			public class VolumeControlOnOffRestriction : TrimmerRestriction
			{
				public override bool IsReadOnly(RestrictionArguments arguments)
				{
					if (HipcConfigurationExtensions.HasSinglePushButtonOnly(arguments.HIKey))
					{
						// A single-pushbutton device is read-only unless a case below says
						// otherwise; an unlisted constraint drops through to the final true.
						switch (LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs))
						{
							case BinauralHardwareConstraint.NoWL:
								return (arguments.QueryVariabilityModel.GetVariant(arguments.HIKey.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority").Contains("MutePriority")) ? true : false;

							case BinauralHardwareConstraint.WL:
								{
									// Locator.Side is dereferenced without a check here, so this
									// branch requires a sided trimmer.
									var otherSide = arguments.Locator.Side.Value.Flip();
									// With wireless link, the setting stays editable only when the
									// other side also has just a single pushbutton.
									if (HipcConfigurationExtensions.HasSinglePushButtonOnly(arguments.InstrumentSelection.Value(otherSide).InstrumentKey))
									{
										return false;
									}

									return true;
								}

							case BinauralHardwareConstraint.WLWithMasterDisabled:
								return true;
						}
					}
					else if (HipcConfigurationExtensions.HasDoublePushButton(arguments.HIKey) ||
							 HipcConfigurationExtensions.HasSingleAndDoublePushButton(arguments.HIKey) ||
							 HipcConfigurationExtensions.HasWheel(arguments.HIKey) ||
							 HipcConfigurationExtensions.HasWheelWithStopPoints(arguments.HIKey))
					{
						return false;
					}

					return true;
				}

				public override bool Applicable(RestrictionArguments arguments)
				{
					// A trimmer without a side falls back to the first selected side;
					// StrictSides() must then be non-empty or First throws.
					var sideInfo = arguments.Locator.Side ?? arguments.InstrumentSelection.StrictSides().First();
					var hipc = arguments.InstrumentSelection.Value(sideInfo).InstrumentKey;
					// A missing instrument key counts as having no local control.
					if (hipc == null || !HipcConfigurationExtensions.HasLocalControl(hipc))
					{
						return true;
					}

					return false;
				}
			}

			[Serializable]
			public class VolumeControlHardwareCapabilitiesRestriction : TrimmerRestriction
			{
				private string[] masterSwitches = new string[]{ "HIPC.ControlWheel.Digital", 
															"HIPC.ControlWheel.DigitalWithStopPoints",
															"HIPC.WirelessRF.Yes" };

				public override bool Applicable(RestrictionArguments arguments)
				{
					var sideInfo = arguments.Locator.Side;

					if (sideInfo == null)
					{
						throw new ArgumentException("Restriction can be used only for trimmers with side definition, sideInfo should have value");
					}

					// If this side has a wheel or wireless RF, the restriction does not apply.
					if (HasSideAnyOfGivenCapabilities(arguments, masterSwitches))
					{
						return false;
					}

					// binaural fittings
					if (arguments.InstrumentSelection.HasBoth())
					{
						var otherSideArgument = CreateRestrictionArgumentsForOtherSide(arguments, sideInfo.Value);

						// The other side's master switch matters only when this side's NearLink
						// radio is NL4.
						if (HasSideAnyOfGivenCapabilities(otherSideArgument, masterSwitches) && arguments.HIKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4")
						{
							return false;
						}

						if (arguments.HIKey.HasSinglePushButtonOnly() && arguments.HIKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4" &&
							otherSideArgument.HIKey.HasSinglePushButtonOnly() && otherSideArgument.HIKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4")
						{
							// both sides NL4 and single pushbutton = domino scenario where next buttond press will fire domino change
							return false;
						}
					}

					return true;
				}

				private static RestrictionArguments CreateRestrictionArgumentsForOtherSide(RestrictionArguments arguments, StrictSide side)
				{
					// Only HIKey is filled in; this object is used solely for the capability and
					// push-button checks on the other side.
					return new RestrictionArguments
					{
						HIKey = arguments?.InstrumentSelection?.Value(side.Flip())?.InstrumentKey
					};
				}

				private static bool HasSideAnyOfGivenCapabilities(RestrictionArguments arguments, string[] capabilities)
				{
					// Comparing with true turns a null anywhere in the chain into false instead of
					// throwing.
					return arguments?.HIKey?.Properties?.OfType<StringProperty>().Any(p => capabilities.Contains(p.Value)) == true;
				}
			}

			[Serializable]
			public class VariabilityRestriction : TrimmerRestriction
			{
				[XmlAttribute("VariabilityName")]
				public string VariabilityName { get; set; }

				[XmlAttribute("IncludeNonExistent")]
				public bool IncludeNonExistent { get; set; }

				[XmlArray("VariabilityValues")]
				public string[] VariabilityValues { get; set; }

				public override bool Applicable(RestrictionArguments arguments)
				{
					// Without an HIKey the left instrument is used, or the right one when no left
					// is selected.
					var hipc = arguments.HIKey ?? (arguments.InstrumentSelection.Left ?? arguments.InstrumentSelection.Right).InstrumentKey;

					var queryVariabilityModel = arguments.QueryVariabilityModel;
					var variabilityValue = queryVariabilityModel.GetVariant(hipc.ToHearingDeviceConfiguration(), this.VariabilityName);

					if (variabilityValue == null)
					{
						// A variant that the model does not define is handled by
						// IncludeNonExistent rather than by the value list.
						return this.IncludeNonExistent;
					}
					else
					{
						return this.VariabilityValues.Contains(variabilityValue);
					}
				}
			}

			public class SameStringValueRestriction : TrimmerRestriction
			{
				public override bool Applicable(RestrictionArguments arguments)
				{
					// The left/right comparison needs both devices; a one-sided fitting never
					// matches.
					if (arguments.InstrumentSelection.HasBoth() == false)
					{
						return false;
					}

					var prodRegsItems = arguments.ProdRegs.ProdRegs().ToArray();
					var prodRegsLocators = this.ProdRegsLocators.Select(Locator<ProgramId, HiProdRegsLocator>.Parse).ToArray();
					foreach (var prodRegsLocator in prodRegsLocators)
					{
						// Each configured locator may hold "*" wildcards and expand to many stored
						// values; one unequal left/right pair is enough to return true.
						var expandedLocators = ExpandLocator(prodRegsLocator, arguments.Locator, prodRegsItems.Select(item => item.Locator).ToArray());
						foreach (var expandedLocator in expandedLocators)
						{
							var prodRegsOnLeftSide = ProdRegsUtil.Find(arguments.ProdRegs, expandedLocator.CloneWithSide(StrictSide.Left));
							var prodRegsOnRightSide = ProdRegsUtil.Find(arguments.ProdRegs, expandedLocator.CloneWithSide(StrictSide.Right));

							if (!ProdRegsUtil.AreValuesEqual(prodRegsOnLeftSide, prodRegsOnRightSide))
							{
								return true;
							}
						}
					}

					return false;
				}

				private static IEnumerable<HiProdRegsLocator> ExpandLocator(HiProdRegsLocator prodRegsLocator, TrimmerLocator trimmerLocator, HiProdRegsLocator[] prodRegs)
				{
					// A locator without a program takes it from the trimmer's slot, the same way
					// StringProdRegDependentRestriction resolves its locator.
					if (prodRegsLocator.ProgramId == null && trimmerLocator.ProgramSlot != null)
					{
						prodRegsLocator = prodRegsLocator.CloneWithProgram(ProdRegsUtil.ProgramSlotToProgramId(trimmerLocator.ProgramSlot.Value));
					}

					var allSelectedItems = (HiProdRegsLocator[])prodRegs.Clone();
					if (prodRegsLocator.Scope != null)
					{
						allSelectedItems = allSelectedItems.Where(item => item.Scope.Value.Equals(prodRegsLocator.Scope.Value)).ToArray();
					}

					if (prodRegsLocator.Side != null)
					{
						allSelectedItems = allSelectedItems.Where(item => item.Side.Value.Equals(prodRegsLocator.Side.Value)).ToArray();
					}

					if (prodRegsLocator.ProgramId != null)
					{
						// Items with no program id stay in the result, so program-independent
						// values are compared along with the program's own.
						allSelectedItems = allSelectedItems.Where(item => item.ProgramId == null || item.ProgramId.Value.Equals(prodRegsLocator.ProgramId.Value)).ToArray();
					}

					if (!prodRegsLocator.Unit.Equals("*"))
					{
						allSelectedItems = allSelectedItems.Where(item => item.Unit.Equals(prodRegsLocator.Unit)).ToArray();
					}

					if (!prodRegsLocator.Name.Equals("*"))
					{
						allSelectedItems = allSelectedItems.Where(item => item.Name.Equals(prodRegsLocator.Name)).ToArray();
					}

					return allSelectedItems;
				}

				/// <summary>
				/// The rule is re-evaluated whenever any of its configured stored values change.
				/// </summary>
				public override string[] InvalidateWhenProdRegsChanges => this.ProdRegsLocators;

				[XmlArray("ProdRegsLocators")]
				public string[] ProdRegsLocators { get; set; }
			}

			[Serializable]
			public class SingleOffValueRestriction : TrimmerRestriction
			{
				private const string OffValue = "Off";

				public override bool Applicable(RestrictionArguments arguments)
				{
					var possibleValue = new[] { OffValue };
					// Matches only when "Off" is the sole possible value, in that exact order and
					// count.
					return arguments.PossibleValues.SequenceEqual(possibleValue);
				}
			}

			[Serializable]
			public abstract class StringProdRegDependentRestriction : TrimmerRestriction
			{
				public override string[] InvalidateWhenProdRegsChanges => new[] { this.Locator };

				[XmlAttribute("Locator")]
				public string Locator { get; set; }    // i.e. "Prog>=0:*:Fitting_DeviceSound_BinauralMixing"

				[XmlAttribute("LocatorIsOptional")]
				public bool LocatorIsOptional { get; set; }    // default is "false"  

				// !!! Only need to specificy either 'RestrictedValues *OR* 'AllowedValues'.
				// (Specifying both results in a runtime exception).
				[XmlArray("RestrictedValues")]
				public string[] RestrictedValues { get; set; }  // this is an OR list over RestrictedValues, i.e. the restriction is 
																// met if the target StringProdReg *has* a value that matches any 
																// of the defined RestrictedValues.

				// !!! Only need to specificy either 'RestrictedValues *OR* 'AllowedValues'.
				// (Specifying both results in a runtime exception).
				[XmlArray("AllowedValues")]
				public string[] AllowedValues { get; set; }     // NOTICE semantics switches from 'RestrictedValues' where *if* the target StringProdReg 
																// has a value that *does not match* any of the "AllowedValues", then the restrictions
																// is met. I.e. the restriction specifies that only the AllowedValues, NO other values 
																// of the target StringProdReg, is accepted. Any other values will cause the restriction
																// to be met!
																// (If you want to restrict a special value, e.g. a "CustomValue", use 'RestrictedValues')

				[XmlAttribute("IsRestrictedIfLocatorIsNull")]
				public bool IsRestrictedIfLocatorIsNull { get; set; }   // default value is false

				protected bool IsRestricted(RestrictionArguments arguments)
				{
					// Both lists are checked on every call, so a rule loaded with both lists fails
					// when first evaluated rather than when it is loaded.
					if (this.RestrictedValues != null && this.AllowedValues != null)
					{
						throw new ArgumentException("StringProdRegDependentRestriction cannot have RestrictedValues and AllowedValues defined at the same time.");
					}

					var sliderLocator = arguments.Locator;

					var restrictionLocator = Locator<ProgramId, HiProdRegsLocator>.Parse(this.Locator);
					// A locator without program or side inherits them from the trimmer, so one XML
					// rule can serve every program slot and side.
					if (restrictionLocator.ProgramId == null)
					{
						if (sliderLocator.ProgramSlot != null)
						{
							restrictionLocator = restrictionLocator.CloneWithProgram(ProdRegsUtil.ProgramSlotToProgramId(sliderLocator.ProgramSlot.Value));
						}
					}

					if (restrictionLocator.Side == null)
					{
						if (sliderLocator.Side != null)
						{
							restrictionLocator = restrictionLocator.CloneWithSide(sliderLocator.Side.Value);
						}
					}

					// Optional is applied after the program and side are filled in, so the clones
					// keep it for both the lookups and the null handling.
					restrictionLocator = restrictionLocator.CloneWithOptional(LocatorIsOptional);

					StringProdRegs stringProdRegs;
					// Only a Fitting-scope locator with no side on either the restriction or the
					// trimmer is checked per side; every other case looks up a single value
					// directly.
					if (restrictionLocator.Side == null && sliderLocator.Side == null && restrictionLocator.Scope == SystemPart.Fitting)
					{
						// this restriction can be specified with unspecified side, but arguments.Locator can lack side information
						// in such case we need to check both sides
						var ls = arguments.InstrumentSelection.StrictSides().Intersect(arguments.NonShadowCalculatedSides).Select(side => restrictionLocator.CloneWithSide(side)).ToArray();

						if (!ls.Any())
						{
							return false;
						}

						var stringProdRegsList = new List<StringProdRegs>();

						foreach (var l in ls)
						{
							var p = ProdRegsUtil.Find(arguments.ProdRegs, l) as StringProdRegs;

							// Values rejected by StringProdRegsCondition are dropped before the
							// equality check, so a derived class can exclude a value from the
							// comparison entirely.
							if (p != null && this.StringProdRegsCondition(p))
							{
								stringProdRegsList.Add(p);
							}
						}

						// Collapses the sides to one value only when every collected side holds
						// the same string; e.g. left "Omni" and right "Omni" give one distinct
						// value and the first entry is used, while "Omni" and "Directional" give
						// null.
						stringProdRegs = stringProdRegsList.Select(p => p.Value).Distinct().Count() == 1 ? stringProdRegsList.First() : null;

						// this is weird situation, but it is what it is. Value should be stored in both sides.
						if (stringProdRegsList.Any() && !restrictionLocator.Optional && stringProdRegs is null)
						{
							throw new ArgumentException("ProdReg '" + stringProdRegsList[0].Name + "' should have equal value for both sides.");
						}
					}
					else
					{
						stringProdRegs = ProdRegsUtil.Find(arguments.ProdRegs, restrictionLocator) as StringProdRegs;
					}

					if (stringProdRegs == null)
					{
						if (this.IsRestrictedIfLocatorIsNull)
						{
							return true;
						}

						// If it is hard coded as restriction, or intended as locator that is expected to be present - yield 'true' result
						return restrictionLocator.Optional == false;
					}

					if (this.RestrictedValues != null)
					{
						return this.RestrictedValues.Contains(stringProdRegs?.Value);
					}
					else if (this.AllowedValues != null)
					{
						return !this.AllowedValues.Contains(stringProdRegs?.Value);
					}

					// Reached only when neither RestrictedValues nor AllowedValues is set, so such
					// a rule never restricts a present value.
					return false;
				}

				protected virtual bool StringProdRegsCondition(StringProdRegs stringProdRegs) => true;
			}

			public class StringProdRegDependentIsReadOnlyRestriction : StringProdRegDependentRestriction
			{
				public override bool IsReadOnly(RestrictionArguments arguments)
				{
					return this.IsRestricted(arguments);
				}
			}

			public class SingleMicProdRegDependentIsReadOnlyRestriction : StringProdRegDependentIsReadOnlyRestriction
			{
				protected override bool StringProdRegsCondition(StringProdRegs stringProdRegs)
				{
					// "FrontMic" values are left out of the two-sided comparison, so only the
					// other values take part in it.
					return stringProdRegs.Value != "FrontMic";
				}
			}

			public class StringProdRegDependentIsEmptyRestriction : StringProdRegDependentRestriction
			{
				public override bool IsEmpty(RestrictionArguments arguments)
				{
					return this.IsRestricted(arguments);
				}
			}

			public class StringProdRegDependentNotApplicableRestriction : StringProdRegDependentRestriction
			{
				public override bool Applicable(RestrictionArguments arguments)
				{
					return this.IsRestricted(arguments);
				}
			}
		}
	}
}

/*
 * Copies the tinnitus signal-generator state of programs 1 to 4 into the matching "InfoTSGOnP"
 * entries of the general "ProgramInfo" unit. SynchronizeTinnitusState finds the general and
 * program units and stops without changes if any of them is missing. GetTinnitusState then
 * collects one state per program, and UpdateProgramInfo writes each one into its entry.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Syrora.AudiologyService.ProgramService
{
	[Export(
		new Type[] { typeof(IProgramInfoHandler) },
		IsSingleton = true)]
	internal class ProgramInfoHandler : IProgramInfoHandler
	{
		public void SynchronizeTinnitusState(HIProdRegs prodRegs)
		{
			if (prodRegs == null)
			{
				return;
			}

			ProdRegsUnit[] generalUnits = prodRegs.GeneralUnits;
			ProgramProdRegs[] programUnits = prodRegs.ProgramUnits;
			if (generalUnits == null || programUnits == null)
			{
				return;
			}

			StringProdRegs[] programinfos = Array.Find(generalUnits, (ProdRegsUnit u) => u.Name == "ProgramInfo")?.StringValue;
			if (programinfos == null)
			{
				return;
			}

			var tinnitussettings = GetTinnitusState(programUnits);
			UpdateProgramInfo(programinfos, tinnitussettings);
		}

		private string[] GetTinnitusState(IEnumerable<ProgramProdRegs> programProdRegs)
		{
			// One slot per program 1 to 4; a program without a "TinnitusSound" unit or a
			// "SignalGeneratorOn" value keeps "Off".
			var result = new string[] { "Off", "Off", "Off", "Off" };
			foreach (ProgramProdRegs programProdReg in programProdRegs)
			{
				ProgramId programId = programProdReg.ProgramId;
				if (programId >= ProgramId.Program1 && programId <= ProgramId.Program4 && programProdReg.ProgramUnits != null)
				{
					StringProdRegs[] tinnitussound = Array.Find(programProdReg.ProgramUnits, (ProdRegsUnit u) => u.Name == "TinnitusSound")?.StringValue;
					if (tinnitussound != null)
					{
						StringProdRegs state = Array.Find(tinnitussound, (StringProdRegs p) => ((ProdRegsValue)p).Name == "SignalGeneratorOn");
						if (state != null)
						{
							// The offset from Program1 picks this program's slot in the result.
							var i = programId - ProgramId.Program1;
							result[i] = state.Value;
						}
					}
				}
			}
			return result;
		}

		private static void UpdateProgramInfo(StringProdRegs[] programInfoProdRegs, string[] settings)
		{
			foreach (StringProdRegs prodreg in programInfoProdRegs)
			{
				if (((ProdRegsValue)prodreg).Name.StartsWith("InfoTSGOnP", StringComparison.Ordinal))
				{
					// The character after the prefix is the program digit: "InfoTSGOnP3" gives '3'
					// - '1' = 2, the third setting.
					int programNumber = ((ProdRegsValue)prodreg).Name["InfoTSGOnP".Length] - '1';
					prodreg.Value = settings[programNumber];
				}
			}
		}
	}
}

/*
 * Builds the simulator's Speechmap configuration from fixed JSON tables instead of a server reply.
 * getAppConfigs picks one set of three tables by _TargetModel: appInfo holds modes, sides and test
 * numbers, while rem and srem hold the option trees for the on-ear and test-box modes. It parses
 * them with Json.NET, walks each result, section and data object, turns every property into a
 * key/title object and nests options under their parent. The finished lists replace _sides, are
 * stored in configs and are handed to AppConfigs; parse and lookup errors are not caught here and
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Gallavia.Speechmap;
using System.Runtime.ConstrainedExecution;
using Gallavia.Common;
using System.Net.Http;
using static Gallavia.Speechmap.Speechmap;
using System.Collections.Concurrent;

namespace Gallavia.FittingSimulator
{
	public partial class Speechmap : ISpeechmap
	{
		/// <summary>
		/// Does all its work on the calling thread and re-parses every table on each call, so
		/// repeated calls rebuild all option objects from scratch. With VF2 and the flag false the
		/// result is two modes of 12 stimuli each, three sides and four test numbers; with another
		/// model and the flag true it is two modes of three stimuli each, two sides and four test
		/// numbers.
		/// </summary>
		private void getAppConfigs(bool showCalibratedSpeechOnly)
		{
			// Holds the modes, sides and tests table; every branch below assigns all three tables,
			// so none of these initial values reaches JObject.Parse.
			string appInfo =
				"";

			// Table for the mode keyed "rem"; it carries the targets, stimuli, instruments and
			// recd sections, the four that the mode loop reads.
			string rem =
				"";

			// Table for the mode keyed "srem"; it has the same four sections as rem, which lets
			// one parsing path serve both modes.
			string srem =
				"";

			// Only the VF2 model gets the dual view, the "both" side and the longer speech set
			// with loud levels up to 80 and the language-specific stimuli; every other model falls
			// to the else branch with single view, left and right only, three speech stimuli and
			// levels up to 75.
			if (_TargetModel == Gallavia.Common.Equipment.VF2)
			{
				// All three tables share one shape: each option is a property whose name is the
				// key used in code and whose "title" is the label shown. The parsing below walks
				// "result" then a section then "data", so renaming any of those structural keys
				// breaks the lookups with a null reference.
				appInfo =
					"{\"jsonrpc\":\"2.0\",\"result\":{\"modes\":{\"title\":\"modes\",\"data\":{\"rem\":{\"title\":\"On-ear\"},\"srem\":{\"title\":\"Test box\"}}},\"presentations\":{\"title\":\"presentations\",\"data\":{\"single\":{\"title\":\"Single view\"},\"dual\":{\"title\":\"Dual view\"}}},\"sides\":{\"title\":\"sides\",\"data\":{\"left\":{\"title\":\"Left\"},\"right\":{\"title\":\"Right\"},\"both\":{\"title\":\"Both\"}}},\"tests\":{\"title\":\"Tests\",\"data\":{\"1\":{\"title\":\"1\"},\"2\":{\"title\":\"2\"},\"3\":{\"title\":\"3\"},\"4\":{\"title\":\"4\"}}}},\"id\":\"appInfo\"}";

				// The on-ear table lets RITE, BTE and ITE choose open venting; smaller styles
				// offer occluding only.
				rem =
					"{\"jsonrpc\":\"2.0\",\"result\":{\"targets\":{\"title\":\"Targets\",\"data\":{\"dsladult\":{\"title\":\"DSL adult\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"dslchild\":{\"title\":\"DSL child\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl1\":{\"title\":\"NAL-NL1\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl2\":{\"title\":\"NAL-NL2\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"soundfield\":{\"title\":\"LS 45\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"},\"tonal\":{\"title\":\"Tonal\"}}}}},\"none\":{\"title\":\"None\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}}}},\"stimuli\":{\"title\":\"stimuli\",\"data\":{\"mpo\":{\"title\":\"MPO\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"85\":{\"title\":\"85\"}}},\"calibrated\":0}},\"speech-wbcarrots\":{\"title\":\"Speech-std(F)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-wbear\":{\"title\":\"Speech-std(M)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-ists\":{\"title\":\"Speech-ISTS\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-fr\":{\"title\":\"Speech(fr)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-de\":{\"title\":\"Speech(de)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-es\":{\"title\":\"Speech(es)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-ptbr\":{\"title\":\"Speech(pt-BR)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-cmn\":{\"title\":\"Speech(cmn)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-yue\":{\"title\":\"Speech(yue)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-ko\":{\"title\":\"Speech(ko)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"noise\":{\"title\":\"Pink noise\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"50\":{\"title\":\"50\"},\"55\":{\"title\":\"55\"},\"60\":{\"title\":\"60\"},\"65\":{\"title\":\"65\"},\"70\":{\"title\":\"70\"},\"75\":{\"title\":\"75\"},\"80\":{\"title\":\"80\"}}},\"calibrated\":0}}}},\"instruments\":{\"title\":\"instruments\",\"data\":{\"rite\":{\"title\":\"RITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"},\"open\":{\"title\":\"Open\"}}}}},\"bte\":{\"title\":\"BTE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"},\"open\":{\"title\":\"Open\"}}}}},\"ite\":{\"title\":\"ITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"},\"open\":{\"title\":\"Open\"}}}}},\"itc\":{\"title\":\"ITC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"cic\":{\"title\":\"CIC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"cic_s\":{\"title\":\"CIC-shallow\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"cros\":{\"title\":\"CROS\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"body\":{\"title\":\"Body\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}}}},\"recd\":{\"title\":\"RECD\",\"data\":{\"recdtype\":{\"title\":\"recdtype\",\"data\":{\"ha1recd\":{\"title\":\"HA-1 RECD\"},\"ha2recd\":{\"title\":\"HA-2 RECD\"},\"wrecd\":{\"title\":\"WRECD\"}}},\"recdearpiece\":{\"title\":\"recdearpiece\",\"data\":{\"foamtip\":{\"title\":\"Foam tip\"},\"earmold\":{\"title\":\"Earmold\"}}}}}},\"id\":\"appConfigs\"}";

				// The test-box table offers occluding venting only and replaces plain BTE with the
				// "bteha2" and "bteha1" entries; its MPO level is 90 rather than 85.
				srem =
					"{\"jsonrpc\":\"2.0\",\"result\":{\"targets\":{\"title\":\"Targets\",\"data\":{\"dsladult\":{\"title\":\"DSL adult\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"dslchild\":{\"title\":\"DSL child\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl1\":{\"title\":\"NAL-NL1\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl2\":{\"title\":\"NAL-NL2\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"soundfield\":{\"title\":\"LS 45\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"},\"tonal\":{\"title\":\"Tonal\"}}}}},\"none\":{\"title\":\"None\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert + foam\"},\"insertmold\":{\"title\":\"Insert + mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}}}},\"stimuli\":{\"title\":\"stimuli\",\"data\":{\"mpo\":{\"title\":\"MPO\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"90\":{\"title\":\"90\"}}},\"calibrated\":0}},\"speech-wbcarrots\":{\"title\":\"Speech-std(F)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-wbear\":{\"title\":\"Speech-std(M)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-ists\":{\"title\":\"Speech-ISTS\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-fr\":{\"title\":\"Speech(fr)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-de\":{\"title\":\"Speech(de)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-es\":{\"title\":\"Speech(es)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-ptbr\":{\"title\":\"Speech(pt-BR)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-cmn\":{\"title\":\"Speech(cmn)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-yue\":{\"title\":\"Speech(yue)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"speech-ko\":{\"title\":\"Speech(ko)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"},\"loud80\":{\"title\":\"Loud (80)\"}}},\"calibrated\":1}},\"noise\":{\"title\":\"Pink noise\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"50\":{\"title\":\"50\"},\"55\":{\"title\":\"55\"},\"60\":{\"title\":\"60\"},\"65\":{\"title\":\"65\"},\"70\":{\"title\":\"70\"},\"75\":{\"title\":\"75\"},\"80\":{\"title\":\"80\"}}},\"calibrated\":0}}}},\"instruments\":{\"title\":\"instruments\",\"data\":{\"rite\":{\"title\":\"RITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"bteha2\":{\"title\":\"BTE + HA-4\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"bteha1\":{\"title\":\"BTE + mold\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"ite\":{\"title\":\"ITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"itc\":{\"title\":\"ITC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"cic\":{\"title\":\"CIC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"cic_s\":{\"title\":\"CIC-shallow\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"cros\":{\"title\":\"CROS\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}},\"body\":{\"title\":\"Body\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"Occluding\"}}}}}}},\"recd\":{\"title\":\"RECD\",\"data\":{\"recdtype\":{\"title\":\"recdtype\",\"data\":{\"ha1recd\":{\"title\":\"HA-1 RECD\"},\"ha2recd\":{\"title\":\"HA-2 RECD\"},\"wrecd\":{\"title\":\"WRECD\"}}},\"recdearpiece\":{\"title\":\"recdearpiece\",\"data\":{\"foamtip\":{\"title\":\"Foam tip\"},\"earmold\":{\"title\":\"Earmold\"}}}}}},\"id\":\"appConfigs\"}";
			}
			else
			{
				// Note that this branch lists only left and right sides, so callers must not
				// assume "both" exists in _sides.
				appInfo =
							"{\"jsonrpc\":\"2.0\",\"result\":{\"modes\":{\"title\":\"modes\",\"data\":{\"rem\":{\"title\":\"On-ear\"},\"srem\":{\"title\":\"Test box\"}}},\"presentations\":{\"title\":\"presentations\",\"data\":{\"single\":{\"title\":\"Single view\"}}},\"sides\":{\"title\":\"sides\",\"data\":{\"left\":{\"title\":\"Left\"},\"right\":{\"title\":\"Right\"}}},\"tests\":{\"title\":\"Tests\",\"data\":{\"1\":{\"title\":\"1\"},\"2\":{\"title\":\"2\"},\"3\":{\"title\":\"3\"},\"4\":{\"title\":\"4\"}}}},\"id\":\"appInfo\"}";

				// This on-ear table keys its speech stimuli speech-carrots, speech-ear and
				// speech-ists, while the VF2 tables use speech-wbcarrots and speech-wbear plus the
				// language entries, so code that matches stimuli by key has to accept both sets.
				rem =
					"{\"jsonrpc\":\"2.0\",\"result\":{\"targets\":{\"title\":\"Targets\",\"data\":{\"dsladult\":{\"title\":\"DSL adult\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"dslchild\":{\"title\":\"DSL child\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl1\":{\"title\":\"NAL-NL1\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl2\":{\"title\":\"NAL-NL2\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"soundfield\":{\"title\":\"LS 45\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"},\"tonal\":{\"title\":\"Tonal\"}}}}},\"none\":{\"title\":\"None\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}}}},\"stimuli\":{\"title\":\"stimuli\",\"data\":{\"mpo\":{\"title\":\"MPO\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"85\":{\"title\":\"85\"}}},\"calibrated\":0}},\"speech-carrots\":{\"title\":\"Speech-std(1)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"}}},\"calibrated\":1}},\"speech-ear\":{\"title\":\"Speech-std(2)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"}}},\"calibrated\":1}},\"speech-ists\":{\"title\":\"Speech-ISTS\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"}}},\"calibrated\":1}},\"noise\":{\"title\":\"Pink noise\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"50\":{\"title\":\"50\"},\"55\":{\"title\":\"55\"},\"60\":{\"title\":\"60\"},\"65\":{\"title\":\"65\"},\"70\":{\"title\":\"70\"},\"75\":{\"title\":\"75\"}}},\"calibrated\":0}}}},\"instruments\":{\"title\":\"instruments\",\"data\":{\"rite\":{\"title\":\"RITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"},\"open\":{\"title\":\"Open\"}}}}},\"bte\":{\"title\":\"BTE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"},\"open\":{\"title\":\"Open\"}}}}},\"ite\":{\"title\":\"ITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"},\"open\":{\"title\":\"Open\"}}}}},\"itc\":{\"title\":\"ITC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"cic\":{\"title\":\"CIC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"cic_s\":{\"title\":\"CIC-shallow\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"cros\":{\"title\":\"CROS\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"body\":{\"title\":\"Body\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}}}},\"recd\":{\"title\":\"RECD\",\"data\":{\"recdtype\":{\"title\":\"recdtype\",\"data\":{\"ha1recd\":{\"title\":\"ha1recd\"},\"ha2recd\":{\"title\":\"ha2recd\"},\"wrecd\":{\"title\":\"wrecd\"}}},\"recdearpiece\":{\"title\":\"recdearpiece\",\"data\":{\"foamtip\":{\"title\":\"Foam tip\"},\"earmold\":{\"title\":\"Earmold\"}}}}}},\"id\":\"appConfigs\"}";

				// Like the VF2 test-box table it lists bteha2 and bteha1 instead of bte, offers
				// only occluding venting and puts MPO at 90; with the flag false its mode gets
				// five stimuli: mpo, three speech entries and noise.
				srem =
					"{\"jsonrpc\":\"2.0\",\"result\":{\"targets\":{\"title\":\"Targets\",\"data\":{\"dsladult\":{\"title\":\"DSL adult\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"dslchild\":{\"title\":\"DSL child\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"},\"abrehl\":{\"title\":\"ABR (eHL)\"},\"abrnhl\":{\"title\":\"ABR (nHL)\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl1\":{\"title\":\"NAL-NL1\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}},\"nal-nl2\":{\"title\":\"NAL-NL2\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"soundfield\":{\"title\":\"LS 45\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"},\"tonal\":{\"title\":\"Tonal\"}}}}},\"none\":{\"title\":\"None\",\"data\":{\"hltransducer\":{\"title\":\"HL transducer\",\"data\":{\"headphone\":{\"title\":\"Headphone\"},\"insertfoam\":{\"title\":\"Insert+Foam\"},\"insertmold\":{\"title\":\"Insert+Mold\"},\"ls0\":{\"title\":\"LS 0\"},\"soundfield\":{\"title\":\"LS 45\"},\"ls90\":{\"title\":\"LS 90\"}}},\"binaural\":{\"title\":\"Binaural\",\"data\":{\"no\":{\"title\":\"No\"},\"yes\":{\"title\":\"Yes\"}}},\"languagetype\":{\"title\":\"languagetype\",\"data\":{\"nontonal\":{\"title\":\"Non tonal\"}}}}}}},\"stimuli\":{\"title\":\"stimuli\",\"data\":{\"mpo\":{\"title\":\"MPO\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"90\":{\"title\":\"90\"}}},\"calibrated\":0}},\"speech-carrots\":{\"title\":\"Speech-std(1)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"}}},\"calibrated\":1}},\"speech-ear\":{\"title\":\"Speech-std(2)\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"}}},\"calibrated\":1}},\"speech-ists\":{\"title\":\"Speech-ISTS\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"soft50\":{\"title\":\"Soft (50)\"},\"soft55\":{\"title\":\"Soft (55)\"},\"avg60\":{\"title\":\"Avg (60)\"},\"avg65\":{\"title\":\"Avg (65)\"},\"avg70\":{\"title\":\"Avg (70)\"},\"loud75\":{\"title\":\"Loud (75)\"}}},\"calibrated\":1}},\"noise\":{\"title\":\"Pink noise\",\"data\":{\"level\":{\"title\":\"Level\",\"data\":{\"50\":{\"title\":\"50\"},\"55\":{\"title\":\"55\"},\"60\":{\"title\":\"60\"},\"65\":{\"title\":\"65\"},\"70\":{\"title\":\"70\"},\"75\":{\"title\":\"75\"}}},\"calibrated\":0}}}},\"instruments\":{\"title\":\"instruments\",\"data\":{\"rite\":{\"title\":\"RITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"bteha2\":{\"title\":\"BTE + HA-2\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"bteha1\":{\"title\":\"BTE + mold\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"ite\":{\"title\":\"ITE\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"itc\":{\"title\":\"ITC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"cic\":{\"title\":\"CIC\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"cic_s\":{\"title\":\"CIC-shallow\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"cros\":{\"title\":\"CROS\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}},\"body\":{\"title\":\"Body\",\"data\":{\"venting\":{\"title\":\"venting\",\"data\":{\"occluding\":{\"title\":\"occluding\"}}}}}}},\"recd\":{\"title\":\"RECD\",\"data\":{\"recdtype\":{\"title\":\"recdtype\",\"data\":{\"ha1recd\":{\"title\":\"ha1recd\"},\"ha2recd\":{\"title\":\"ha2recd\"},\"wrecd\":{\"title\":\"wrecd\"}}},\"recdearpiece\":{\"title\":\"recdearpiece\",\"data\":{\"foamtip\":{\"title\":\"Foam tip\"},\"earmold\":{\"title\":\"Earmold\"}}}}}},\"id\":\"appConfigs\"}";
			}

			// App
			JObject appInfoJSON = JObject.Parse(appInfo);

			// Modes and test numbers are locals rebuilt on every call; only the sides are kept on
			// a field.
			List<IMode> modes = new List<IMode>();
			// Test numbers come from appInfo alone and belong to the whole configuration, not to
			// any one mode.
			List<ITestNumber> testNumbers = new List<ITestNumber>();

			// _sides is replaced, not appended to, so calling this method again leaves only the
			// sides from the latest model choice.
			_sides = new List<ISide>();

			// Modes
			foreach (JToken item in appInfoJSON["result"]["modes"]["data"])
			{
				// The cast to JProperty holds because "data" is always a JSON object here; an
				// array in its place would make the cast throw.
				JProperty moduleProperty = (JProperty)item;

				// These five lists are new for each mode, so the rem and srem modes never share a
				// list and options added to one do not appear in the other.
				List<IInstrument> instruments = new List<IInstrument>();
				List<IStimulus> stimulis = new List<IStimulus>();
				// The targets list is per mode even though all tables list the same five targets,
				// so each mode holds its own Target objects.
				List<ITarget> targets = new List<ITarget>();
				// RECD types and earpieces are kept as two flat lists on the mode, one for each of
				// the two recd sub-sections read below.
				List<IRECDType> recdTypes = new List<IRECDType>();
				List<IRECDEarpiece> recdEarpieces = new List<IRECDEarpiece>();

				// Raw JSON of the table chosen for this mode; each mode parses its own copy, so
				// one call parses appInfo once and a table once per mode, three parses in all.
				string instrumentSource = "";
				// The mode key picks which table feeds the mode: "rem" takes the on-ear table and
				// "srem" the test-box table. Any other key leaves instrumentSource empty, and
				// JObject.Parse then throws, so a new mode added to appInfo needs a matching table
				// here.
				if (moduleProperty.Name == "rem")
					instrumentSource = rem;

				// The two checks are independent ifs rather than else-if, but the keys cannot both
				// match, so at most one assignment happens per mode.
				if (moduleProperty.Name == "srem")
					instrumentSource = srem;

				// Instruments
				JObject instrumentJSON = JObject.Parse(instrumentSource);

				// Instruments are added in the order they appear in the JSON, and Json.NET keeps
				// property order, so the table order is the order the options appear in.
				foreach (JToken item2 in instrumentJSON["result"]["instruments"]["data"])
				{
					// Iterating a JObject yields its properties: Name is the option key, such as
					// "rite", and Value is the object holding its "title" and "data".
					JProperty instrumentProperty = (JProperty)item2;

					// A fresh venting list per instrument; in the on-ear tables rite, bte and ite
					// get two entries, occluding and open, and the other five get one, while every
					// test-box instrument gets one.
					List<IVenting> venting = new List<IVenting>();

					// Every instrument entry must have a venting section with at least the "data"
					// object; a missing section throws on the null lookup rather than yielding an
					// empty list.
					foreach (JToken item3 in instrumentProperty.Value["data"]["venting"]["data"])
					{
						// Venting options sit two levels below the instrument, under data,
						// venting, data, because the instrument's own data object groups its
						// option sections.
						JProperty ventingProperty = (JProperty)item3;

						// The key is the property name and the title the string cast of its
						// "title"; an entry without a title would get a null title rather than
						// throw.
						IVenting ventingArray = new Gallavia.Speechmap.Venting(ventingProperty.Name, (string)ventingProperty.Value["title"]);
						venting.Add(ventingArray);
					}

					// Each instrument takes the venting list built just above; the on-ear table
					// yields eight instruments and the test-box table nine, since bte is split
					// into bteha2 and bteha1.
					IInstrument instrument = new Gallavia.Speechmap.Instrument(instrumentProperty.Name, (string)instrumentProperty.Value["title"], venting);
					// Nothing here sorts or removes duplicates, so the list mirrors the table
					// exactly.
					instruments.Add(instrument);
				}

				// Stimuli
				foreach (JToken item2 in instrumentJSON["result"]["stimuli"]["data"])
				{
					// Stimulus keys such as "mpo", "speech-ists" or "noise" are copied straight
					// from the table into the stimulus key.
					JProperty stimulusProperty = (JProperty)item2;

					// Levels are gathered per stimulus: in the VF2 tables each speech stimulus and
					// noise get seven, in the others six, and mpo gets one, 85 on ear and 90 in
					// the test box.
					List<ILevel> levels = new List<ILevel>();


					// Level keys are kept as strings such as "soft50" or "85", not as numbers; the
					// title carries the readable form, for example "Soft (50)".
					foreach (JToken item3 in stimulusProperty.Value["data"]["level"]["data"])
					{
						// The level path has the same data, level, data nesting as venting, so a
						// stimulus without a level section throws here.
						JProperty levelProperty = (JProperty)item3;

						// Levels keep table order, so soft50 comes first and loud80 for VF2, or
						// loud75 for other models, comes last.
						ILevel level = new Gallavia.Speechmap.Level(levelProperty.Name, (string)levelProperty.Value["title"]);
						levels.Add(level);
					}

					// The stimulus is built before the filter decides, so a stimulus that fails
					// the check is dropped together with its levels.
					IStimulus stimulus = new Gallavia.Speechmap.Stimulus(stimulusProperty.Name, (string)stimulusProperty.Value["title"], levels);

					// Stimuli are always built and kept by default; filtering applies only when
					// showCalibratedSpeechOnly is true, so with the flag false every stimulus in
					// the table is offered, including MPO and noise.
					bool addSpeech = true;

					// Worked example: the VF2 table lists 12 stimuli and keeps 10 with the flag
					// set; the other model's table lists 5 and keeps 3.
					if (showCalibratedSpeechOnly)
					{
						// A stimulus is kept only when its "calibrated" field reads exactly "1";
						// in these tables speech entries carry 1 and "mpo" and "noise" carry 0, so
						// with the flag set the MPO and pink-noise stimuli drop out and only the
						// speech stimuli remain. The field is cast to string, so the JSON number 1
						// compares as "1"; an entry without the field reads as null and is also
						// dropped.
						if ((string)stimulusProperty.Value["data"]["calibrated"] != "1")
							addSpeech = false;
					}

					// Kept stimuli stay in table order, so with the flag set the first one is
					// speech-wbcarrots for VF2 and speech-carrots otherwise, and with it clear the
					// first is mpo.
					if (addSpeech)
						stimulis.Add(stimulus);
				}

				// Targets
				foreach (JToken item2 in instrumentJSON["result"]["targets"]["data"])
				{
					// Each target is a property keyed dsladult, dslchild, nal-nl1, nal-nl2 or
					// none; all four tables list the same five, so both modes get five targets.
					JProperty targetProperty = (JProperty)item2;

					// Three lists per target, filled from that target's own sections, so options
					// never carry over between targets.
					List<ITransducer> transducers = new List<ITransducer>();
					List<ILanguageType> languageTypes = new List<ILanguageType>();
					List<IBinaural> binaurals = new List<IBinaural>();

					// Each target must carry hltransducer, languagetype and binaural sections;
					// "dslchild" lists only "no" for binaural and "nal-nl2" is the only target
					// with a tonal language type, so these option sets vary by target.
					foreach (JToken item3 in targetProperty.Value["data"]["hltransducer"]["data"])
					{
						JProperty transducerProperty = (JProperty)item3;

						// Transducer counts differ by target: eight for dsladult and dslchild, six
						// for nal-nl1 and none, three for nal-nl2.
						ITransducer transducer = new Gallavia.Speechmap.Transducer(transducerProperty.Name, (string)transducerProperty.Value["title"]);
						transducers.Add(transducer);
					}

					// Language types are read after transducers; each of the three loops writes
					// only to its own list, so their order here does not change the result.
					foreach (JToken item3 in targetProperty.Value["data"]["languagetype"]["data"])
					{
						JProperty languageTypesProperty = (JProperty)item3;

						ILanguageType languageType = new Gallavia.Speechmap.LanguageType(languageTypesProperty.Name, (string)languageTypesProperty.Value["title"]);
						languageTypes.Add(languageType);
					}

					// A caller offering binaural for a target has to look for "yes" in that
					// target's own list, since not every target carries it.
					foreach (JToken item3 in targetProperty.Value["data"]["binaural"]["data"])
					{
						JProperty binauralTypesProperty = (JProperty)item3;

						IBinaural binauralType = new Gallavia.Speechmap.Binaural(binauralTypesProperty.Name, (string)binauralTypesProperty.Value["title"]);
						binaurals.Add(binauralType);
					}

					// One Target per table entry, built from its key, its title and the three
					// lists in the order transducers, language types, binaural choices.
					ITarget target = new Gallavia.Speechmap.Target(targetProperty.Name, (string)targetProperty.Value["title"], transducers, languageTypes, binaurals);
					targets.Add(target);
				}

				// RECD
				foreach (JToken item2 in instrumentJSON["result"]["recd"]["data"])
				{
					// Unlike the other sections, the children of recd are themselves sub-sections,
					// recdtype and recdearpiece, so their options sit directly under each child's
					// data object.
					JProperty recdProperty = (JProperty)item2;

					// Only these two names are read; any other child of recd is skipped without
					// error, while a missing venting, level or target sub-section throws.
					if (recdProperty.Name == "recdtype")
					{
						// Here Value["data"] is the option object itself, which yields three RECD
						// types: ha1recd, ha2recd and wrecd.
						foreach (JToken item3 in recdProperty.Value["data"])
						{
							JProperty recdTypeProperty = (JProperty)item3;

							// In the VF2 tables the titles are labels such as "HA-1 RECD"; the
							// other model's tables reuse the key as the title, for example
							// "ha1recd".
							IRECDType recdType = new Gallavia.Speechmap.RECDType(recdTypeProperty.Name, (string)recdTypeProperty.Value["title"]);
							recdTypes.Add(recdType);
						}
					}

					if (recdProperty.Name == "recdearpiece")
					{
						// Two earpieces per mode, foamtip and earmold, with the same titles in
						// every table.
						foreach (JToken item3 in recdProperty.Value["data"])
						{
							JProperty recdEarpieceProperty = (JProperty)item3;

							IRECDEarpiece recdEarpieceType = new Gallavia.Speechmap.RECDEarpiece(recdEarpieceProperty.Name, (string)recdEarpieceProperty.Value["title"]);
							recdEarpieces.Add(recdEarpieceType);
						}
					}
				}

				// The mode key is the appInfo property name, so the rem mode is titled "On-ear"
				// and the srem mode "Test box"; the five lists go in as instruments, stimuli,
				// targets, RECD types and earpieces.
				IMode mode = new Gallavia.Speechmap.Mode(moduleProperty.Name, (string)moduleProperty.Value["title"], instruments, stimulis, targets, recdTypes, recdEarpieces);
				// Modes keep appInfo order, rem first and srem second.
				modes.Add(mode);
			}

			// Sides
			foreach (JToken item3 in appInfoJSON["result"]["sides"]["data"])
			{
				// Sides are read only after all modes are built and are stored once for the
				// configuration rather than in each mode.
				JProperty sideProperty = (JProperty)item3;

				ISide side = new Gallavia.Speechmap.Side(sideProperty.Name, (string)sideProperty.Value["title"]);
				_sides.Add(side);
			}


			// Test numbers
			foreach (JToken item3 in appInfoJSON["result"]["tests"]["data"])
			{
				// Test keys and titles are the strings "1" to "4" for both models; they stay
				// strings, so no numeric parsing happens.
				JProperty testsProperty = (JProperty)item3;

				ITestNumber testNumber = new Gallavia.Speechmap.TestNumber(testsProperty.Name, (string)testsProperty.Value["title"]);
				testNumbers.Add(testNumber);
			}

			// The configs field and the object passed to AppConfigs are two separate
			// SpeechmapConfigs built from the same lists, so they share the modes, sides and
			// test-number lists even though the wrapper objects differ.
			configs = new SpeechmapConfigs(modes, _sides, testNumbers);


			// configs has already been replaced when this call runs, so anything AppConfigs reads
			// from configs sees the new lists.
			AppConfigs(new SpeechmapConfigs(modes, _sides, testNumbers));
		}
	}
}

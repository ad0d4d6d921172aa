using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using Galmeria.Phoenix.Configuration.PortfolioConfiguration.FIPSCompatible;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
	public static class ActivationCodeEncryption
	{
		/// <summary>
		/// featureStringCharSet is a string consisting of base-13 (comma, semicolon, colon, 0-9)
		/// characters.
		/// The integer value of each char is equal to its index in the string's char array
		/// </summary>
		private static readonly string featureStringCharSet = ",;:0123456789";

		/// <summary>
		/// activationCodeCharSet should contain base-32
		/// charSet must not include "0"
		/// </summary>
		private static readonly string activationCodeCharSet = "XFM49QTJZEBPA2SH8KV3LC6YG7UNWDR5";

		private const int ChkSumLength = 3; // amount of base chars
		private const int VersionLength = 1; // amount of base chars
		private const int ActivationStateLength = 1; // amount of base chars

		#region ActivationCode Generator

		private const int ImplementationVersion = 1;

		public static EncryptedActivationCode EncryptFeatureStringToActivationCode(string featureString, ActivationAction activationAction)
		{
			var result = ValidateInput(featureString, activationAction);
			if (result != EncryptionResult.Success)
			{
				return new EncryptedActivationCode { Result = result, ActivationCode = string.Empty };
			}

			// encode featureString (base-13) into a base-10 number
			var encodedNumber = Decode2Base10(featureString, featureStringCharSet);

			// create the first two base-32 chars containing version and activationAction
			var header = GetHeader(activationAction, activationCodeCharSet);

			// encode base-10 to activationCodeCharSet (base-32) and prefix the activation code header
			var activationCode = EncodeToBaseN(encodedNumber, activationCodeCharSet);
			activationCode = header + activationCode;

			// calculate the checksum, using the base-32 activation code prefixed
			// with version and state and pad (if necessary) to ensure a checksum of length 3 chars
			var checkSum = GetCheckSum(activationCode, activationCodeCharSet);
			activationCode += checkSum;

			return new EncryptedActivationCode { Result = result, ActivationCode = activationCode };
		}

		private static EncryptionResult ValidateInput(string featureString, ActivationAction activationAction)
		{
			// test for chars not in the char set.
			// due to the lazy evaluation the method will return on the first invalid character
			if (featureString.Any(c => !featureStringCharSet.Contains(c)))
			{
				return EncryptionResult.FailureFeatureStringInvalid;
			}

			// only Activate and Deactivate are valid requests
			if (activationAction != ActivationAction.Activate && activationAction != ActivationAction.Deactivate)
			{
				return EncryptionResult.FailureActivationStateInvalid;
			}

			return EncryptionResult.Success;
		}

		#endregion

		#region ActivationCode Checker

		public static DecryptedActivationCode DecryptActivationCodeToFeatureString(string activationCode)
		{
			var result = new DecryptedActivationCode { Version = -1 };
			if (activationCode == null || activationCode.Length <= ChkSumLength + VersionLength + ActivationStateLength)
			{
				result.Result = DecryptionResult.FailureContentLength;
				return result;
			}

			if (!ValidateCheckSum(activationCode, activationCodeCharSet))
			{
				result.Action = ActivationAction.Invalid;
				result.Result = DecryptionResult.FailureChecksumError;
				return result;
			}

			// read version and activationAction from first two chars
			var version = int.Parse(Decode2Base10(activationCode.Substring(0, VersionLength), activationCodeCharSet), CultureInfo.InvariantCulture);
			result.Version = version;
			if (version != ImplementationVersion)
			{
				result.Result = DecryptionResult.FailureVersionMismatch;
				return result;
			}

			var activationState = activationCode.Substring(VersionLength, ActivationStateLength);
			ActivationAction newAction;

			try
			{
				newAction = (ActivationAction)int.Parse(Decode2Base10(activationState, activationCodeCharSet), CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (ex is ArgumentNullException || ex is FormatException || ex is OverflowException)
			{
				newAction = ActivationAction.Invalid;
			}

			result.Action = newAction;
			if (newAction == ActivationAction.Invalid || !Enum.IsDefined(typeof(ActivationAction), newAction))
			{
				result.Result = DecryptionResult.FailureActivationStateInvalid;
				return result;
			}

			// extract the encoded payload from the activation code
			var payload = activationCode.Substring(VersionLength + ActivationStateLength, activationCode.Length - ChkSumLength - VersionLength - ActivationStateLength);

			try
			{
				// decode activationCode from base-32 charset to feature string using the base-13 charset
				var featureString = EncodeToBaseN(Decode2Base10(payload, activationCodeCharSet), featureStringCharSet);

				result.FeatureString = featureString;
				result.Result = DecryptionResult.Success;
			}
			catch (Exception)
			{
				result.Result = DecryptionResult.FailureContentError;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Get the check sum value for the value string using the specified char set.
		/// The value is calculated from the MD5 hash of the string, reduced modulo
		/// (charSet length)^3 so that it can be encoded using only three characters.
		/// </summary>
		private static string GetCheckSum(string input, string charSet)
		{
			return EncodeToBaseN(CalculateCheckSum(input, charSet), charSet).PadLeft(ChkSumLength, '0');
		}

		private static uint CalculateCheckSum(string input, string charSet)
		{
			var bytes = MD5HashHelper.ComputeHash(Encoding.Default.GetBytes(input));

			var unsignedBytes = new byte[bytes.Length + 1];
			Buffer.BlockCopy(bytes, 0, unsignedBytes, 0, bytes.Length); // copy the md5 hash to start of the byte array
			return (uint)(new BigInteger(unsignedBytes) % (BigInteger)Math.Pow(charSet.Length, ChkSumLength)); // do modulo AFTER converting to BigInt since we need identical results on 32bit and 64bit machines
		}

		// validate the checksum at the end of the input string
		private static bool ValidateCheckSum(string activationCode, string charSet)
		{
			var actual = activationCode.Substring(activationCode.Length - ChkSumLength, ChkSumLength);
			var computed = GetCheckSum(activationCode.Substring(0, activationCode.Length - ChkSumLength), charSet);

			return actual.Equals(computed);
		}

		// Encode a number into a base-N representation using a specified charset
		private static string EncodeToBaseN(string inputNumber, string encodeCharSet)
		{
			return EncodeToBaseN(BigInteger.Parse(inputNumber, NumberStyles.None, CultureInfo.InvariantCulture), encodeCharSet);
		}

		// Encode a number into a base-N representation using a specified charset
		private static string EncodeToBaseN(int inputNumber, string encodeCharSet)
		{
			return EncodeToBaseN((BigInteger)inputNumber, encodeCharSet);
		}

		// Encode a number into a base-N representation using a specified charset
		// assumption: only non-negative integer values
		private static string EncodeToBaseN(BigInteger input, string encodeCharSet)
		{
			// test for trivial case of 0
			if (input == 0)
			{
				return encodeCharSet.Substring(0, 1);
			}

			var bas = (BigInteger)encodeCharSet.Length;
			var base200 = new Stack<char>();

			while (input != 0)
			{
				var index = input % bas;
				input = BigInteger.Divide(input - index, bas);
				base200.Push(encodeCharSet[(int)index]);
			}
			return new string(base200.ToArray());
		}

		private static string Decode2Base10(string input, string charSet)
		{
			// Represent the number in the input string as a BigInteger
			BigInteger decoded = 0;
			var max = charSet.Length;
			foreach (var val in input)
			{
				// the index of a character is equal to its value
				var index = charSet.IndexOf(val);
				decoded = (decoded * max) + index;
			}
			return decoded.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Create the first two base-32 chars containing version and activationAction.
		/// If the length of one part of the header is not 1 it will break the decode function
		/// </summary>
		private static string GetHeader(ActivationAction activationAction, string charSet)
		{
			return GetVersion(charSet) + GetActivationAction(activationAction, charSet);
		}

		/// <summary>
		/// Get the char representing the implementation version in base-charSet
		/// This character must have a value of one in the targeted encoding
		/// </summary>
		private static string GetVersion(string charSet)
		{
			return EncodeToBaseN(ImplementationVersion, charSet);
		}

		private static string GetActivationAction(ActivationAction activationAction, string charSet)
		{
			return EncodeToBaseN((int)activationAction, charSet);
		}
	}
}

using System;
using System.Collections.Generic;
using Dahomey.Cbor;
using System.Text.Json;
using System.Threading.Tasks;

namespace Syrora.MpHal.MetaxRuntimeModel.Cbor
{ 
	/// <summary>Defines the Interface to serializer</summary>
	public interface ICborSerializer
	{
		/// <summary>Called when we deserialize the given cborData asynchronous.</summary>
		/// <param name="cborData">-.</param>
		Task<IReadOnlyDictionary<string, object>> DeserializeAsync(byte[] cborData);
		/// <summary>Called when we deserialize the given cborData asynchronous.</summary>
		/// <param name="hexString">HexString contains cbor as hex-value.</param>
		Task<IReadOnlyDictionary<string, object>> DeserializeAsync(string hexString);
		/// <summary> Called when we serialize the given data asynchronous.</summary>
		/// <param name="data">-.</param>
		Task<Byte[]> SerializeAsync(IReadOnlyDictionary<string, object> data);
		/// <summary> Called when we serialize the given data to hexString asynchronous.</summary>
		/// <param name="data">-.</param>
		Task<string> SerializeToStringAsync(IReadOnlyDictionary<string, object> data);
		/// <summary>Called when we serialize the given data asynchronous.</summary>
		/// <param name="data">-.</param>
		Task<Byte[]> SerializeAsync(object[] data);
		/// <summary> Called when we serialize the given data to hexString asynchronous.</summary>
		/// <param name="data">-.</param>
		Task<string> SerializeToStringAsync(object[] data);
		/// <summary>Hii objects to bytes.</summary>
		/// <param name="hexObject">The hex object.</param>
		/// <returns></returns>
		byte[] HiidObjectToBytes(object hexObject);
	}
}

using System.IO;
using ProtoBuf;

namespace TelneLor.Server.Common
{
	/// <summary>
	/// T must be a type protobuf-net can map.
	/// </summary>
	public static class ProtobufHelper
	{
		/// <summary> Serializes value using protobuf. </summary>
		/// <typeparam name="T"> The value type. </typeparam>
		/// <param name="data"> Value to be serialized. </param>
		/// <returns> Byte array. </returns>
		public static byte[] Serialize<T>(T data)
		{
			byte[] result;

			// ToArray copies the written bytes, so the result stays valid after the stream is
			// disposed.
			using (var stream = new MemoryStream())
			{
				Serializer.Serialize(stream, data);
				result = stream.ToArray();
			}

			return result;
		}

		/// <summary> Deserializes value from byte array using protobuf. </summary>
		/// <typeparam name="T"> The value type. </typeparam>
		/// <param name="message"> Serialized value. </param>
		/// <returns> Value. </returns>
		public static T Deserialize<T>(byte[] message)
		{
			T result;

			// A null message makes the MemoryStream constructor throw ArgumentNullException.
			using (var stream = new MemoryStream(message))
			{
				result = Serializer.Deserialize<T>(stream);
			}

			return result;
		}
	}
}

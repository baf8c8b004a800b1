/*
 * Converts objects of type T to and from XML strings with XmlSerializer. Each method logs a
 * failure with its message and stack trace, then throws a HandledException carrying only a
 * resource string, so the original details stay in the log. Null or empty input returns early
 * instead of failing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.Common
{
	public class XmlHelper<T>
	{
		private static readonly ISWLogger log = new SWLogger();

		/// <summary> Serializes object to XML. </summary>
		/// <param name="hostListData"> Object to be serialized. </param>
		/// <returns> Serialized XML. </returns>
		public static string Serialize(T hostListData)
		{
			try
			{
				if (hostListData == null)
				{
					return null;
				}

				// Uses the runtime type, so a subclass of T is written with its own members.
				var serializer = new XmlSerializer(hostListData.GetType());
				var sw = new StringWriter();
				serializer.Serialize(sw, hostListData);
				string result = sw.ToString();
				return result;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Exception occured during data serialization. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
				throw new HandledException(Resources.DWLIBCODE_LK0_20);
			}
		}

		/// <summary> Deserializes object from XML. </summary>
		/// <param name="serializedData"> Serialized XML. </param>
		/// <returns> Object instance. </returns>
		public static T Deserialize(string serializedData)
		{
			try
			{
				if (string.IsNullOrEmpty(serializedData))
				{
					// Null or empty text gives null for reference types and the zero value for
					// value types.
					return default(T);
				}

				var serializer = new XmlSerializer(typeof(T));
				// DTDs are rejected and no external resources are resolved; input that needs
				// either fails and becomes a HandledException.
				var reader = XmlReader.Create(new StringReader(serializedData), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
				var result = (T)serializer.Deserialize(reader);
				return result;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Exception occured during data deserialization. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
				throw new HandledException(Resources.DWLIBCODE_LK0_21);
			}
		}
	}
}

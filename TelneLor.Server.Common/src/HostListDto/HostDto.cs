/*
 * XML-serializable host record, written as the Host element of a host list: HostType is written as
 * an attribute and every other property as a child element, and ParentId and UnattendedId may be
 * null.
 */
using System;
using System.Xml.Serialization;

namespace TelneLor.Server.Common.HostListDto
{
	[Serializable]
	[XmlRoot(ElementName = "Host")]
	public class HostDto
	{
		#region Public Properties

		public Guid HostId { get; set; }
		public Guid? ParentId { get; set; }
		public string DisplayName { get; set; }
		public string HostName { get; set; }
		public string IpAddress { get; set; }
		public int Port { get; set; }
		public HostProtocolType Protocol { get; set; }
		[XmlAttribute]
		public HostType HostType { get; set; }
		public Guid? UnattendedId { get; set; }

		#endregion
	}
}

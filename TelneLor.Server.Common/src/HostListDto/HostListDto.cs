/*
 * One level of a host-list tree under the root element HostList, where each subfolder is written
 * as a Subfolder item and each host as a Host item.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelneLor.Server.Common.HostListDto
{
	[Serializable]
	[XmlRoot(ElementName = "HostList")]
	public class HostListDto
	{
		#region Public Properties

		public Guid ParentId { get; set; }
		[XmlArrayItem("Subfolder")]
		public List<SubfolderDto> Subfolders { get; set; }
		[XmlArrayItem("Host")]
		public List<HostDto> Hosts { get; set; }

		#endregion
	}
}

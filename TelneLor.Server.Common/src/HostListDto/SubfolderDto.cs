/*
 * A folder in the host-list tree, written as Subfolder with Id and Name elements; its HostList
 * property holds the next level down, so the tree can nest to any depth.
 */
using System;
using System.Xml.Serialization;

namespace TelneLor.Server.Common.HostListDto
{
	[Serializable]
	[XmlRoot(ElementName = "Subfolder")]
	public class SubfolderDto
	{
		#region Public Properties
		[XmlElement(ElementName = "Id")]
		public Guid HostListId { get; set; }
		[XmlElement(ElementName = "Name")]
		public string FolderName { get; set; }
		public int HostCount { get; set; }
		public int SubfolderCount { get; set; }
		public HostListDto HostList { get; set; }

		#endregion
	}
}

namespace TelneLor.Server.Common
{
	/// <summary>
	/// Increment the version number each time the site files for that release are updated.
	/// </summary>
	internal class ServerInterfaceVersion
	{
		/// <summary>
		/// Callers compare this number as a plain integer, so each new value must be greater than
		/// the last.
		/// </summary>
		public const int VersionNumber = 120100;
	}
}

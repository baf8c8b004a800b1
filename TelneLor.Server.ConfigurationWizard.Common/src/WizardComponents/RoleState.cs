/*
 * Role states, where turned on, connected and disconnected each have a URL-check-skipped variant.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents
{
	public enum RoleState
	{
		/// <summary>
		/// Each member has an explicit number, so reordering the members does not change the
		/// integer a cast produces.
		/// </summary>
		TurnedOff = 0,
		TurnedOn = 1,
		TurnedOnUrlCheckSkipped = 2,
		Connected = 3,
		ConnectedUrlCheckSkipped = 4,
		Disconnected = 5,
		DisconnectedUrlCheckSkipped = 6,
	}
}

/*
 * Concrete integer setting type that keeps the base editor setup and int range, and does nothing
 * after a change.
 */
namespace TelneLor.Server.AdminConsole
{
	using Infragistics.Win.UltraWinEditors;
	using TelneLor.Server.BusinessObjects;

	public class SettingValueTypeInteger : SettingValueTypeIntegerBase
	{
		public SettingValueTypeInteger(Setting setting)
			: base(setting)
		{
		}

		/// <summary>
		/// The editor keeps the base mask "-nnnnnnnnn"; derived range types override this to set
		/// their own minimum and mask length.
		/// </summary>
		public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
		{
			// do nothing
		}

		public override void AfterSettingChanged()
		{
		}
	}
}

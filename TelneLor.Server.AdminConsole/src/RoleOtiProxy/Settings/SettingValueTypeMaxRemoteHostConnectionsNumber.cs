namespace TelneLor.Server.AdminConsole.RoleOtiProxy.Settings
{
	using Infragistics.Win.UltraWinEditors;
	using TelneLor.Server.BusinessObjects;

	internal class SettingValueTypeMaxRemoteHostConnectionsNumber : SettingValueTypeInteger
	{
		public SettingValueTypeMaxRemoteHostConnectionsNumber(Setting setting)
			: base(setting)
		{
			// The range is 1..20000. The editor floor is 1, but the mask still lets 0 through, and
			// IsValid then rejects it.
			MinValue = 1;
			MaxValue = 20000;
		}

		public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
		{
			numericEditor.MinValue = MinValue;

			// set a MaskInput string that is the same length of our max value.
			int maxLength = MaxValue.ToString().Length;
            // The length of "20000" is 5, giving "nnnnn". Values from 20001 to 99999 can be typed,
            // and IsValid rejects them.
            numericEditor.MaskInput = new string('n', maxLength);
		}
	}
}

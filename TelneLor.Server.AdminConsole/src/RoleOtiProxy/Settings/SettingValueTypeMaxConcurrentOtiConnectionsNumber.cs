namespace TelneLor.Server.AdminConsole.RoleOtiProxy.Settings
{
	using Infragistics.Win.UltraWinEditors;
	using TelneLor.Server.BusinessObjects;

	public class SettingValueTypeMaxConcurrentOtiConnectionsNumber : SettingValueTypeInteger
	{
		public SettingValueTypeMaxConcurrentOtiConnectionsNumber(Setting setting)
			: base(setting)
		{
			MinValue = 0;
			// Only the lower bound of 0 actually narrows the range.
			MaxValue = int.MaxValue;
		}

		public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
		{
			numericEditor.MinValue = 0;

			// set a MaskInput string that is the same length of our max value.
			int maxLength = MaxValue.ToString().Length;
            // The length of "2147483647" is 10, so the mask is ten 'n' digits. Without a minus
            // sign, negative input cannot be typed.
            numericEditor.MaskInput = new string('n', maxLength);
		}
	}
}

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// The change password dialog for a Central Server user. It is shown either for a user
    /// picked in the users page or, at start, for the signed-in user who must change it.
    /// </summary>
    public class ChangeLicensedUserPasswordForm : ChangePasswordForm
    {
        /// <summary>
        /// Why the dialog is shown.
        /// </summary>
        public enum ShowMode
        {
            /// <summary>
            /// For the user selected in the users page.
            /// </summary>
            OnUserSelected,

            /// <summary>
            /// At start, for the signed-in user whose password has to be changed; cancelling
            /// closes the console.
            /// </summary>
            OnAppStart
        }

        public ChangeLicensedUserPasswordForm(string loginName, string fullName, bool isAdminMode, ShowMode showMode)
            : base(loginName, fullName, isAdminMode)
        {
            Mode = showMode;
            Name = "ChangeLicensedUserPasswordForm";
            Text = Name;
            if (showMode == ShowMode.OnAppStart)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                ShowInTaskbar = true;
            }
        }

        public ShowMode Mode { get; private set; }
    }
}

/*
 * Defines one parameterless command contract: each wizard action runs through Execute.
 */
#region Using Directives

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.Commands.Interfaces
{
    public interface IBaseConfigurationWizardAction
    {
        #region Methods (1)

        // Public Methods (1) 

        void Execute();

        #endregion Methods
    }
}

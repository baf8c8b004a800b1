/*
 * Two enums, one naming a user's console type and one choosing whether to test a connection;
 * nothing else is declared.
 */
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using Infragistics.Win;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    public enum UserType { MrcConsole, AdminConsole }  
    public enum TestConnectionOption { Test, DontTest } 
}

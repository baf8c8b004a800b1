/*
 * Provides the shared base for the configuration wizard's step pages: a white header with a title
 * and logo, a content panel for derived steps, and hooks the wizard controller calls on entering,
 * leaving or rolling back a step. On entry a step may put a link into the controller's navigation
 * info panel, which is cleared again on exit. Derived steps override the virtual hooks to supply
 * that link, restrict the wizard buttons, or react to pause, cancel and resume. The class also
 * wraps message boxes, turning pairing faults from the service into localized text with optional
 * help, and mapping component type names to display names.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.Configuration.ConfigurationWizard.Interfaces;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraMessageBox;
using StringResources = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources;
 using System.Linq;
 using System.ServiceModel;
 using System.Collections.Generic;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
	public class BaseStep : UserControl
	{
    	#region Fields
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox telneLorPictureBox;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Label labelHorizontalLine;
		/// <summary>
		/// Derived steps place their own controls here; it already holds the navigation link label,
		/// which is moved into the navigation info panel when a link is supplied.
		/// </summary>
		protected System.Windows.Forms.Panel panelContent;
		private System.Windows.Forms.LinkLabel linkLabelNavigationPanelLink;
    	/// <summary>
    	/// Used to show message boxes when the call is already on the owning form's thread.
    	/// </summary>
    	UltraMessageBoxManager ultraMessageBoxManager = new UltraMessageBoxManager( );
		#endregion

		#region Constructor(s)

		public BaseStep()
			: base()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Only this constructor sets Logger; with the parameterless one it stays null.
		/// </summary>
		public BaseStep( ISWLogger logger )
			: base( )
		{
			this.InitializeComponent();

			this.Logger = logger;
		}

		#endregion
		
		#region Methods

		#region Public methods

		/// <summary>
		/// Fills the navigation info panel before asking the controller to load this step.
		/// </summary>
		public virtual void OnStepEnter()
		{
			this.OnAddContentToNavigationInfoPanel( this.ConfigurationWizarController.GetNavigationInfoPanel( ) );

			this.ConfigurationWizarController.LoadStep( this );
		}

		/// <summary>
		/// The removal clears every control in the panel's client area, not only the one this step
		/// added.
		/// </summary>
		public virtual void OnStepExit()
		{
			this.OnRemoveContentFromNavigationInfoPanel( this.ConfigurationWizarController.GetNavigationInfoPanel() );
		}

		public virtual void OnStepRollback()
		{
			this.ConfigurationWizarController.CloseApplication( );
		}

		#endregion

		#region "Virtual" methods

		protected virtual void OnLinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			if ( e != null && e.Link != null )
			{
				// Prefers the link's own data as the target, then falls back to the sender label's
				// Tag; the resulting string is passed to Process.Start and nothing is started if
				// it is null or empty.
				String linkHref = e.Link.LinkData != null ? e.Link.LinkData.ToString () :
									( sender is LinkLabel ? ( ( LinkLabel )sender ).Tag.ToString() : null );

				if ( !String.IsNullOrEmpty( linkHref ) )
				{
					Process.Start( linkHref );
				}
			}
		}

		protected virtual void OnAddContentToNavigationInfoPanel( Infragistics.Win.Misc.UltraPanel navigationInfoPanel )
		{
			if ( navigationInfoPanel != null )
			{
				Control contentControl = this.OnGetNavigationInfoPanelContentControl( );

				if ( contentControl != null )
				{
					// The panel is changed inside an action run for the content control, with
					// layout suspended so the add, undock and reposition apply together.
					contentControl.InvokeControlAction( ( ) =>
					{
						navigationInfoPanel.SuspendLayout( );
						navigationInfoPanel.ClientArea.Controls.Add( contentControl );

						contentControl.Dock = DockStyle.None;
						// Centers the control vertically, e.g. a 100-pixel-high panel and a
						// 14-pixel control give Top = 43.
						contentControl.Top = ( navigationInfoPanel.ClientSize.Height - contentControl.Height ) / 2;

						navigationInfoPanel.ResumeLayout( false );
					} );
				}
			}
		}

		/// <summary>
		/// Reuses the single designer link label: its text and links are replaced by the link from
		/// OnGetNavigationLink, and null is returned when there is no link or it has no name, so
		/// nothing is added to the panel.
		/// </summary>
		protected virtual Control OnGetNavigationInfoPanelContentControl()
		{
			Control controlToAdd = null;

			LinkLabel.Link navigationLink = this.OnGetNavigationLink( );

			if ( navigationLink != null && !String.IsNullOrEmpty( navigationLink.Name ) )
			{
				linkLabelNavigationPanelLink.Text = navigationLink.Name;
				linkLabelNavigationPanelLink.Links.Clear( );
				linkLabelNavigationPanelLink.Links.Add( navigationLink );
				controlToAdd = linkLabelNavigationPanelLink;
			}

			return controlToAdd;
		}

		/// <summary>
		/// Default yields no navigation link; derived steps override this to show one.
		/// </summary>
		protected virtual LinkLabel.Link OnGetNavigationLink()
		{
			return null;
		}

		protected virtual void OnRemoveContentFromNavigationInfoPanel(Infragistics.Win.Misc.UltraPanel navigationInfoPanel)
		{
			if (navigationInfoPanel != null)
			{
				navigationInfoPanel.ClientArea.Controls.Clear();
			}
		}

		#endregion

		#region Public "virtual" methods

		/// <summary>
		/// Pause, Cancel and Resume are empty hooks for derived steps to override.
		/// </summary>
		public virtual void Pause()
		{
		}

		public virtual void Cancel()
		{
		}

		public virtual void Resume()
		{
		}

		#endregion
		
		#region ShowMessage helpers

		/// <summary>
		/// Returns OK without showing anything when the control is not on a form. The help button
		/// appears only when help info is given and its file exists. Calls from another thread are
		/// marshalled onto the form's thread with Invoke.
		/// </summary>
		protected DialogResult ShowMessage(string caption, string text, MessageBoxIcon icon, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, HelpInfo info = null)
		{
			DialogResult result = DialogResult.OK;

			Form form = this.FindForm();

			if (form != null)
			{
				UltraMessageBoxInfo messageInfo = new UltraMessageBoxInfo();
				messageInfo.Owner = form;
				messageInfo.Caption = caption;
				messageInfo.TextFormatted = text;
				messageInfo.Buttons = buttons;
				messageInfo.DefaultButton = defaultButton;
				messageInfo.Icon = icon;
                messageInfo.ShowHelpButton = info != null && System.IO.File.Exists(info.FilePath) ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
				messageInfo.HelpInfo = info;

                if (form.InvokeRequired) {
                    result = (DialogResult) form.Invoke(new Func<UltraMessageBoxInfo, DialogResult>(UltraMessageBoxManager.Show), messageInfo);
                } else {
				    result = ultraMessageBoxManager.ShowMessageBox(messageInfo);
                }
			}

			return result;
		}

		protected void ShowErrorMessage(string caption, string text, HelpInfo info = null)
		{
			ShowMessage(caption, text, MessageBoxIcon.Error, info: info);
		}

		/// <summary>
		/// A null exception gives a null message. Only a FaultException carrying
		/// PairingValidationError gets localized text, and only for the five listed codes; other
		/// codes keep the exception message. The ref help info is replaced only for an invalid
		/// component version and is otherwise left as the caller passed it.
		/// </summary>
		protected virtual string GetErrorMessage( Exception ex, ref Infragistics.Win.UltraMessageBox.HelpInfo info  )
		{
			string errorMessage = ex?.Message;

			var faultEx = ex as System.ServiceModel.FaultException<PairingValidationError>;
			if (faultEx != null)
			{
				switch (faultEx.Detail.Code)
				{
					case PairingValidationErrorCode.PairingWithOtherSubjectAlreadyEstablished:
						errorMessage = String.Format(StringResources.DWGUICODE_PZ0_11, this.GetDisplayRoleName(faultEx.Detail.RoleTypeName));
						break;
					case PairingValidationErrorCode.MissingClientCertificate:
						errorMessage = String.Format(StringResources.DWGUICODE_PZ0_12, this.GetDisplayRoleName(faultEx.Detail.RoleTypeName));
						break;
                    case PairingValidationErrorCode.PairingAlreadyEstablished:
                        errorMessage = String.Format(StringResources.DWGUICODE_PZ0_10, this.GetDisplayRoleName(faultEx.Detail.RoleTypeName));
                        break;
					case PairingValidationErrorCode.InvalidComponentVersion:
						errorMessage = String.Format(StringResources.DWGUICODE_PZ0_13, this.GetDisplayRoleName(faultEx.Detail.RoleTypeName), faultEx.Detail.ClientVersion, faultEx.Detail.ServiceVersion);
                        info = new HelpInfo(HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetVersionMatchingHelpTopic());
						break;
                    case PairingValidationErrorCode.WrongPairingPassword:
                        errorMessage = String.Format(StringResources.DWGUICODE_PZ0_18, this.GetDisplayRoleName(faultEx.Detail.RoleTypeName));
                        break;
				}
			}

			return errorMessage;
		}

		/// <summary>
		/// Shows an OK/Cancel warning whose body pairs a styled heading with the list of affected
		/// components; the caller acts on the returned button.
		/// </summary>
		protected DialogResult ShowContinueAndRestartServiceMessage( IList<string> affectedComponentNames )
		{
            string localizedComponentList = string.Format( StringResources.DWGUICODE_PZ0_23, this.GetLocalizedComponentList( affectedComponentNames ) );

			var result = this.ShowMessage
                (
                    StringResources.DWGUICODE_PZ0_21, 
                    string.Format( "<span style='font-size:+1;color:#3558BC;'>{0}</span><br/><br/>{1}", StringResources.DWGUICODE_PZ0_22, localizedComponentList ), 
                    MessageBoxIcon.Exclamation, 
                    MessageBoxButtons.OKCancel
                );

			return result;
		}

		#region Message Box Helpers

		/// <summary>
		/// For ["A","B","C"] the first two display names are joined as "A, B" and passed with "C"
		/// to the two-part format. A single name returns just its display name, and a null or empty
		/// list returns null, which string.Format inserts as empty text.
		/// </summary>
		private string GetLocalizedComponentList( IList<string> affectedComponentNames )
		{
			string result = null;

			if ( affectedComponentNames != null && affectedComponentNames.Count > 0 )
			{
				if ( affectedComponentNames.Count > 1 )
				{
					string listedComponentNames = string.Join
                        (
                            ", ",
                            ( from componentName in affectedComponentNames.Take( affectedComponentNames.Count - 1 ) select this.GetDisplayRoleName( componentName ) )
                        );

                    result = string.Format( StringResources.DWGUICODE_PZ0_24, listedComponentNames, this.GetDisplayRoleName( affectedComponentNames.Last( ) ) );
				}
				else
				{
					result = this.GetDisplayRoleName( affectedComponentNames.First( ) );
				}
			}

			return result;
		}

		/// <summary>
		/// Maps the three known component type names to localized display names and returns any
		/// other value unchanged, including null.
		/// </summary>
		protected string GetDisplayRoleName( string roleTypeName )
		{
			string result = CommonConstants.OtiProxyTypeName.Equals( roleTypeName ) 
                ? StringResources.DWGUICODE_RN0_6 
                : CommonConstants.MobileGateWayTypeName.Equals( roleTypeName ) 
                            ? StringResources.DWGUICODE_RN0_7 
                            : CommonConstants.CentralServerTypeName.Equals( roleTypeName ) 
                                        ? StringResources.DWGUICODE_RN0_5 
                                        : roleTypeName;

			return result;
		}

		#endregion

		#endregion
		
		#endregion
		
		#region Properties

		/// <summary>
		/// By default all four buttons are enabled; steps override this to turn some off.
		/// </summary>
		virtual public ConfigurationWizardButton EnabledButtons { get { return ConfigurationWizardButton.Back | ConfigurationWizardButton.Next | ConfigurationWizardButton.Cancel | ConfigurationWizardButton.Finish; } }
		protected string HeaderText { get { return labelHeader.Text; } set { labelHeader.Text = value; } }
		/// <summary>
		/// Read from a static on the main form, so it is only usable once that has been set.
		/// </summary>
		protected IConfigurationWizardController ConfigurationWizarController { get { return ConfigurationWizardMainForm.ConfigurationWizardController; } }
		protected ISWLogger Logger { get; private set; }

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Disposes designer components, then the control itself.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// panelContent fills the space left after the top-docked header panel and separator line;
		/// its link label starts with empty text and is filled in
		/// OnGetNavigationInfoPanelContentControl.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelTop = new System.Windows.Forms.Panel();
			this.telneLorPictureBox = new System.Windows.Forms.PictureBox();
			this.labelHeader = new System.Windows.Forms.Label();
			this.labelHorizontalLine = new System.Windows.Forms.Label();
			this.panelContent = new System.Windows.Forms.Panel();
			this.linkLabelNavigationPanelLink = new System.Windows.Forms.LinkLabel();
			this.panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.telneLorPictureBox)).BeginInit();
			this.panelContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.BackColor = System.Drawing.Color.White;
			this.panelTop.Controls.Add(this.telneLorPictureBox);
			this.panelTop.Controls.Add(this.labelHeader);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(900, 64);
			this.panelTop.TabIndex = 0;
			// 
			// telneLorPictureBox
			// 
			this.telneLorPictureBox.Dock = System.Windows.Forms.DockStyle.Right;
			this.telneLorPictureBox.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.logo;
			this.telneLorPictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.telneLorPictureBox.Location = new System.Drawing.Point(737, 0);
			this.telneLorPictureBox.Name = "telneLorPictureBox";
			this.telneLorPictureBox.Size = new System.Drawing.Size(163, 64);
			this.telneLorPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.telneLorPictureBox.TabIndex = 7;
			this.telneLorPictureBox.TabStop = false;
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.labelHeader.ForeColor = System.Drawing.Color.DarkBlue;
			this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelHeader.Location = new System.Drawing.Point(21, 22);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(258, 21);
			this.labelHeader.TabIndex = 6;
			this.labelHeader.Text = "Configuration Wizard Step Title";
			// 
			// labelHorizontalLine
			// 
			this.labelHorizontalLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelHorizontalLine.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelHorizontalLine.Location = new System.Drawing.Point(0, 64);
			this.labelHorizontalLine.Name = "labelHorizontalLine";
			this.labelHorizontalLine.Size = new System.Drawing.Size(900, 2);
			this.labelHorizontalLine.TabIndex = 1;
			// 
			// panelContent
			// 
			this.panelContent.BackColor = System.Drawing.Color.White;
			this.panelContent.Controls.Add(this.linkLabelNavigationPanelLink);
			this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelContent.Location = new System.Drawing.Point(0, 66);
			this.panelContent.Name = "panelContent";
			this.panelContent.Size = new System.Drawing.Size(900, 474);
			this.panelContent.TabIndex = 2;
			// 
			// linkLabelNavigationPanelLink
			// 
			this.linkLabelNavigationPanelLink.AutoSize = true;
			this.linkLabelNavigationPanelLink.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.linkLabelNavigationPanelLink.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelNavigationPanelLink.LinkColor = System.Drawing.Color.Blue;
			this.linkLabelNavigationPanelLink.Location = new System.Drawing.Point(23, 433);
			this.linkLabelNavigationPanelLink.Name = "linkLabelNavigationPanelLink";
			this.linkLabelNavigationPanelLink.Size = new System.Drawing.Size(0, 14);
			this.linkLabelNavigationPanelLink.TabIndex = 17;
			this.linkLabelNavigationPanelLink.Tag = "http:\\\\www.vendor-site.example";
			this.linkLabelNavigationPanelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
			// 
			// BaseStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelContent);
			this.Controls.Add(this.labelHorizontalLine);
			this.Controls.Add(this.panelTop);
			this.Name = "BaseStep";
			this.Size = new System.Drawing.Size(900, 540);
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.telneLorPictureBox)).EndInit();
			this.panelContent.ResumeLayout(false);
			this.panelContent.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}

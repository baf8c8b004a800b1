/*
 * Shows a fixed dialog that lists installed licenses as rich text. The constructor stores the
 * license array and the product info, builds the controls, and then calls InitLicenseDetails,
 * which needs the licenseDetails control to exist and also sets _licenseName for the window title.
 * With no array, it shows a fixed product-name block. Otherwise licenses that share an activation
 * key are merged and their seat counts summed. DispayLicenses then writes the total and each
 * merged entry through AddTextValue and AddTextDetail. Any exception while rendering is logged and
 * the fixed block is shown instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ValteMex.Logging;
using ValteMex.Licensing.Framework;
using ValteMex.TelneLor.Licensor.Properties;

namespace ValteMex.TelneLor.Licensor
{
    public partial class MainForm : Form
    {
        private IProductLicense[] _lic;
        private LicenseInfo _licInfo;
        private string _licenseName;
        private static readonly Log _log = new Log();

        public MainForm(LicenseInfo licInfo, IProductLicense[] lic)
        {
            this._lic = lic;
            _licInfo = licInfo;

            InitializeComponent();

            InitLicenseDetails();
            TopMost = true;
            
            // _licenseName is still null here if the array was null or empty, or if rendering
            // failed before any license was read.
            Text = _licenseName;

            // Making the label a child of the logo lets its transparent background show the image.
            // Left then becomes relative to the logo, so logo.Left is subtracted: with logo.Left
            // 12 and a label Left of 40, the label moves to 28 inside the logo.
            logoTitle.Parent = logo;
            logoTitle.Left = logo.Left * -1 + logoTitle.Left;
        }

        private void logoborder_Paint(object sender, PaintEventArgs e)
        {
            // Only the top and bottom edges get the etched line.
            ControlPaint.DrawBorder3D(e.Graphics, logoborder.ClientRectangle, Border3DStyle.Etched, Border3DSide.Top | Border3DSide.Bottom);
        }

        private void logoborder_Resize(object sender, EventArgs e)
        {
            // Forces a full repaint so the etched lines follow the new size.
            logoborder.Invalidate();
        }

        #region InitLicenseDetails

        protected void InitLicenseDetails()
        {
            try
            {
                // Opens the RTF document and declares a color table whose entry 1 is red.
                StringBuilder s = new StringBuilder(@"{\rtf1 {\colortbl;\red255\green0\blue0;}");
                if (_lic == null)
                {
                    this.AddTextValue(s, _licInfo.ProductName, null);
                    this.AddTextValue(s, null, null);
                    this.AddTextValue(s, Resources.DWGUICODE_LK0_4, Resources.DWGUICODE_LK0_6);
                    this.AddTextValue(s, null, string.Format("\t{0}", Resources.DWGUICODE_LK0_5));
                }
                else
                {
                    // The total counts every license, including entries that merge later.
                    ulong totalLicensesAmount = 0;
                    List<LicInfoMerged> licinfoMergedColl = new List<LicInfoMerged>();
                    foreach (IProductLicense license in _lic)
                    {
                        ulong licenseAmount = 0;
                        LicenseFeature countFeature = null;

                        // A failed feature lookup counts the same as a missing feature: that
                        // license contributes 0 seats.
                        try
                        {
                            countFeature = license.GetFeature(this._licInfo.CountFeatureName);
                        }
                        catch (Exception)
                        {
                            countFeature = null;
                        }

                        if (countFeature != null)
                        {
                            licenseAmount = countFeature.MaxValue;
                        }
                        totalLicensesAmount += licenseAmount;
                        // The search compares activation keys by ordinal equality, so two null
                        // keys also match and merge.
                        int indx = -1;
                        //now make sure that we did not have same license before
                        for (int i = 0; i < licinfoMergedColl.Count; i++)
                        {
                            if (licinfoMergedColl[i].ActivationKey == license.ActivationKey)
                            {
                                indx = i;
                                break;
                            }
                        }
                        if (indx != -1)
                        {
                            licinfoMergedColl[indx].LicenseAmount += licenseAmount;
                        }
                        else
                        {
                            LicInfoMerged licInfoMerged = new LicInfoMerged();
                            // The lazy group takes everything before the first run of digits, so
                            // "Seats10" becomes "Seats". A name without digits does not match and
                            // is kept whole. Only the first license with a given key sets the
                            // name.
                            Regex rgx = new Regex(@"(.*?)\d+", RegexOptions.Compiled);
                            Match match = rgx.Match(license.DisplayName);
                            licInfoMerged.DisplayName = match.Success ? match.Groups[1].Value : license.DisplayName;
                            // This is overwritten for each new key, so the title shows the
                            // stripped name of the last distinct license.
                            _licenseName = licInfoMerged.DisplayName;
                            licInfoMerged.LicenseType = license.LicenseType;
                            licInfoMerged.ActivationKey = license.ActivationKey;
                            licInfoMerged.CustomerId = license.CustomerId;
                            licInfoMerged.ExpirationDaysLeft = license.ExpirationDaysLeft;
                            licInfoMerged.LicenseAmount = licenseAmount;
                            licinfoMergedColl.Add(licInfoMerged);
                        }
                        
                    }
                    //now loop thru all collected items and append the license amounts to the display names
                    foreach (LicInfoMerged licInfoMerge in licinfoMergedColl)
                    {
                        // For example, "Seats" with a summed amount of 15 becomes "Seats15", with
                        // no separator. Entries whose type is None keep the stripped name.
                        if (licInfoMerge.LicenseType != LicenseType.None)
                        {
                            licInfoMerge.DisplayName = string.Concat(licInfoMerge.DisplayName, licInfoMerge.LicenseAmount);
                        }
                    }
                    DispayLicenses(s, totalLicensesAmount, licinfoMergedColl);
               }
               
                // Closes the group opened by "{\rtf1".
                s.Append(@"}");
                licenseDetails.Rtf = s.ToString();
            }
            catch (Exception ex)
            {
                // Any partial output is thrown away, and a new document is built with the same
                // text as the no-license case.
                _log.Error(@"Exception occured while rendering license information data.", ex);
                StringBuilder s = new StringBuilder(@"{\rtf1 {\colortbl;\red255\green0\blue0;} \b0");
                this.AddTextValue(s, _licInfo.ProductName, null);
                this.AddTextValue(s, null, null);
                this.AddTextValue(s, Resources.DWGUICODE_LK0_4, Resources.DWGUICODE_LK0_6);
                this.AddTextValue(s, null, string.Format("\t{0}", Resources.DWGUICODE_LK0_5));
                licenseDetails.Rtf = s.ToString();
            }
        }

        /// <summary>
        /// Holds one row per distinct activation key. LicenseAmount is the sum over every license
        /// that shares the key.
        /// </summary>
        private class LicInfoMerged
        {
            public String DisplayName;
            public LicenseType LicenseType;
            public String ActivationKey;
            public String CustomerId;
            public Int32 ExpirationDaysLeft;
            public UInt64 LicenseAmount; 
        }


        /// <summary>
        /// Writes the total line and a blank line, then a detail block for each entry. Activation
        /// key and customer id appear only when non-empty, and days left appear only for types that
        /// LicenseHelper does not treat as commercial. The amount line always appears, and each
        /// block ends with a blank line.
        /// </summary>
        private void DispayLicenses(StringBuilder sb, ulong totalLicAmount, List<LicInfoMerged> mergedLicenses)
        {
            this.AddTextValue(sb, Resources.DWGUICODE_LK0_7, totalLicAmount.ToString());
            this.AddTextValue(sb, null, null);

            foreach (LicInfoMerged license in mergedLicenses)
            {
                this.AddTextDetail(sb, license.DisplayName, null);
                this.AddTextDetail(sb, Resources.DWGUICODE_LK0_4, license.LicenseType.ToString());
                if (!String.IsNullOrEmpty(license.ActivationKey))
                {
                    AddTextDetail(sb, Resources.DWGUICODE_LK0_10, license.ActivationKey);
                }
                if (!String.IsNullOrEmpty(license.CustomerId))
                {
                    AddTextDetail(sb, Resources.DWGUICODE_LK0_9, license.CustomerId);
                }

                if (!LicenseHelper.IsLicenseCommercial(license.LicenseType))
                {
                    this.AddTextDetail(sb, Resources.DWGUICODE_LK0_8, license.ExpirationDaysLeft.ToString());
                }
                AddTextDetail(sb, Resources.DWGUICODE_LK0_1, license.LicenseAmount.ToString() );
                this.AddTextValue(sb, null, null);
            }
        }

        /// <summary>
        /// For example, ("Total", "5") appends "\b Total\b0 ", a tab and "5", then " \par". With
        /// both arguments null or empty, only " \par" is written, which gives a blank line.
        /// </summary>
        protected void AddTextValue(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(name))
            {
                sb.AppendFormat(@"\b {0}\b0 ", name);
            }

            if (!string.IsNullOrEmpty(value))
            {
                sb.AppendFormat("\t{0}", value);
            }

            sb.Append(@" \par");
        }

        protected void AddTextDetail(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The spaces after \b fall inside the bold run and push detail labels to the right
                // of the lines written by AddTextValue.
                sb.AppendFormat(@"\b          {0}\b0 ", name);
            }

            if (!string.IsNullOrEmpty(value))
            {
                sb.AppendFormat("\t{0}", value);
            }

            sb.Append(@" \par");
        }

        #endregion

        private void close_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

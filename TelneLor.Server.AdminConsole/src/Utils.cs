/*
 * Static helpers for the admin console: checking the signed-in user's administrator flag, joining
 * and formatting text for display, opening a URL, reading a property name from a lambda, and
 * showing message boxes under the shared application caption. A nested draw filter suppresses
 * focus rectangles. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Windows.Forms;
using Csla;
using Infragistics.Win;
using Infragistics.Win.Misc;

using TelneLor.Server.BusinessObjects;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using Infragistics.Win.UltraWinToolbars;
using TelneLor.Server.AdminConsole.Properties;

namespace TelneLor.Server.AdminConsole
{
   public static partial class Utils
   {
      /// <summary>
      /// Casts the current CSLA identity to ServerIdentity, so an identity of any other type throws
      /// InvalidCastException.
      /// </summary>
      public static bool IsAdminMode => ((ServerIdentity)Csla.ApplicationContext.User.Identity).IsAdministrator;

      public static string CombineMessages(IEnumerable<string> messages)
      {
         var filtered = messages.Where(testee => !string.IsNullOrEmpty(testee));
         // Null and empty entries are dropped and the rest are separated by one blank line.
         var result = string.Join($"{Environment.NewLine}{Environment.NewLine}", filtered);

         return result;
      }

      public static string CombineMessages(params string[] messages)
      {
         // The cast selects the IEnumerable overload; without it, the array would bind to this
         // params overload again and recurse.
         return CombineMessages((IEnumerable<string>)messages);
      }

      public static string FormatTransmissionValue(long transmission, bool showFullPrecision)
      {
         string[] units = Resources.DWGUICODE_OK0_97.Split(',');
         int unitIndex;

         // The sign is dropped, so a negative count prints like its absolute value.
         decimal transmission2 = Math.Abs(transmission);

         decimal preventOverflow = transmission2;

         // 1000 - instead of 1024 is chosen because for customer's sake we use decimal units ( SI ) instead of binary units. E.g. for kilo (1 000 instead of 1024)
         for (unitIndex = 0; Math.Truncate(transmission2 / 1000) > 0 && unitIndex < units.Length; transmission2 /= 1000, unitIndex++)
         {
            // Each pass divides by 1000 and moves to the next name in the comma-separated unit
            // list. For example, 1,536,000 loops twice, leaving 1.536 at index 2, which prints as
            // 1.5, or as 1.536 at full precision.
            preventOverflow = transmission2 / 1000;
         }

         string formatString = "{0:0} {1}";
         if (unitIndex != 0)
         {
            if (showFullPrecision)
            {
               formatString = "{0:0.000} {1}";
            }
            else
            {
               formatString = "{0:0.0} {1}";
            }
         }

         string value = string.Format(formatString, preventOverflow, units[unitIndex]);
         return value;
      }

      public static string FormatTimeDuration(TimeSpan duration)
      {
         // Only the largest non-zero part is shown: 1 day 5 hours gives just the day count, 0
         // gives "0" with the minutes text used for counts other than 1, and seconds never appear.
         if (duration.Days > 0)
         {
            return string.Format("{0} {1}", duration.Days, (duration.Days == 1 ? Resources.DWGUICODE_PN0_21 : Resources.DWGUICODE_PN0_22));
         }
         if (duration.Hours > 0)
         {
            return string.Format("{0} {1}", duration.Hours, (duration.Hours == 1 ? Resources.DWGUICODE_PN0_19 : Resources.DWGUICODE_PN0_20));
         }
         return string.Format("{0} {1}", duration.Minutes, (duration.Minutes == 1 ? Resources.DWGUICODE_PN0_17 : Resources.DWGUICODE_PN0_18));
      }

      public static void OpenUrlInBrowser(string URL)
      {
         try
         {
            // Any failure from Process.Start is shown as a warning containing the URL and the
            // exception message instead of propagating.
            Process.Start(URL);
         }
         catch (Exception exception)
         {
            string message = string.Format(Resources.DWGUICODE_OK0_29, URL, Environment.NewLine, exception.Message);
            Utils.ShowAppWarningMessage(message);
         }
      }

      public static string GetPropertyStringName<T>(Expression<Func<T, object>> property)
      {
         var body = property.Body as MemberExpression;
         if (body == null)
         {
            // A value-type property is boxed to object, which wraps the member access in a Convert
            // node; unwrapping that node yields the member.
            var ubody = property.Body as UnaryExpression;
            body = ubody.Operand as MemberExpression;
         }
         return body.Member.Name;
      }

      public static void ShowAppWarningMessage(string messageText)
      {
         ShowWarningMessage(messageText, Resources.DWGUICODE_OK0_10);
      }

      public static void ShowAppErrorMessage(string messageText)
      {
         ShowErrorMessage(messageText, Resources.DWGUICODE_OK0_10);
      }

      public static void ShowWarningMessage(string messageText, string caption)
      {
         ShowMessageBox(messageText, caption, MessageBoxIcon.Warning);
      }
      public static void ShowErrorMessage(string messageText, string caption)
      {
         ShowMessageBox(messageText, caption, MessageBoxIcon.Error);
      }

      private static void ShowMessageBox(string messageText, string caption, MessageBoxIcon icon)
      {
         MessageBox.Show(messageText, caption, MessageBoxButtons.OK, icon);
      }

      public static void ShowMessageBox(string messageText, MessageBoxIcon messageIcon, Action messageHandler = null)
      {
         if (messageHandler != null)
         {
            // The handler runs before the box appears, not after the user dismisses it.
            messageHandler();
         }
         MessageBox.Show(messageText, Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, messageIcon);
      }

      /// <summary>
      /// Draw filter that asks only for the focus-drawing phase and reports it as handled, so the
      /// control paints no focus rectangle.
      /// </summary>
      internal class NoFocusRect : IUIElementDrawFilter
      {
         public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
         {
            return true;
         }

         public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
         {
            return DrawPhase.BeforeDrawFocus;
         }
      }
   } 
}

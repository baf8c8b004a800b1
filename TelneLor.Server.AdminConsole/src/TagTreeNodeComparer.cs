/*
 * Orders Infragistics tree nodes by an integer read from each node's Tag. A logger supplied at
 * construction records any tag that cannot be converted.
 */
using System;
using System.Collections;
using Infragistics.Win.UltraWinTree;

using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole
{
   class TagTreeNodeComparer : IComparer
   {
      private ISWLogger logger;

      public TagTreeNodeComparer(ISWLogger logger)
      {
         this.logger = logger;
      }

      public int Compare(object x, object y)
      {
         int numberX = ReadOrderNumber((UltraTreeNode)x);
         int numberY = ReadOrderNumber((UltraTreeNode)y);

         return numberX.CompareTo(numberY);
      }

      private int ReadOrderNumber(UltraTreeNode node)
      {
         int result = int.MinValue;

         if (node != null)
         {
            try
            {
               // Convert.ToInt32 turns a null Tag into 0 and "3" into 3; a non-numeric tag is
               // logged and leaves int.MinValue, so that node sorts first, as a null node does.
               result = Convert.ToInt32(node.Tag);
            }
            catch (Exception)
            {
               string message = string.Format("Wrong Tag set for the '{0}' tree node", node.FullPath);
               logger.Error(message);
            }
         }

         return result;
      }
   }
}

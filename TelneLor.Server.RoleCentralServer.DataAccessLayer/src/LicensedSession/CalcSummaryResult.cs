/*
 * Holds the summary output as two maps from type code to count. The data layer fills them in
 * place, and a type with no matching rows gets no key.
 */
using System.Collections.Generic;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession
{
   public class CalcSummaryResult
   {
      public IDictionary<int, int> SessionsCountPerConsoleType { get { return sessionsCountPerConsoleType; } }
      private readonly IDictionary<int, int> sessionsCountPerConsoleType = new Dictionary<int, int>();

      public IDictionary<int, int> UsersCountPerLicenseType { get { return usersCountPerLicenseType; } }
      private readonly IDictionary<int, int> usersCountPerLicenseType = new Dictionary<int, int>();
   }
}

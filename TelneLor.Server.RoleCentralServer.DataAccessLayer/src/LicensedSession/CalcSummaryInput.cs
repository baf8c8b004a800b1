/*
 * Holds the two filter sets for the session summary, one of license types and one of console
 * types. Each filter is created once, can only be read from outside, and always yields a non-null
 * sequence, so the query builders can enumerate it without a null check.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession
{
   public class CalcSummaryInput
   {
      public class UsersCountPerLicenseTypeCriteria
      {
         public IEnumerable<int> LicenseTypesOfInterest
         {
            get { return licenseTypesOfInterest; }
            set
            {
               // Null is stored as an empty sequence; an empty set later becomes a single
               // int.MinValue placeholder in the summary query.
               licenseTypesOfInterest = value ?? Enumerable.Empty<int>();
            }
         }
         private IEnumerable<int> licenseTypesOfInterest = Enumerable.Empty<int>();
      }

      public class SessionsCountPerConsoleTypeCriteria
      {
         public IEnumerable<int> ConsoleTypesOfInterest
         {
            get { return consoleTypesOfInterest; }
            set
            {
               // Same null-to-empty rule as the license type list.
               consoleTypesOfInterest = value ?? Enumerable.Empty<int>();
            }
         }
         private IEnumerable<int> consoleTypesOfInterest = Enumerable.Empty<int>();
      }

      public UsersCountPerLicenseTypeCriteria UsersCountPerLicenseTypeFilter { get { return usersCountPerLicenseTypeFilter; } }
      private readonly UsersCountPerLicenseTypeCriteria usersCountPerLicenseTypeFilter = new UsersCountPerLicenseTypeCriteria();

      public SessionsCountPerConsoleTypeCriteria SessionsCountPerConsoleTypeFilter { get { return sessionsCountPerConsoleTypeFilter; } }
      private readonly SessionsCountPerConsoleTypeCriteria sessionsCountPerConsoleTypeFilter = new SessionsCountPerConsoleTypeCriteria();
   }
}

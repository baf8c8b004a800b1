using System;

namespace TelneLor.Server.AdminConsole.RoleCentralServer.Licensing
{
   /// <summary>
   /// Byte-sized flags; composite members group the bits that one decision checks together.
   /// </summary>
   [Flags]
   enum LicenseStatusMask : byte
   {
      None                  = 0b00000000,  // 0x00, 0d000
      
      LicenseNotFound       = 0b00000001,  // 0x01, 1d001
      UsersCountInLimit     = 0b00000010,  // 0x02, 2d002
      UsersCountAtMaximum   = 0b00000100,  // 0x04, 4d004
      UsersCountExceeded    = 0b00001000,  // 0x08, 8d008
      
      /// <summary>
      /// Set when no licence exists or no user seat is left (at or over the maximum).
      /// </summary>
      CannotAddUser         = LicenseNotFound | UsersCountAtMaximum | UsersCountExceeded,        // 0x0D, 13d013
      Invalid               = LicenseNotFound | UsersCountExceeded,                              // 0x09, 9d009
      /// <summary>
      /// Same bits as Invalid, so the two names are equal values and interchangeable.
      /// </summary>
      CannotConnectFromConsole = LicenseNotFound | UsersCountExceeded,                           // 0x09, 9d009
      CanAddUser            = UsersCountInLimit,                                                 // 0x02, 2d002
      
      /// <summary>
      /// All eight bits set, matching any status.
      /// </summary>
      Any                   = 0b11111111,  // 0xFF, 255d255
   }
}

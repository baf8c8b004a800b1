using System;

namespace TelneLor.Server.AdminConsole.RoleCentralServer.Licensing
{
   /// <summary>
   /// Flags naming which licence kinds are violated; Both combines the two bits.
   /// </summary>
   [Flags]
   enum LicenseViolationDetails
   {
      None                  = 0b00000000,  // 0x00, 0d000
      Drs                   = 0b00000001,  // 0x01, 1d001
      Mrc                   = 0b00000100,  // 0x04, 4d004
      Both                  = Drs | Mrc,   // 0x05, 5d005
   }
}

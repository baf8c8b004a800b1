/*
 * Byte-backed license kinds with explicit values that skip 2 and 5; keep each existing number when
 * adding members.
 */
namespace TelneLor.Server.Common.Licensing
{
    public enum LicenseType : byte
    {
        Evaluation = 0,
        EvalExtension = 1,
        FreeTool = 3,
        Commercial = 4,
        Beta = 6,
        VolumeCommercial = 7,
        MSP = 8
    }
}

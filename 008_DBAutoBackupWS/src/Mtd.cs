/*
 * Declares an empty public class, Mtd, with no members.
 */
namespace DBAutoBackupWS
{
    public class Mtd
    {
    }
}

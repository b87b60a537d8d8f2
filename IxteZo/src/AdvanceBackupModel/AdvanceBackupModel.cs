/*
 * The class body is empty; it only declares IAdvanceBackupModel as its interface.
 */
namespace IxteZo.AdvanceBackupModel
{
    class AdvanceBackupModel : IAdvanceBackupModel
    {
    }
}

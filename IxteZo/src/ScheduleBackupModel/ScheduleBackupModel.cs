/*
 * The class body is empty; it only declares IScheduleBackupModel as its interface.
 */
namespace IxteZo.ScheduleBackupModel
{
    class ScheduleBackupModel : IScheduleBackupModel
    {
    }
}

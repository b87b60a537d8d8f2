/*
 * The class body is empty; it only declares ISyncModel as its interface.
 */
namespace IxteZo.SyncModel
{
    class SyncModel : ISyncModel
    {
    }
}

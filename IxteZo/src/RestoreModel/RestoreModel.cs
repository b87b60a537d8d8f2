/*
 * The class body is empty; it only declares IRestoreModel as its interface.
 */
namespace IxteZo.RestoreModel
{
    internal class RestoreModel : IRestoreModel
    {
    }
}

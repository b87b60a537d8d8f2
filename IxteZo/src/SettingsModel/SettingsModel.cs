/*
 * The class body is empty; it only declares ISettingsModel as its interface.
 */
namespace IxteZo.SettingsModel
{
    class SettingsModel : ISettingsModel
    {
    }
}

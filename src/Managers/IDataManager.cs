/*
 * Hooks for an update cycle split into start, data and UI stages.
 */
namespace SelroTia.Managers
{
    interface IDataManager
    {
        void OnUpdateStart();
        void OnUpdateData();
        void OnUpdateUI();
    }
}

/*
 * Serializable pair of a numeric user ID and password.
 */
namespace SelroTia.Data
{
    [System.Serializable]
    class UserData
    {
        public uint id;					// User ID
        public string passwd;			// Password
    }
}

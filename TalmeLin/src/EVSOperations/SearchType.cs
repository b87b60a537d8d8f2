/*
 * Lists search sources; Server is an alias with the same value as Account.
 */
namespace TalmeLin.EVSOperations
{
    internal enum SearchType
    {
        Account = 0,
        Local = 1,
        Trash = 2,
        Server = Account
    }
}

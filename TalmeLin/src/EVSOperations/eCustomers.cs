namespace TalmeLin.EVSOperations
{
    /// <summary>Customer kinds whose quota limit is not enforced by the GUI.</summary>
    public enum eCustomers
    {
        Basic
    }
}

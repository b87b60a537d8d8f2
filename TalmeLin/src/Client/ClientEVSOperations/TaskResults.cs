/*
 * Holds the outcome of a threaded client operation: whether it ran, plus any error text.
 */
namespace Client.ClientEVSOperations
{
    public struct TaskResults
    {
        public bool isExecuted;
        public string errors;
    }
}

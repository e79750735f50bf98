namespace Encore.Utilities
{
    // A thread safe dictionary; all of its work is done by the framework's concurrent dictionary
    public class ConcurrentDictionary<TKey, TValue> : System.Collections.Concurrent.ConcurrentDictionary<TKey, TValue>
    {
    }
}

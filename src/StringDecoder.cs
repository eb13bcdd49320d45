internal static partial class StringDecoder
{
    /// <summary>
    /// Returns text for an integer id, serving repeat requests from a dictionary and otherwise
    /// calling Decode. The whole lookup runs under a lock on that dictionary, which the finally
    /// block releases even when an exception is thrown.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<int, string> cache = new System.Collections.Generic.Dictionary<int, string>();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        string value;
        System.Threading.Monitor.Enter(cache);
        try
        {
            if (cache.TryGetValue(id, out value))
                return value;
            return Decode(id, true);
        }
        finally
        {
            System.Threading.Monitor.Exit(cache);
        }
    }
}

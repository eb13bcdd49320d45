// Stand-in for the decoder of the program's hidden strings. The hidden texts are not decoded here:
// every id gives an empty string.
internal static partial class StringDecoder
{
    private static string Decode(int id, bool store)
    {
        if (store)
        {
            cache[id] = string.Empty;
        }

        return string.Empty;
    }
}

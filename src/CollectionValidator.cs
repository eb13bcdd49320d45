/// <summary>
/// Returns true only for a non-null collection whose Count is above zero.
/// </summary>
public sealed class CollectionValidator
{
    // 一覧が null でなく、項目を持つか
    public static bool HasItems(System.Collections.ICollection list)
    {
        return list != null && list.Count > 0;
    }
}

/// <summary>
/// Joins the segments with "/" and adds no separator checks, so Combine("a", "b.txt") gives
/// "a/b.txt".
/// </summary>
public static class PathUtility
{
    public static string Combine(params string[] paths)
    {
        string result = paths[0];
        for (int i = 1; i < paths.Length; i++)
        {
            result += "/" + paths[i];
        }
        return result;
    }
}

/// <summary>
/// One row of a ranking board as the server sends it.
/// </summary>
public class RankUserInfo
{
    public string name { get; set; }
    public int rank { get; set; }
    /// <summary>
    /// Milliseconds.
    /// </summary>
    public long lapTime { get; set; }
    /// <summary>
    /// The player's icon index (see SimpleUserInfo.iconIndex).
    /// </summary>
    public int emblem { get; set; }
}

/// <summary>
/// Score-update response carrying a single int rank value.
/// </summary>
public class RankUpdateRecvPacket : RecvPacket {
	public RankUpdateRecvPacket() : base() { }
	public int rank { get; set; }
}

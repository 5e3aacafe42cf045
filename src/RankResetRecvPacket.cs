/// <summary>
/// Response with no fields; its seq argument is not passed to the base constructor.
/// </summary>
public class RankResetRecvPacket : RecvPacket
{
	public RankResetRecvPacket (int seq) : base()
	{
	}
}

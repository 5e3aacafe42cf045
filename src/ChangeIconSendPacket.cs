/// <summary>
/// Request carrying a new emblem number, built with a seq value.
/// </summary>
public class ChangeIconSendPacket : SendPacket {
	public ChangeIconSendPacket(int seq) : base(seq) { }
	public int emblem { get; set; }
}

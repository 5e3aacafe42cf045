/// <summary>
/// Request carrying a new name string, built with a seq value.
/// </summary>
public class ChangeNameSendPacket : SendPacket {
	public ChangeNameSendPacket(int seq) : base(seq) { }
	public string name { get; set; }
}

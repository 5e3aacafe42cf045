/*
 * 지역 전체 초기화
 * */
public class RankResetSendPacket : SendPacket {
	public RankResetSendPacket(int seq) : base(seq) { }
	/// <summary>
	/// Country code of the region whose ranking data is cleared as a whole.
	/// </summary>
	public string countryCode { get; set; }
}

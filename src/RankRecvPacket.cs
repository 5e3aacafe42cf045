/*
 * Ranking response with the player's own entry and a ranked list.
 */
using System.Collections.Generic;

public class RankRecvPacket : RecvPacket {
	public RankRecvPacket() : base() { }
	public RankUserInfo myInfo { get; set; }
	public List<RankUserInfo> rankingList { get; set; }
}

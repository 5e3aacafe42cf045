/*
 * Init response holding the player's info and stage list, both created non-null up front.
 */
using System.Collections.Generic;

public class InitRecvPacket : RecvPacket {
	public InitRecvPacket() : base() {
		me = new SimpleUserInfo();
		stage_list = new List<StageInfo>();
	}
	
	public SimpleUserInfo me { get; set; }
	public List<StageInfo> stage_list { get; set; }
}

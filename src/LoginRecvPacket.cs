/*
 * Login response carrying an id string and a list of int rank values.
 */
using System.Collections.Generic;

public class LoginRecvPacket : RecvPacket {
	public LoginRecvPacket() : base() { }
	public string id { get; set; }
	public List<int> rank { get; set; }
}

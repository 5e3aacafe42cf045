/*
 * Defines the JSON packet shapes exchanged with the server. Serialize writes every public property
 * of the runtime type, so the body includes subclass fields, the isLocal flag, and the sequence
 * and identity fields set by the SendPacket constructor. Receive packets default their error code
 * to OK. Initialize is a hook that deserialization calls after filling a packet.
 */
using System;

using Newtonsoft.Json;
using UnityEngine;

public class Packet
{
    public Packet()
    {
        
    }
    
    public string Serialize()
    {
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Returns itself; subclasses may override it to finish setup after JSON fills the properties.
    /// </summary>
    public virtual Packet Initialize()
    {
        return this;
    }
}

public class SendPacket : Packet
{
    public bool isLocal { get; set; }
    public string id { get; set; }
    public int blockseq{get; set;}
    public string client_os {get; set;}
    
    public SendPacket (int seq): base()
    {
        // Reads the player id from Me.instance at construction, so a packet built before the id is
        // known carries whatever value it held then.
        this.id = Me.instance.id;
        this.blockseq = seq;
        this.client_os = Defines.GetPlatform();
    }
}

public class RecvPacket : Packet
{
    public string errorCode {get; set;}
    public RecvPacket() : base()
    {
        this.errorCode = PacketPackage.ErrorCode.OK;
    }
}

public class LoginSendPacket : SendPacket
{
    public string uuid { get; set; }
    public string countryCode { get; set; }
    public string name { get; set; }
    public int emblem { get; set; }
    
    public LoginSendPacket( int seq) : base (seq)
    {

    }
}

public class InitSendPacket : SendPacket
{
    public long login_time {get; set;}
    public Int64 timezone_offset {get; set;}

    public InitSendPacket( int seq) : base (seq)
    {

    }
}

public class RankSendPacket : SendPacket
{
    public string level { get; set; }
    public int start { get; set; }
    public int end { get; set; }
    public string countryCode { get; set; }

    public RankSendPacket( int seq) : base (seq)
    {

    }
}

public class RankUpdateSendPacket : SendPacket
{
    public string level { get; set; }
    public string countryCode { get; set; }
    public long lapTime { get; set; }
    public long emblem { get; set; }

    public RankUpdateSendPacket( int seq) : base (seq)
    {

    }
}



public class RegisterSendPacket : SendPacket
{
    public string unique_id { get; set; }
    
    public RegisterSendPacket( int seq) : base (seq)
    {

    }
}




public class ResultSendPacket : SendPacket
{
    public ResultSendPacket( int seq) : base (seq)
    {

    }
}

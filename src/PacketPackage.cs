/*
 * Carries one request through its round trip: the protocol uri, the packet to send, the parsed
 * reply, the callback, and the send and receive times. LoadRecvPacket picks the reply type from
 * the uri, deserializes the JSON and runs the packet's Initialize hook before storing and
 * returning it.
 */
using UnityEngine;

using Newtonsoft.Json;

public class PacketPackage
{
    public long sentTime { get; set; }
    public long receivedTime { get; set; }

    public PacketPackage(string uri, OnRecvCallback callback = null)
    {
        this.uri = uri;
        this.callback = callback;
    }

    public string uri { get; set; }
    public OnRecvCallback callback { get; set; }
    public SendPacket sendPacket {get; set;}
    public RecvPacket recvPacket {get; set;}
    
    public delegate void OnRecvCallback(string error, PacketPackage packetPackage);
    
    public class ErrorCode
    {
        public const string OK = "OK";
        public const string SERVER_UNKNOWN_ERROR = "SERVER_UNKNOWN_ERROR";
        /// <summary>
        /// Compare against this constant, not a literal, since its text differs from the field
        /// name.
        /// </summary>
        public const string REQUEST_TIMEOUT = "REQUEST_TIME_OUT";
        public const string INTERNET_NOT_CONNECTED = "INTERNET_NOT_CONNECTED";
        public const string INVALID_ID_FORMAT = "INVALID_ID_FORMAT";
    }
    
    T Deserialize<T>( string jsonString) where T : Packet
    {
        
        // Newtonsoft builds the object through its default constructor, so a reply with no
        // errorCode keeps RecvPacket's OK default.
        T packet = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonString);

        
        MyLogger.Log("packet name " + packet);
        
        packet.Initialize();
        return packet;
    }
    
    public RecvPacket LoadRecvPacket(string recvString)
    {
        switch(uri)
        {
            case(Protocol.Init):
                recvPacket = this.Deserialize<InitRecvPacket>(recvString);
                break;
            case(Protocol.Login):
                recvPacket = this.Deserialize<LoginRecvPacket>(recvString);
                break;
            case(Protocol.Rank):
                recvPacket = this.Deserialize<RankRecvPacket>(recvString);
                break;
            case(Protocol.RankScoreUpdate):
                recvPacket = this.Deserialize<RankUpdateRecvPacket>(recvString);
                break;
            case(Protocol.RankReset):
                recvPacket = this.Deserialize<RankResetRecvPacket>(recvString);
                break;
            case(Protocol.ChangeIcon):
            // Both are read as the base RecvPacket, keeping only its error code.
            case(Protocol.ChangeName):
                recvPacket = this.Deserialize<RecvPacket>(recvString);
                break;
        }
        
        // A uri with no case leaves recvPacket as it was, which is null on first use.
        return recvPacket;
    }
}

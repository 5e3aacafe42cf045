/*
 * Builds typed request packets, wraps each in a PacketPackage with its protocol uri and callback,
 * and queues it. OnUpdate, given a live MonoBehaviour, starts one SendPacket coroutine per queued
 * package and empties the queue. Packages started in the same call therefore run side by side, and
 * their replies may arrive in any order. Every packet takes the next value of a shared sequence
 * counter.
 */
using System.Collections.Generic;

using UnityEngine;

public class NetworkRequestController
{
    public const string SERVER_OK = "ok";
    public const string SERVER_ERROR = "error";

    /// <summary>
    /// Static and shared by all instances, starting at a random value from 0 to 9999 so sequence
    /// numbers differ between runs.
    /// </summary>
    private static int blockseq = Random.Range(0, 10000) ;
    
    private int IncreaseBlockSeq()
    {
        // Post-increment hands out the current value: a counter at 42 gives 42 to this packet and
        // 43 to the next.
        return blockseq++;
    }

    
    List<PacketPackage> sendPacketPackageList = new List<PacketPackage>();
    
    public NetworkRequestController()
    {
        
    }
    
    static NetworkRequestController instance_ = new NetworkRequestController();
    public static NetworkRequestController instance
    {
        get
        {
            return instance_;
        }
    }
    
    public static int JSON_VERSION = 100;
    static int XOR_KEY = 129;
    
    public void RequestLogin(string name , int emblem, PacketPackage.OnRecvCallback callback = null)
    {
        LoginSendPacket packet = new LoginSendPacket(IncreaseBlockSeq());
        // Identifies the device. The country code is fixed to Defines.KOREAN whatever the locale.
        packet.uuid = SystemInfo.deviceUniqueIdentifier;
        packet.countryCode = Defines.KOREAN;
        packet.name = name;
        packet.emblem = emblem;
        
        // Protocol.Login is both the request path and the key LoadRecvPacket uses to choose the
        // reply type.
        PacketPackage packetPackage = new PacketPackage(Protocol.Login, callback);
        packetPackage.sendPacket = packet;
        AddSendPacketPackageList(packetPackage);
    }
    
    public void RequestInit(PacketPackage.OnRecvCallback callback = null)
    {
        InitSendPacket packet = new InitSendPacket(IncreaseBlockSeq());
        packet.login_time = TimeUtil.Millis;
        packet.timezone_offset = TimeUtil.TimeZoneOffset;
        // Marks the packet local, so the connection controller answers it from stored data instead
        // of the server.
        packet.isLocal = true;
        
        PacketPackage packetPackage = new PacketPackage(Protocol.Init, callback);
        packetPackage.sendPacket = packet;
        
        AddSendPacketPackageList(packetPackage);
    }
    
    public void RequestRankUpdate(string level, string countryCode, long lapTime, int emblem, PacketPackage.OnRecvCallback callback = null)
    {
        RankUpdateSendPacket packet = new RankUpdateSendPacket(IncreaseBlockSeq());
        packet.level = level;
        packet.countryCode = countryCode;
        packet.lapTime = lapTime;
        packet.emblem = emblem;
        
        PacketPackage packetPackage = new PacketPackage(Protocol.RankScoreUpdate, callback);
        packetPackage.sendPacket = packet;
        
        AddSendPacketPackageList(packetPackage);
    }
    
    public void RequestRank( string level, string countryCode, int start, int end, PacketPackage.OnRecvCallback callback = null)
    {
        RankSendPacket packet = new RankSendPacket(IncreaseBlockSeq());
        packet.level = level;
        packet.countryCode = countryCode;
        packet.start = start;
        packet.end = end;
        
        MyLogger.Log("dd", start.ToString() + " "+ end.ToString());
        
        PacketPackage packetPackage = new PacketPackage(Protocol.Rank, callback);
        packetPackage.sendPacket = packet;
        
        AddSendPacketPackageList(packetPackage);
    }
    
    public void RequestChangeName( string name , PacketPackage.OnRecvCallback callback = null)
    {
        ChangeNameSendPacket packet = new ChangeNameSendPacket(IncreaseBlockSeq());
        packet.name = name;
        
        PacketPackage packetPackage = new PacketPackage(Protocol.ChangeName, callback);
        packetPackage.sendPacket = packet;
        AddSendPacketPackageList(packetPackage);
    }
    
    public void RequestChangeIcon( int iconIndex, PacketPackage.OnRecvCallback callback = null )
    {
        ChangeIconSendPacket packet = new ChangeIconSendPacket(IncreaseBlockSeq());
        packet.emblem = iconIndex;
        
        PacketPackage packetPackage = new PacketPackage(Protocol.ChangeIcon, callback);
        packetPackage.sendPacket = packet;
        AddSendPacketPackageList(packetPackage);
    }


    public void RequestRankReset(PacketPackage.OnRecvCallback callback = null)
    {
        RankResetSendPacket packet = new RankResetSendPacket(IncreaseBlockSeq());
        // Like login, the reset always sends the Defines.KOREAN country code.
        packet.countryCode = Defines.KOREAN;
        PacketPackage packetPackage = new PacketPackage(Protocol.RankReset, callback);
        packetPackage.sendPacket = packet;
        AddSendPacketPackageList(packetPackage);
    }
    
    private void AddSendPacketPackageList(PacketPackage packetPackage)
    {
        // Only queues the package; nothing is sent until the next OnUpdate call.
        sendPacketPackageList.Add(packetPackage);
    }
    
    public void OnUpdate(MonoBehaviour mono)
    {
        // An empty queue returns early without touching the MonoBehaviour.
        if(sendPacketPackageList.Count < 1)
            return;
        
        foreach(PacketPackage sp in sendPacketPackageList)
        {
            // Uses Unity's object check, so a destroyed component counts as missing. The queue is
            // cleared either way, so such packages are not sent later.
            if(mono)
            {
                mono.StartCoroutine(NetworkConnectionController.instance.SendPacket(sp));
            }
        }
        sendPacketPackageList.Clear();
    }
}

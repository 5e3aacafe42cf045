/*
 * Sends one request package as a coroutine and reports the parsed reply through the package's
 * callback. Packages marked local are answered from stored data under their uri without any HTTP
 * call. Others are POSTed as JSON with a five-second timeout and retried up to
 * Defines.SERVER_REQUEST_TRY_COUNT times. If every attempt fails, the callback gets
 * REQUEST_TIMEOUT.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetworkConnectionController
{
#region variable 

    private const float TIME_OUT = 5.0f;
#endregion
    
    NetworkConnectionController()
    {
    }
    
    static NetworkConnectionController _instance = new NetworkConnectionController();

    public static NetworkConnectionController instance
    {
        get
        {
            return _instance;
        }
    }
    
    public static string SERVER_HOST = "http://game-server.example:3000/";
    static bool IS_NOT_NETWORK_ENABLED = true; 


    public System.Collections.IEnumerator SendPacket(PacketPackage packetPackage)
    {
        // Serialized once and reused for every retry, so each attempt sends the same blockseq.
        string jsonSendPacket = packetPackage.sendPacket.Serialize();
        MyLogger.Red("SendPacket", (SERVER_HOST + " " + jsonSendPacket));
        if(packetPackage.sendPacket.isLocal == true)
        {
            // The uri doubles as the storage key for the local reply.
            string jsonRecvPacket = DataSaver.instance.Load(packetPackage.uri);
            RecvPacket recvPacket = packetPackage.LoadRecvPacket(jsonRecvPacket);
            
            if(packetPackage.callback != null)
            {
                MyLogger.Red("RecvPacket", (SERVER_HOST + " " + jsonRecvPacket));
                packetPackage.callback(recvPacket.errorCode, packetPackage);
            }
            
            yield return null;
            yield break;
        }
        
        // The retry counter restarts for every package, and is its own, since packages sent
        // in the same frame run side by side.
        int tryCount = 0;
        while(tryCount < Defines.SERVER_REQUEST_TRY_COUNT)
        {
            MyLogger.Yellow("host", SERVER_HOST + packetPackage.uri);
			HTTP.Request theRequest = new HTTP.Request("POST", SERVER_HOST + packetPackage.uri);
            theRequest.headers.Set ("Content-Type", "application/json; charset=utf-8");
            theRequest.headers.Set ("Connection", "keep-alive");
            theRequest.timeout = TIME_OUT;
            theRequest.Text = jsonSendPacket;
            
            // Stamped on each attempt, so after retries both times describe only the last try.
            packetPackage.sentTime = TimeUtil.Millis;
            

            // Send it
            yield return theRequest.Send();
            
            packetPackage.receivedTime = TimeUtil.Millis;
            // A null response, a non-200 status or an unfinished request all fall through to
            // another attempt.
            if(theRequest.response == null)
            {
                MyLogger.LogError("SERVER ERROR", "[" + packetPackage.uri + "]Request Response Null");
                MyLogger.LogError("SERVER ERROR", theRequest.exception.ToString());
            }
            else if(theRequest.response.status != 200)
            {
                MyLogger.LogError("SERVER ERROR", "[" + packetPackage.uri + "]Request Response Null");
                MyLogger.LogError("SERVER ERROR", "Request Response Message : " + theRequest.response.message);
            }
            else if(theRequest.isDone)
            {
                // Get the response
                string recvString = theRequest.response.Text;
                MyLogger.Log("RECV", "[uri][" + packetPackage.uri + "] [json: " + recvString + "]");

                // An empty body ends the loop with no callback, and since the counter was not
                // raised, no timeout is reported either.
                if (recvString != string.Empty)
                {
                    RecvPacket recvPacket = packetPackage.LoadRecvPacket(recvString);

                    if(packetPackage.callback != null)
                        packetPackage.callback(recvPacket.errorCode, packetPackage);
                }
                // Leaving before the increment keeps tryCount under the limit, which is how the
                // check below tells success from running out of attempts.
                break;
            }
            
            tryCount++;
		}
        
        if (tryCount >= Defines.SERVER_REQUEST_TRY_COUNT)
        {
            if(packetPackage.callback != null)
                packetPackage.callback(PacketPackage.ErrorCode.REQUEST_TIMEOUT, packetPackage);
        }
        yield return null;
    }
}

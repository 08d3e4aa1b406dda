// Stand-in for the game server's room relay: not the real server. It runs no game rules: it prints what the client sends and delivers the room messages it is given.
using System;
using System.Collections.Generic;

public static class GameServerRelay
{
    public static readonly List<string> Sent = new List<string>();   // what the client sent, in order

    public static void Send(string json)
    {
        Sent.Add(json);
        Console.WriteLine("send " + json);
    }

    // A room message from the server.
    public static void Deliver(string raw)
    {
        NetManager.Instance().ReceiveRoomMessage(raw);
    }
}

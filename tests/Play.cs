using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Example;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the console start runs it, on a save folder of its own, with a seeded
/// GameController.random and the time server stand-in on a free local port.
/// </summary>
sealed class Play : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "slot-test-" + Guid.NewGuid().ToString("N"));
    public Scene Scene;
    public Runner Runner;
    public readonly StringWriter Output = new StringWriter();
    public int Width = 1080, Height = 1920;
    TimeServer server;

    public GameController Game => Scene.game;
    public static PlayerController.PlayerData Data => PlayerController.Data;

    public Play(double days = 0)
    {
        Start(days);
    }

    /// <summary>
    /// A start on the same save folder, with the time server that many days ahead.
    /// </summary>
    public Play Start(double days = 0)
    {
        server?.Stop();
        server = TimeServer.Start(FreePort(), days);
        Scene = Scene.Build(Dir, "http://127.0.0.1:" + server.Port + "/", Width, Height);
        GameController.random = new System.Random(3);
        Runner = new Runner(Scene, Output);
        Host.Run(3f);
        return this;
    }

    /// <summary>
    /// A saved game past the tutorial, started again.
    /// </summary>
    public static Play Playing()
    {
        Play play = new Play();
        Data.showTutorial = false;
        PlayerController.Save();
        return play.Start();
    }

    public string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Runner.Do(command);
        }
        return Runner.Screen();
    }

    /// <summary>
    /// From now on the reels draw only these symbols.
    /// </summary>
    public void Draw(params ItemDefinition.ItemType[] types)
    {
        foreach (ItemDefinition symbol in Scene.bars.symbols)
        {
            symbol.probability = types.Contains(symbol.type) ? 100 : 0;
        }
    }

    /// <summary>
    /// Puts symbols on the 3x3 rows, top first, each row "A B C".
    /// </summary>
    public void Grid(params string[] rows)
    {
        for (int bar = 0; bar < 3; bar++)
        {
            ItemDefinition[] cells = Scene.bars.bars[bar].GetComponentsInChildren<ItemDefinition>()
                .OrderByDescending(c => c.transform.position.y).ToArray();
            float middle = Scene.bars.triggers[bar].transform.position.y;
            int top = Array.FindIndex(cells, c => Math.Abs(c.transform.position.y - middle - 200) < 1);
            for (int row = 0; row < 3; row++)
            {
                cells[top + row].type = Enum.Parse<ItemDefinition.ItemType>(rows[row].Split(' ')[bar]);
            }
        }
    }

    public ItemDefinition.ItemType[] Column(int bar)
    {
        return Enumerable.Range(0, 3).Select(row => Scene.bars.getItem(bar, row)).ToArray();
    }

    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        server?.Stop();
        Directory.Delete(Dir, true);
    }
}

using System.Collections.Generic;
using FENREVIA;
using FENREVIA.Device;

namespace Tests.FENREVIA
{
    // Runs a GameDevice for a test and keeps it: with MonoGame 3.8.3 (SDL, Mesa) a game that ends after an earlier
    // game was disposed segfaults the test process, and a game left to the GC is finalized on the finalizer thread
    // (its window and context freed beside the running game). So no game of the test process is disposed or collected.
    internal static class TestGame
    {
        static readonly List<GameDevice> Ended = new List<GameDevice>();

        internal static void Run(GameFlow flow, DeviceSetting setting)
        {
            GameDevice device = new GameDevice(flow, setting);
            lock (Ended) Ended.Add(device);
            device.Run();
        }
    }
}

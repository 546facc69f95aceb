namespace FENREVIA
{
    // Update tick values the entities, components and input share; GameFramework sets them each update.
    public static class UPS_FPS
    {
        public static int _UPS;          // total game time of this update, ms
        public static int ZU000000002;   // current tick, ms (same clock)
    }
}

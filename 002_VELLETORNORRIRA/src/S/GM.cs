using FENREVIA.Device;
using ZGDKWIN;

namespace S
{
    public static class GM
    {
        public static MyGame _MyGame = null;

        public static void Initialize(MyGame pGame, GameDevice pDevice)
        {
            _MyGame = pGame;
        }
    }
}

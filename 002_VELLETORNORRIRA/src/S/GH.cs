namespace S
{
    public static class GH
    {
        // Mouse position of this frame and of the last one (MyGame.OnUpdate)
        public static int _MousePosX = 0;
        public static int _MousePosY = 0;
        public static int _LastMousePosX = 0;
        public static int _LastMousePosY = 0;
    }
}

namespace EVLETIX.Net.Enum
{
    // Command of a lobby server reply
    public static class LOBBYSERVERMESSAGETYPE
    {
        public const int FAILED = 0;
    }
}

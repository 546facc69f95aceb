namespace EVLETIX.Net.Enum
{
    // Priority class of a message (stored in its sender UID field)
    public static class EMessagePriorityClass
    {
        public const uint NONE = 0;
    }
}

namespace EVLETIX.Net.Core
{
    /// <summary>
    ///  Team state of an SPlayer inside a game.
    /// </summary>
    internal class STeamPlayer
    {
        internal bool mInTeam;
        internal bool mTeamLeader;
        internal bool mIgnoreDuringMTos;
    }
}

/*
 * Holds a zone's member list for a lobby client: the constructor creates one CSPlayerList tied to
 * the client, ZU000000055 exposes it internally, and m_Dispose clears it through DataReset.
 */
using System;
using System.Net.Sockets;
using System.Timers;
using ZCommon;


namespace EVLETIX.Net.Core
{
    using Data = System.Byte[];

   
    public class CZoneMngr
    {
        private LobbyClient m_LClient;
        internal CSPlayerList ZoneMemberMngr;
        internal CSPlayerList ZU000000055 { get { return ZoneMemberMngr; } }
        internal void m_Dispose() { ZoneMemberMngr.DataReset(); }
        
        ////////////////////////////////////////////////////////////////////////// constructor
        internal CZoneMngr(LobbyClient LClient)
        {
            m_LClient = LClient;
            ZoneMemberMngr  = new CSPlayerList(LClient);
        }

    }


}

namespace EVLETIX.Net.Core
{
   /// <summary>
   /// This is a state object for the asynchronous send.
   /// </summary>
   internal class _Z_SSendAObj
   {
      internal SLobbyPlayer Player;
      internal byte[] SendBuffer;
      internal int Offset;

      //
      //Method to cleanup.
      internal void CleanUp()
      {
         Player=null;
         SendBuffer=null;
         Offset=0;
      }
   }
}

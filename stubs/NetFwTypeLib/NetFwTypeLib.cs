// Stand-in for the Windows Firewall COM interop types (NetFwTypeLib), holding only the members that
// EVLETIX's LobbyServer.AppEdgeTraversalRegistration calls. No COM object exists behind them here:
// creating the rule/policy object from its CLSID fails on Linux and the caller's own failure path runs.
namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
        NET_FW_ACTION_MAX = 2
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2,
        NET_FW_RULE_DIR_MAX = 3
    }

    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        int Protocol { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        bool Enabled { get; set; }
        string Grouping { get; set; }
        bool EdgeTraversal { get; set; }
        NET_FW_ACTION_ Action { get; set; }
    }

    public interface INetFwRules : System.Collections.IEnumerable
    {
        void Add(INetFwRule rule);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }
}

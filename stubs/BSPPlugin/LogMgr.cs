// Stand-in for the host framework's log manager (BrateVex.Pub.Log): the plug-in only constructs it.
namespace BrateVex.Pub.Log
{
    public class LogMgr
    {
    }
}

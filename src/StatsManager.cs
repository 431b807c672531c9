/*
 * Caches the latest UserStat passed to OnStatsUpdate and exposes it through a static singleton.
 * Stat stays null until the first update arrives, and connection state changes are ignored.
 */
using BELNEZA.Client;
using BELNEZA.Client.Model;

public class StatsManager : ClientListener
{
    private static StatsManager _instance;
    private UserStat _userStat;

    public static StatsManager Instance
    {
        get { return _instance; }
    }

    public UserStat Stat
    {
        get { return _userStat;}
    }

    public override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    public override void OnConnectionStateChange(ConnectionState state)
    {
        return;
    }

    public void OnStatsUpdate(UserStat userStat)
    {
        _userStat = userStat;
    }
}

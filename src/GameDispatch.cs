/// <summary>
/// The game's dispatcher: the five server actions, each with its packet factory and handler.
/// </summary>
public class GameDispatch : HttpDispatch
{
    public GameDispatch()
    {
        Register(new SyncTimePktFactory(), new SyncTimeHandle());
        Register(new SendScorePktFactory(), new SendScoreHandle());
        Register(new GetRankInfoPktFactory(), new GetRankInfoHandle());
        Register(new GetExchangeInfoFactory(), new GetExchangeInfoHandle());
        Register(new SendExchangeFactory(), new SendExchangeHandle());
    }
}

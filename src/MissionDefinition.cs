/// <summary>
/// Holds a mission's id, objective and odds, all filled in by the constructor.
/// </summary>
public class MissionDefinition
{
    public string id;
    public int objective;
    public int odds;

    public MissionDefinition(string id, int objective, int odds)
    {
        this.id = id;
        this.objective = objective;
        this.odds = odds;
    }
}

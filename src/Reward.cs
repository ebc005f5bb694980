/// <summary>
/// Pairs a reward type string with a long amount, both publicly settable.
/// </summary>
public class Reward
{
    public string type;
    public long value;

    public Reward() { }

    public Reward(string type, long value)
    {
        this.type = type;
        this.value = value;
    }
}

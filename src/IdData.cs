/// <summary>
/// Pairs an integer id with a float time in one mutable value type.
/// </summary>
public struct IdData
{
	public int id;
	public float time;
}

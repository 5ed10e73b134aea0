/// <summary>
/// The one registered instance of each facade.
/// </summary>
public static class Facades<T> where T : class
{
	public static T Instance;
}

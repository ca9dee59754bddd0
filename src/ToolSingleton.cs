/// <summary>
/// Creates one shared T on the first Instance or GetInstance call, then returns it.
/// </summary>
public class ToolSingleton<T> where T : new()
{
	private static T instance;

	public static T Instance
	{
		get { return GetInstance(); }
	}

	public static T GetInstance()
	{
		if (instance == null)
		{
			instance = new T();
		}
		return instance;
	}
}

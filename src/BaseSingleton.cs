/// <summary>
/// Lazily creates one shared T on first Instance read, then reuses it.
/// </summary>
public abstract class BaseSingleton< T > where T : new()
{
	private static T instance;

	protected BaseSingleton()
	{
	}

	public static T Instance
	{
		get
		{
			if( instance == null )
				instance = new T();
			
			return instance;
		}
	}
}

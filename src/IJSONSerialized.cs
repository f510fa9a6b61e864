/// <summary>
/// Contract for any object that can render itself as a JSON string.
/// </summary>
public interface IJSONSerialized
{
	string TranslateToJSON();
}

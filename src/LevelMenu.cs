/// <summary>
/// Menu subclass with no members; all behaviour comes from Menu.
/// </summary>
public class LevelMenu : Menu
{

}

public class LevelMenu : Menu
{

}

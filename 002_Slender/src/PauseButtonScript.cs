/// <summary>
/// Each press flips Paused on Main, which must be a LvlMainScript.
/// </summary>
public class PauseButtonScript : GUIButtonScript
{
    public void Pause()
    {
        var lvlMain = (LvlMainScript)Main;
        lvlMain.Paused = !lvlMain.Paused;
    }
}

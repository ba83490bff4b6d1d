using UnityEngine;

/// <summary>
/// The tutorial level's narration: once it has played through, the tutorial counts as completed and is saved.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public enum TutorialState
    {
        Playing,
        ShowComleted
    }

    public TutorialState State;
    public AudioSource AS;

    private bool _started;

    void Awake()
    {
        State = SaveManager.TutorialCompleted ? TutorialState.ShowComleted : TutorialState.Playing;
    }

    void Update()
    {
        if (State == TutorialState.ShowComleted)
            return;
        if (AS.isPlaying)
        {
            _started = true;
        }
        else if (_started)
        {
            State = TutorialState.ShowComleted;
            SaveManager.TutorialCompleted = true;
            SaveManager.Save();
        }
    }
}

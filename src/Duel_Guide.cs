using UnityEngine;

/// <summary>
/// The tutorial's progress: the step the user has reached.
/// </summary>
public class Duel_Guide
{
    private static Duel_Guide instance = null;

    public int step;

    public static Duel_Guide Instance()
    {
        if (instance == null)
        {
            instance = new Duel_Guide();
        }
        return instance;
    }

    public void OnStepFinish()
    {
        step++;
        Debug.Log("guide step " + step);
    }
}

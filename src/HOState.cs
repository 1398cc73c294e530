/*
 * Keeps a hidden-object scene's progress as bit flags in GameState, under the scene name plus
 * HOStateSuffix, stored as a float and rounded back to an int on read. Writes OR new bits into the
 * stored ones, so a flag once set is never cleared here, and GetState reduces the flags to the
 * single stage that is enabled but not yet complete.
 */
using UnityEngine;

public static class HOState
{
    public const string HOStateSuffix = "_ho_stact";

    public const int Disabled = 0;
    public const int State1Enabled = 1;
    public const int State1Complete = 2;
    public const int State2Enabled = 4;
    public const int State2Complete = 8;

    public static void ProgressTo(string hoName, int progress)
    {
        SetState(hoName, progress);
    }

    public static int GetState(string hoName)
    {
        var currentState = GetStateOriginal(hoName);

        // Stage 1 is checked first. For example, stored 7 (1|2|4) gives State2Enabled, and stored
        // 3 (1|2) gives Disabled.
        if ((currentState & State1Enabled) != 0 && (currentState & State1Complete) == 0)
        {
            return State1Enabled;
        }
        if ((currentState & State2Enabled) != 0 && (currentState & State2Complete) == 0)
        {
            return State2Enabled;
        }

        return Disabled;
    }

    public static int GetStateOriginal(string hoName)
    {
        var gdState = GameState.Get(hoName + HOStateSuffix);

        if (gdState != null)
        {
            return Mathf.RoundToInt((float)gdState);
        }

        return Disabled;
    }

    public static void SetState(string hoName, int state)
    {
        GameState.Set(hoName + HOStateSuffix, (float)(GetStateOriginal(hoName) | state));
    }
}

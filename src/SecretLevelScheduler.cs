/*
 * Decides at random whether a secret portal opens, with odds that grow with play time since the
 * last secret level. ResetTimeSinceSecretLevel resets that reference time.
 */
using System;
using UnityEngine;

public class SecretLevelScheduler : MonoBehaviour {

    public static bool RollDiceForPortal() {
        
        float totalPlaytime = PlayerPrefsHelper.TotalPlayTime;
        float playtimeSinceLastSecLevel = totalPlaytime - PlayerPrefsHelper.LastSecretLevelPlayTime;

        // returns [0,1] value - reaches 1 after 5 minutes of gameplay have passed without doors
        float maxTimeLimit = 5 * 60f;

        // The time fraction is cubed. For example, 150 s gives 0.5, then 0.125, a 12.5% chance. At
        // 300 s or more it clamps to 1, and a negative gap clamps to 0.
        float lerpValue = playtimeSinceLastSecLevel / maxTimeLimit;
        float easedLerp = lerpValue * lerpValue * lerpValue;
        easedLerp = Mathf.Clamp01(easedLerp);

        bool result = false;

        // Debug builds ignore play time and use an even chance.
        if (Debug.isDebugBuild) {
            result = UnityEngine.Random.value > 0.5f;
        } else {
            result = UnityEngine.Random.value < easedLerp;
        }

        return result;
    }

    public static void ResetTimeSinceSecretLevel() {
        PlayerPrefsHelper.LastSecretLevelPlayTime = PlayerPrefsHelper.TotalPlayTime;
    }
}

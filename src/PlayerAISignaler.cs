/*
 * Broadcasts IsPlayerAiEnabled with the flag to LevelRoot.Instance and its children, only while
 * TimeManager.Instance is non-null.
 */
using UnityEngine;

public class PlayerAISignaler : MonoBehaviour {

    private void SetAIEnabled(bool enabled) {
        if (TimeManager.Instance != null) {
            LevelRoot.Instance.BroadcastMessage("IsPlayerAiEnabled", enabled);
        }
    }
}

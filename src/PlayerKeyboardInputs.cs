/*
 * Reads throttle and steering from Unity's Vertical and Horizontal axes and disables itself when
 * AI takes over.
 */
using UnityEngine;
using DALTETEC.Math;

public class PlayerKeyboardInputs : VehicleInputs {
    public override float Throttle {
        get {
            return Input.GetAxis("Vertical");
        }
    }
    public override float Steering { 
        get {
            float steering = Input.GetAxis("Horizontal");
            // Steering magnitude is raised to the power 0.55 with its sign kept, so 0.5 becomes
            // about 0.68.
            if(steering >= 0) {
                return DALTETECMath.Pow(steering, 0.55f);
            }
            return -DALTETECMath.Pow(-1f*steering, 0.55f);
        }
    }

    /// <summary>
    /// An AI-enabled flag of true turns this input component off.
    /// </summary>
    private void SetAIEnabled(bool flag) {
        enabled = !flag;
    }

    private void DisableInputs() {
        enabled = false;
    }
}

/*
 * Swings the object side to side around its local Y axis every frame, easing frequency and
 * amplitude toward target values and feeding them into a sine wave.
 */
using UnityEngine;

namespace Homebrewery.Code.Component
{
    internal sealed class TailWagger : MonoBehaviour
    {
        /// <summary>
        /// Each value eases toward its _Targ partner; the _Interp factor grows every frame the two
        /// differ and is capped at 1.
        /// </summary>
        private float _lrFreq;
        private float _lrFreq_Targ;
        private float _lrFreq_Interp;

        private float _lrAmp;
        private float _lrAmp_Targ;
        private float _lrAmp_Interp;

        private float _lrAngle;
        private float _lrPhase;

        // -- Unity Methods --
        private void LateUpdate()
        {
            // Lerp _lrFreq towards _lrFreq_Targ.
            if (_lrFreq != _lrFreq_Targ) { _lrFreq_Interp = Mathf.Min(1f, _lrFreq_Interp + Mathf.Max(0.01f, _lrFreq_Interp * 0.01f)); }
            // Interp grows by the larger of 0.01 or 1% of itself (0, 0.01, 0.02, …), so the lerp
            // speeds up until it reaches the target at 1.
            _lrFreq = Mathf.Lerp(_lrFreq, _lrFreq_Targ, _lrFreq_Interp);

            if (_lrAmp != _lrAmp_Targ) { _lrAmp_Interp = Mathf.Min(1f, _lrAmp_Interp + Mathf.Max(0.01f, _lrAmp_Interp * 0.01f)); }
            _lrAmp = Mathf.Lerp(_lrAmp, _lrAmp_Targ, _lrAmp_Interp);

            // Calculate the Sine angle.
            _lrPhase = Mathf.Repeat(_lrPhase + Time.deltaTime * _lrFreq, 2f * Mathf.PI);
            // The phase wraps into 0 to 2π so it stays bounded; frequency is in radians per
            // second, and amplitude is in degrees for the Euler yaw.
            _lrAngle = _lrAmp * Mathf.Sin(_lrPhase);

            // Update the rotation.
            this.transform.localRotation = Quaternion.Euler(0f, _lrAngle, 0f);
        }
    }
}

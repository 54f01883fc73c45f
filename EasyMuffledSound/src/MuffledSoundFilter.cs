/*
 * Muffles a sound source by lowering its low-pass cutoff when obstacles on ObstacleLayerMask block
 * the straight line to the audio listener. Each frame, Update keeps a trail that starts at the
 * source and continues through earlier listener positions, so the sound can bend around corners
 * the listener has walked past. The diffraction distances at those corners are summed, normalized
 * and mapped through CutoffFrequencyCurve to a cutoff between the min and max values. Start must
 * seed the trail with the source before Update runs. A listener beyond SleepDistance resets the
 * trail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace EasyMuffledSound
{
    [RequireComponent(typeof(AudioLowPassFilter))]
    public class MuffledSoundFilter : MonoBehaviour
    {
        [SerializeField]
        public AudioListener AudioListener;
        [SerializeField]
        public AudioLowPassFilter LowPassFilter;
        // Cutoff value used when the path is unobstructed
        [SerializeField]
        [Tooltip("Cutoff value when no obstacles")]
        public float DefaultCutoffFrequency = 22000f;
        // Cutoff value used when the path is obstructed and cannot find corners
        [SerializeField]
        [Tooltip("Cutoff value when obstacle exists and no trail")]
        public float FallbackCutoffFrequency = 1000f;
        // Minimum cutoff value
        [SerializeField]
        public float MinCutoffFrequency = 100f;
        // Maximum cutoff value
        [SerializeField]
        public float MaxCutoffFrequency = 8000f;
        // Maximum of diffraction distances
        [SerializeField]
        public float MaxDiffractionDistance = 50f;
        /// <summary>
        /// Maps normalized diffraction distance (0 to 1) to a ratio that lerps from
        /// MinCutoffFrequency to MaxCutoffFrequency; the default keys fall steeply to 0.2 at 0.2,
        /// then gently to 0 at 1.
        /// </summary>
        [SerializeField]
        [Tooltip("Cutoff frequency ratio by distance ratio.")]
        public AnimationCurve CutoffFrequencyCurve = new(
            new Keyframe(0f, 1f, 0f, -4f),
            new Keyframe(0.2f, 0.2f, -4f, -0.25f),
            new Keyframe(1f, 0f, -0.25f, 0f)
        );
        [SerializeField]
        public LayerMask ObstacleLayerMask = ~0;
        // During sleep, the trail is cleared and processing stops
        [SerializeField]
        [Tooltip("During sleep, the trail is cleared and processing stops.")]
        public float SleepDistance = 15f;
        /// <summary>
        /// Index 0 is the source position; later entries are corner points taken from earlier
        /// listener positions, ordered from the source toward the listener.
        /// </summary>
        private List<Vector3> _trail = new();
        /// <summary>
        /// Becomes true once the listener has a clear ray to the source after a reset; until then
        /// the fallback cutoff is applied.
        /// </summary>
        private bool _hasValidTrail = false;
        /// <summary>
        /// Listener position from the previous frame; it becomes the new corner when the last trail
        /// point gets blocked.
        /// </summary>
        private Vector3 _lastListenerPosition;

        /// <summary>
        /// Unity calls this in the editor when the component is added or reset.
        /// </summary>
        private void Reset()
        {
            AudioListener = FindObjectOfType<AudioListener>();
            LowPassFilter = GetComponent<AudioLowPassFilter>();
        }

        private void Start()
        {
            if (AudioListener == null)
            {
                AudioListener = FindObjectOfType<AudioListener>();
            }

            // Update overwrites _trail[0] every frame, so this entry must exist before the first
            // Update.
            _trail.Add(transform.position);
        }

        private void Update()
        {
            if (AudioListener == null)
            {
                Debug.LogWarning("AudioListener is not set.");
                // Leaves the cutoff unchanged, and the warning repeats every frame until a
                // listener is set.
                return;
            }

            var currentPos = AudioListener.transform.position;
            _trail[0] = transform.position;

            // If range is beyond SleepDistance, sleep
            float sqrDistance = Vector3.SqrMagnitude(_trail[0] - currentPos);
            // A SleepDistance of zero or less disables sleeping; comparing squared values avoids a
            // square root.
            if (0f < SleepDistance && sqrDistance > SleepDistance * SleepDistance)
            {
                _hasValidTrail = false;
                if (1 < _trail.Count)
                {
                    _trail.RemoveRange(1, _trail.Count - 1);
                }
                _lastListenerPosition = currentPos;
                return;
            }

            if (_hasValidTrail)
            {
                // Walks outward from the source and stops at the first trail point the listener
                // can see directly, dropping every point after it. If even the last point is
                // blocked, the previous listener position is appended as a new corner, e.g.
                // [source, A] with A now hidden becomes [source, A, lastPos].
                for (int i = 0; i < _trail.Count; i++)
                {
                    var targetPos = _trail[i];
                    float distance = Vector3.Distance(currentPos, targetPos);
                    var dir = Vector3.Normalize(targetPos - currentPos);
                    bool isHit = Physics.Raycast(new Ray(currentPos, dir), distance, ObstacleLayerMask);
                    if (isHit)
                    {
                        if (i == _trail.Count - 1)
                        {
                            _trail.Add(_lastListenerPosition);
                            break;
                        }
                    }
                    else
                    {
                        if (i < _trail.Count - 1)
                        {
                            _trail.RemoveRange(i + 1, _trail.Count - i - 1);
                        }
                        break;
                    }
                }
            }
            else
            {
                // Without a valid trail, only a clear ray to the source itself starts tracking.
                var targetPos = _trail[0];
                float distance = Vector3.Distance(currentPos, targetPos);
                var dir = Vector3.Normalize(targetPos - currentPos);
                bool isHit = Physics.Raycast(new Ray(currentPos, dir), distance, ObstacleLayerMask);
                if (!isHit)
                {
                    _hasValidTrail = true;
                }
            }

            if (_hasValidTrail)
            {
                // A trail holding only the source means the source was directly visible this
                // frame.
                if (_trail.Count == 1)
                {
                    LowPassFilter.cutoffFrequency = DefaultCutoffFrequency;
                }
                else
                {
                    float distance = 0;
                    // Each interior point is scored with its neighbours, and the last point with
                    // the listener. E.g. a total of 10 with MaxDiffractionDistance 50 gives 0.2,
                    // the curve gives 0.2, and Lerp(100, 8000, 0.2) = 1680 Hz.
                    for (int i = 2; i < _trail.Count; i++)
                    {
                        distance += CalculateDiffractionDistance(_trail[i - 2], _trail[i - 1], _trail[i]);
                    }
                    distance += CalculateDiffractionDistance(_trail[_trail.Count - 2], _trail[_trail.Count - 1], currentPos);
                    float normalizedDistance = Mathf.Clamp01(distance / MaxDiffractionDistance);
                    float curveRatio = CutoffFrequencyCurve.Evaluate(normalizedDistance);
                    LowPassFilter.cutoffFrequency = Mathf.Lerp(MinCutoffFrequency, MaxCutoffFrequency, curveRatio);
                }
            }
            else
            {
                LowPassFilter.cutoffFrequency = FallbackCutoffFrequency;
            }

            _lastListenerPosition = currentPos;
        }

        /// <summary>
        /// Measures how far the listener lies off the straight line continuing from object through
        /// corner, as the perpendicular part of corner-to-listener. With dir (1,0,0) and inDir
        /// (3,4,0) the result is 4; with a negative projection such as inDir (-3,4,0), the full
        /// length 5 is returned.
        /// </summary>
        private static float CalculateDiffractionDistance(Vector3 objectPosition, Vector3 cornerPosition, Vector3 listenerPosition)
        {
            Vector3 dir = Vector3.Normalize(cornerPosition - objectPosition);
            Vector3 inDir = listenerPosition - cornerPosition;

            float invalidDistance = Vector3.Dot(inDir, dir);
            if (invalidDistance < 0f)
            {
                return inDir.magnitude;
            }

            Vector3 invalidPos = dir * invalidDistance;
            Vector3 diffraction = inDir - invalidPos;
            return Vector3.Magnitude(diffraction);
        }

        /// <summary>
        /// Only draws in play mode: green for a valid trail, black otherwise, with a cube at each
        /// corner and a final segment to the last listener position.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (!Application.isPlaying || _trail.Count == 0)
            {
                return;
            }

            Gizmos.color = _hasValidTrail ? Color.green : Color.black;
            var cubeSize = new Vector3(0.1f, 0.1f, 0.1f);
            for (int i = 1; i < _trail.Count; i++)
            {
                Gizmos.DrawLine(_trail[i - 1], _trail[i]);
                Gizmos.DrawCube(_trail[i], cubeSize);
            }
            Gizmos.DrawLine(_trail[_trail.Count - 1], _lastListenerPosition);
        }
    }
}

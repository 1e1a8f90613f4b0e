/*
 * Defines a sound asset that picks one of several weighted variants and supplies the clip, volume,
 * pitch, distance, delay and fade curves for playing it. The container holds shared ranges and a
 * list of elements. In the editor, its OnValidate fills in each element's default curves, links
 * each element back to the container and hands the list to RandUtility for weighting. At play
 * time, GetRandElement first rolls whether to play at all and then picks an element, whose getters
 * combine their own random ranges with the container's.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Sirenix.OdinInspector;

namespace CustomFramework.Audio
{
    [CreateAssetMenu(fileName = "SoundContainer", menuName = "Misc/SoundContainer", order = 0)]
    public sealed class AudioContainer : ScriptableObject
    {
        /// <summary>
        /// Probability that GetRandElement returns an element at all: 1 plays on almost every call
        /// and 0 never plays.
        /// </summary>
        [SerializeField] [Range(0, 1)] private float _chanceToPlay = 1f;

        [SerializeField] private AudioMixerGroup _mixerGroup;

        /// <summary>
        /// Container-wide pitch range; each element multiplies its own random pitch by a value
        /// drawn from this range.
        /// </summary>
        [SerializeField] [Range(-3, 3)] [HorizontalGroup("pitch")] private float _pitchMin = 1f;
        [SerializeField] [Range(-3, 3)] [HorizontalGroup("pitch")] private float _pitchMax = 1f;

        [SerializeField] [Range(0, 1)] [HorizontalGroup("volume")] private float _volumeMin = 1f;
        [SerializeField] [Range(0, 1)] [HorizontalGroup("volume")] private float _volumeMax = 1f;

        /// <summary>
        /// Shared 3D distances, returned unchanged by each element's GetMinDist and GetMaxDist.
        /// </summary>
        [SerializeField] [HorizontalGroup("distance")] private float _minDist = 10f;
        [SerializeField] [HorizontalGroup("distance")] private float _maxDist = 500f;

        [SerializeField] private List<AudioContainerElement> _clips;

        /// <summary>
        /// Elements read shared values through the container reference set here, so validation must
        /// run before playback uses them.
        /// </summary>
        private void OnValidate()
        {
            for (int i = 0; i < _clips.Count; i++)
            {
                _clips[i].OnValidate(this);
                // Weights at or below 0.01 get accumChance 0 and chance 0.01 before the whole list
                // goes to RandUtility.CalcWeights.
                if (_clips[i].GetRandWeight() <= 0.01f) _clips[i].SetRandChance(0, 0.01f);
            }

            RandUtility.CalcWeights(_clips);
        }

        public AudioMixerGroup GetMixerGroup()
        {
            return _mixerGroup;
        }

        /// <summary>
        /// Get the audio clip with the desired probability
        /// </summary>
        /// <returns></returns>
        public AudioContainerElement GetRandElement()
        {
            // Random.value lies in [0, 1], so with _chanceToPlay 0.25 about three calls in four
            // return null here; with 0, every call does.
            if (Random.value >= _chanceToPlay) return null;

            float diceRoll = Random.value;
            AudioContainerElement element = null;

            // If no element is found, element stays null, so callers see null both for a skipped
            // play and for a failed pick.
            if (!RandUtility.GetRandWeighted(_clips, ref element, diceRoll))
                Debug.LogWarning("Could not find an AudioParamInfo from " + name, this);

            return element;
        }

        public float GetGlobalPitch()
        {
            // Random.Range on floats includes both ends, so the defaults 1 and 1 always return 1.
            return Random.Range(_pitchMin, _pitchMax);
        }

        public float GetGlobalVolume()
        {
            return Random.Range(_volumeMin, _volumeMax);
        }

        public float GetGlobalMinDist()
        {
            return _minDist;
        }

        public float GetGlobalMaxDist()
        {
            return _maxDist;
        }
    }

    /// <summary>
    /// One weighted variant of a container: a set of interchangeable clips with its own timing,
    /// curves, ranges and flags, serialized inside the container's list.
    /// </summary>
    [System.Serializable]
    public class AudioContainerElement : IRandWeighted
    {
        [Header("■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■")]
        [SerializeField] private string _editorName = "";
        [SerializeField] private AudioClip[] _clips;
        /// <summary>
        /// Relative weight, read by RandUtility through IRandWeighted.
        /// </summary>
        [SerializeField] private float _weight = 1f;

        /// <summary>
        /// Seconds of playback before the fade starts, unless StayAlive is set; DeathFadingTime is
        /// the length of that fade.
        /// </summary>
        [SerializeField] [HorizontalGroup("time")] private float _lifeTime = 2f;
        [SerializeField] [HorizontalGroup("time")] private float _deathFadingTime = 1f;
        public float LifeTime => _lifeTime;
        public float DeathFadingTime => _deathFadingTime;

        /// <summary>
        /// Each curve is sampled with t from 0 to 1: progress through the lifetime, position within
        /// the clip, and fade progress.
        /// </summary>
        [SerializeField] private AnimationCurve _volumeOverLifetime;
        [SerializeField] private AnimationCurve _volumeOverClipLength;
        [SerializeField] private AnimationCurve _deathFadingCurve;

        [SerializeField] [Range(0, 1)] [HorizontalGroup("volume")] private float _minVolume = 1f;
        [SerializeField] [Range(0, 1)] [HorizontalGroup("volume")] private float _maxVolume = 1f;

        [SerializeField] [Range(-3, 3)] [HorizontalGroup("pitch")] private float _pitchMin = 1f;
        [SerializeField] [Range(-3, 3)] [HorizontalGroup("pitch")] private float _pitchMax = 1f;

        [SerializeField] [HorizontalGroup("toggles0")] private bool _destroyWithParent = true;
        [SerializeField] [HorizontalGroup("toggles0")] private bool _stayAlive = false;
        public bool DestroyWithParent => _destroyWithParent;
        public bool StayAlive => _stayAlive;

        [SerializeField] [HorizontalGroup("toggles1")] private bool _is3D = true;
        [SerializeField] [HorizontalGroup("toggles1")] private bool _isLooped = false;
        public bool Is3D => _is3D;
        public bool IsLooped => _isLooped;

        /// <summary>
        /// Start delay range in seconds, drawn again on every play by GetDelay.
        /// </summary>
        [SerializeField] [MinValue(0)] [HorizontalGroup("delay")] private float _minDelay;
        [SerializeField] [MinValue(0)] [HorizontalGroup("delay")] private float _maxDelay;

        [Header("Debug")]
        [SerializeField] [ReadOnly] private AudioContainer _container;
        /// <summary>
        /// Written only through SetRandChance and shown read-only for inspection.
        /// </summary>
        [SerializeField] [ReadOnly] [HorizontalGroup("rand")] private float chance;
        [SerializeField] [ReadOnly] [HorizontalGroup("rand")] private float accumChance;

        /// <summary>
        /// The clip returned by the previous successful GetClip, kept to avoid immediate repeats.
        /// </summary>
        private AudioClip _lastClip;

        /// <summary>
        /// Called by the AudioContainer ScriptableObject
        /// </summary>
        public void OnValidate(AudioContainer parentContainer)
        {
            // Missing curves get defaults: a constant 1 from 0 to 1 for both volume curves, and an
            // ease from 1 down to 0 for the fade.
            if (_volumeOverClipLength == null)
                _volumeOverClipLength = AnimationCurve.Constant(0, 1, 1);

            if (_deathFadingCurve == null)
                _deathFadingCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

            if (_volumeOverLifetime == null)
                _volumeOverLifetime = AnimationCurve.Constant(0, 1, 1);

            // Getters that read shared values reach the container through this link, so it must be
            // set before playback.
            _container = parentContainer;
        }

        /// <summary>
        /// Gets a random clip inside the _clips container but not the last one used
        /// </summary>
        /// <returns></returns>
        public AudioClip GetClip()
        {
            if (_clips.Length == 0)
            {
                Debug.LogWarning("Clips are empty. Check " + _container.name, _container);
                return null;
            }

            AudioClip clip;

            int tries = 0;

            clip = GetRandomClip();

            // Up to three rerolls avoid repeating the last clip. With two clips, a repeat survives
            // all four draws with chance 1/16; with one clip, it always repeats.
            if (_lastClip != null)
            {
                while (clip == _lastClip && tries < 3)
                {
                    clip = GetRandomClip();
                    tries += 1;
                }
            }

            // A null entry in the array ends here without updating _lastClip.
            if(clip == null)
            {
                Debug.LogWarning("Clip was null. Check " + _container.name, _container);
                return null;
            }

            _lastClip = clip;
            return clip;
        }

        //Interface Methods
        public float GetRandWeight()
        {
            return _weight;
        }

        public float GetRandAccumChance()
        {
            return accumChance;
        }

        public void SetRandChance(float accumChance, float chance)
        {
            this.accumChance = accumChance;
            this.chance = chance;
        }

        /// <summary>
        /// Get the volume of the current clip at given time
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public float GetClipVolumeAt(float t)
        {
            return _volumeOverClipLength.Evaluate(t);
        }

        /// <summary>
        /// Get the volume of the current lifetime at given time
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public float GetLifetimeVolumeAt(float t)
        {
            return _volumeOverLifetime.Evaluate(t);
        }

        /// <summary>
        /// Returns a random value assinged between the _minDelay and _maxDelay
        /// </summary>
        /// <returns></returns>
        public float GetDelay()
        {
            return Random.Range(_minDelay, _maxDelay);
        }

        /// <summary>
        /// Get the volume at the given time based on the time it will take to fade out.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public float GetDeathVolume(float t)
        {
            return _deathFadingCurve.Evaluate(t);
        }

        /// <summary>
        /// Calculates a random volume between the defined _minVolume and _maxVolume (default values 1)
        /// </summary>
        /// <returns></returns>
        public float GetRandVolume()
        {
            // Element and container volumes multiply: 0.5 from here and 0.8 from the container
            // give 0.4.
            return Random.Range(_minVolume, _maxVolume) * _container.GetGlobalVolume();
        }

        public float GetRandPitch()
        {
            float scale = _container.GetGlobalPitch();
            // The two pitches multiply and the result is clamped to [-3, 3]; 2 times 2 gives 4,
            // which is returned as 3.
            return Mathf.Clamp(Random.Range(_pitchMin, _pitchMax) * scale, -3, 3);
        }

        public float GetMinDist()
        {
            return _container.GetGlobalMinDist();
        }

        public float GetMaxDist()
        {
            return _container.GetGlobalMaxDist();
        }

        public AudioMixerGroup GetMixerGroup()
        {
            return _container.GetMixerGroup();
        }

        private AudioClip GetRandomClip()
        {
            if (_clips.Length == 0) return null;
            // Integer Random.Range excludes the upper bound, so the index stays between 0 and
            // Length minus 1.
            return _clips[Random.Range(0, _clips.Length)];
        }
    }
}

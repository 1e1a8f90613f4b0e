/*
 * Plays one chosen sound variant on an AudioSource and hands itself back to its pool when done.
 * Setup copies the variant's random volume, pitch, clip, distances and flags onto the source and
 * records an optional transform to follow. Play then starts a coroutine that waits out the delay
 * and updates the volume from the clip and lifetime curves each frame. The loop ends on lifetime,
 * clip end, a lost parent or a Stop request, and the sound fades out before the instance returns
 * to the pool.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

namespace CustomFramework.Audio
{
    public class ManagedAudio : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;
        /// <summary>
        /// Records that a transform was given, so a later null _followTransform means it was
        /// destroyed rather than never set.
        /// </summary>
        [SerializeField] [ReadOnly] private bool hasParent;
        [SerializeField] [ReadOnly] private float _baseVolume;
        [SerializeField] [ReadOnly] private Transform _followTransform;

        private AudioContainerElement _audio;
        private float _lifeTime;
        private float _loopTime;
        private float _maxLifeTime;
        private Vector3 offset;
        private AudioPool _pool;
        public AudioSource GetAudioSource() => _audioSource;
        public bool IsPlaying => _audioSource && _audioSource.isPlaying;

        private bool _kill;

        /// <summary>
        /// Setup overwrites this value, so call it after Setup.
        /// </summary>
        public void SetLifeTime(float time)
        {
            _maxLifeTime = time;
        }

        public void Setup(AudioPool pool, AudioContainerElement audio, Vector3 pos, Transform follow)
        {
            if (audio == null || !transform) return;
            _kill = false;
            _pool = pool;
            transform.position = pos;
            _followTransform = follow;
            hasParent = follow != null;

            // Keeps the spawn point's offset from the followed transform; spawning at (0,2,0) over
            // a transform at (0,0,0) keeps the sound 2 units above it.
            if (follow)
                offset = pos - follow.position; //from a sound game object
            else
                offset = Vector3.zero; //not using game object or no parent

            _audioSource.outputAudioMixerGroup = audio.GetMixerGroup();
            _audio = audio;
            _baseVolume = audio.GetRandVolume();
            _audioSource.clip = audio.GetClip();
            // The start volume uses the clip curve at 0; the playback loop recomputes it every
            // frame.
            _audioSource.volume = _baseVolume * audio.GetClipVolumeAt(0);
            _audioSource.pitch = audio.GetRandPitch();

            _audioSource.spatialBlend = audio.Is3D ? 1f : 0f;
            // 3D sounds get full spatial blend and a 135 degree spread; 2D sounds get neither.
            _audioSource.spread = audio.Is3D ? 135 : 0;

            _audioSource.minDistance = audio.GetMinDist();
            _audioSource.maxDistance = audio.GetMaxDist();
            _audioSource.loop = audio.IsLooped;

            _audioSource.mute = false;
            _maxLifeTime = audio.LifeTime;
        }

        public void Play()
        {
            StartCoroutine(SoundRoutine());
        }

        private IEnumerator SoundRoutine()
        {
            float delay = _audio.GetDelay();

            if(delay > 0f)
                yield return new WaitForSeconds(delay);

            _audioSource.Play();
            _lifeTime = 0;
            _loopTime = 0;

            bool isAlive = true;
            while (isAlive)
            {
                if (_followTransform)
                    transform.position = _followTransform.position + offset;

                // Both ratios run from 0 to 1; 1 second into a 2 second clip with a 4 second
                // lifetime gives curve inputs of 0.5 and 0.25.
                float clip_t = _loopTime / _audioSource.clip.length; //0-1 within clip
                float life_t = _lifeTime / _maxLifeTime; //0-1 within life time
                _audioSource.volume = _baseVolume * _audio.GetClipVolumeAt(clip_t) * _audio.GetLifetimeVolumeAt(life_t);

                // Both timers advance after sampling. A looping source's clip timer goes back to 0
                // once the ratio reaches 1, so the clip curve repeats with each loop.
                _loopTime += Time.deltaTime;
                _lifeTime += Time.deltaTime;

                //Reset Loop
                if (clip_t >= 1f && _audioSource.loop)
                    _loopTime = 0;

                // With StayAlive set, lifetime never ends playback, but the other checks still
                // can.
                if (_lifeTime >= _maxLifeTime && !_audio.StayAlive)
                    isAlive = false;

                if (clip_t >= 1f && !_audio.IsLooped)
                    isAlive = false;

                //Parent gone, but this should be destroyed with it
                if (!_followTransform && hasParent && _audio.DestroyWithParent)
                    isAlive = false;

                if (_kill)
                    isAlive = false;

                yield return new WaitForEndOfFrame();
            }

            // The fade starts from the volume last reached rather than from the random base, so
            // the volume does not jump.
            _baseVolume = _audioSource.volume;
            yield return DyingRoutine();
        }

        /// <summary>
        /// Ends the loop at its next step and still plays the fade; StopInstant silences the sound
        /// and returns it to the pool at once.
        /// </summary>
        public void Stop()
        {
            _lifeTime = _maxLifeTime;
            _kill = true;  
        }

        public void StopInstant()
        {
            _lifeTime = _maxLifeTime;
            _kill = true;
            _audioSource.volume = 0;
            _audioSource.Stop();
            if (_pool != null) _pool.OnSoundFinished(this);
        }

        public void ScaleVolume(float f)
        {
            _audioSource.volume = Mathf.Clamp01(_audioSource.volume * f);
        }

        private IEnumerator DyingRoutine()
        {
            float deathTime = 0f;

            // A DeathFadingTime of 0 still runs one frame, at the end of the fade.
            while(deathTime <= _audio.DeathFadingTime)
            {
                if (_followTransform)
                    transform.position = _followTransform.position + offset;

                // Fade progress: with a 2 second fade, 0.5 seconds in samples the death curve at
                // 0.25.
                float t = _audio.DeathFadingTime > 0f ? Mathf.Clamp01(deathTime / _audio.DeathFadingTime) : 1f;
                _audioSource.volume = _baseVolume * _audio.GetDeathVolume(t);
                deathTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            _audioSource.Stop();

            // Handing the instance back to the pool deactivates this object, which also stops its
            // coroutines.
            if (_pool != null) _pool.OnSoundFinished(this);
        }
    }
}

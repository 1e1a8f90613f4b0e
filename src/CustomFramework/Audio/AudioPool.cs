/*
 * Reuses ManagedAudio instances to play AudioContainer sounds. Play takes an instance from a
 * queue, or instantiates the prefab when none is ready, sets it up with a randomly chosen element
 * and starts it. When the instance finishes, it calls OnSoundFinished, which deactivates it and
 * queues it again. Init must run before the first Play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;


namespace CustomFramework.Audio
{
    [System.Serializable]
    public class AudioPool
    {
        /// <summary>
        /// Static, so one root object is shared by every pool; it is created on first use.
        /// </summary>
        [SerializeField] private static Transform _audioRoot;
        [SerializeField] [Required] private ManagedAudio _audioSourcePrefab;

        private Queue<ManagedAudio> _readySounds;

        public void Init()
        {
            _readySounds = new Queue<ManagedAudio>();
        }

        public ManagedAudio Play(Transform parent, Vector3 where, AudioContainer sound)
        {
            ManagedAudio managedA = GetNextSound(sound, where, parent);
            if (managedA) managedA.Play();
            return managedA;
        }

        public ManagedAudio PlayWithOffset(Transform parent, Vector3 offset, AudioContainer sound)
        {
            // Without a parent, the offset is used as a world position.
            Vector3 finalPos = parent ? parent.position + offset : offset;
            return Play(parent, finalPos, sound);
        }

        private ManagedAudio GetNextSound(AudioContainer container, Vector3 pos, Transform parent)
        {
            if (_audioRoot == null)
                _audioRoot = new GameObject("SfxRoot").transform;

            CleanQueueFront();

            //instance a new one if queue is empty
            if (_readySounds.Count == 0)
            {
                ManagedAudio instance = MonoBehaviour.Instantiate(_audioSourcePrefab);
                _readySounds.Enqueue(instance);
            }

            ManagedAudio manAudio = null;

            // This is null when the container skips this play or finds no element, and the
            // instance then stays in the queue.
            AudioContainerElement container_element = container.GetRandElement();          

            if (container_element != null)
            {
                manAudio = _readySounds.Dequeue();
                manAudio.Setup(this, container_element, pos, parent);
                manAudio.gameObject.SetActive(true);
            }

            // An instance left without a clip goes back to the pool. Unity's overloaded null test also
            // treats destroyed objects as missing.
            if (manAudio && (!manAudio.GetAudioSource() || !manAudio.GetAudioSource().clip)) OnSoundFinished(manAudio);
            if (!manAudio || !manAudio.GetAudioSource() || !manAudio.GetAudioSource().clip) return null;

            // Instances with no transform parent are gathered under the shared root.
            if (manAudio.transform.parent == null) manAudio.transform.SetParent(_audioRoot);

            return manAudio;
        }

        /// <summary>
        /// Delete null references from front
        /// </summary>
        private void CleanQueueFront()
        {
            while (_readySounds.Count > 0)
            {
                // Unity's null test also matches instances destroyed while queued, so those are
                // dropped. Only the front is cleaned; later entries are checked once they reach
                // the front on a later call.
                if (_readySounds.Peek() == null)
                {
                    //instance deleted somehow
                    _readySounds.Dequeue();
                    continue;
                }

                break; //front of queue not null
            }

        }

        /// <summary>
        /// Called by ManagedAudio when playback ends or is stopped instantly, and by GetNextSound
        /// for instances left without a clip.
        /// </summary>
        public void OnSoundFinished(ManagedAudio s)
        {
            s.gameObject.SetActive(false);
            _readySounds.Enqueue(s);
        }
    }
}

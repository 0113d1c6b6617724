using System.Collections.Generic;

using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Plays the sounds of the loaded audio banks. A bank is a data file listing its sounds; each
    /// sound is a clip at the bank's clips path. 2D sounds play on one audio source per channel.
    /// </summary>
    public abstract class AudioService : Service {
        readonly string m_banksPath;
        readonly string m_clipsPath;
        Dictionary<string, Dictionary<string, AudioClip>> m_banks = new Dictionary<string, Dictionary<string, AudioClip>>();
        List<AudioSource> m_channels = new List<AudioSource>();
        GameObject m_audioObject;

        protected AudioService(string banksPath, string clipsPath) {
            m_banksPath = banksPath;
            m_clipsPath = clipsPath;
        }

        public void LoadAudioBank(string bankName) {
            if (m_banks.ContainsKey(bankName)) {
                return;
            }
            TextAsset bankAsset = Resources.Load<TextAsset>(m_banksPath + bankName);
            if (bankAsset == null) {
                Debug.LogErrorFormat("AudioService : no audio bank {0}", bankName);
                return;
            }
            Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
            foreach (object sound in JsonWrapper.ParseJsonFromTextAsset(bankAsset).AsList()) {
                string soundName = sound.AsString();
                clips[soundName] = Resources.Load<AudioClip>(m_clipsPath + bankName + "/" + soundName);
            }
            m_banks.Add(bankName, clips);
        }

        public void UnloadAudioBank(string bankName) {
            m_banks.Remove(bankName);
        }

        /// <summary>
        /// Plays a sound of a loaded bank on the channel's audio source; warns when no loaded bank
        /// has it.
        /// </summary>
        public void Play2DSound(string soundName, int channel = 0) {
            AudioClip clip = FindClip(soundName);
            if (clip == null) {
                Debug.LogWarningFormat("AudioService : {0} is in no loaded audio bank", soundName);
                return;
            }
            GetChannel(channel).PlayOneShot(clip);
        }

        public override void OnUnregister() {
            if (m_audioObject != null) {
                Object.Destroy(m_audioObject);
            }
        }

        AudioClip FindClip(string soundName) {
            foreach (Dictionary<string, AudioClip> bank in m_banks.Values) {
                AudioClip clip;
                if (bank.TryGetValue(soundName, out clip)) {
                    return clip;
                }
            }
            return null;
        }

        AudioSource GetChannel(int channel) {
            if (m_audioObject == null) {
                m_audioObject = new GameObject("AudioService");
                Object.DontDestroyOnLoad(m_audioObject);
                m_channels.Clear();
            }
            while (m_channels.Count <= channel) {
                m_channels.Add(m_audioObject.AddComponent<AudioSource>());
            }
            return m_channels[channel];
        }
    }
}

/*
 * Runs the first scene on Android until the PSDK plugin is ready, then loads the Splash scene
 * while showing load progress; other platforms go straight to Splash. Start localises the button
 * and status text, registers PSDK event handlers and starts InitCoroutine, which waits three
 * seconds before initialising the PSDK. Update polls PsdkService each frame and calls
 * LoadNextScene once the splash is shown and either the PSDK is ready or a restart resume has
 * arrived. LoadNextScene acts only on its first call: it removes the handlers and starts
 * BeginLoad, which drives the slider and percentage text.
 */
namespace Goth
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using TabTale.Plugins.PSDK;
    using CoreFramework;

    public class OBBDownloaderSceneController : MonoBehaviour
    {
        private const string k_keyDefaultLanguage = "English";

        private const float k_anglePerSecond = -450f;

        /// <summary>
        /// Localised strings keyed by the language key built in Start; a lookup that misses falls
        /// back to the English entry.
        /// </summary>
        private static Dictionary<string, string> k_authButtonText = new Dictionary<string, string>()
        {
            {k_keyDefaultLanguage, "Allow Access"},
            {"French", "Autoriser l'accès"},
            {"German", "Zugriff erlauben"},
            {"Italian", "Consenti accesso"},
            {"Spanish", "Dar acceso"},
            {"Portuguese", "Permitir Acesso"},
            {"BrPortuguese", "Permitir acesso"},
            {"Russian", "Разрешить доступ"},
        };

        private static Dictionary<string, string> k_noPermissionText = new Dictionary<string, string>()
        {
            {k_keyDefaultLanguage, "We need access to external storage to save your photos and to download more cool stuff"},
            {"French", "Il nous faut un accès à un stockage extérieur pour télécharger des trucs sympas" },
            {"German", "Wir brauchen Zugriff auf den externen Speicher, um weitere coole Sachen herunterladen zu können"},
            {"Italian", "Dobbiamo accedere alla memoria esterna per scaricare altre cose interessanti"},
            {"Spanish", "Necesitamos acceder al almacenamiento externo para descargar más cosas chulas"},
            {"Portuguese", "Precisamos de ter acesso a armazenamento externo para transferir mais itens giros"},
            {"BrPortuguese", "Precisamos de acesso a armazenamento externo para baixar mais coisas legais"},
            {"Russian", "Требуется доступ к внешнему хранилищу для загрузки разных классных штуковин."},
        };

        private static Dictionary<string, string> k_downloadingText = new Dictionary<string, string>()
        {
            {k_keyDefaultLanguage, "Downloading additional items from Google Play Store"},
            {"French", "Télécharger plus d'éléments depuis Google Play Store"},
            {"German", "Weitere Artikel aus dem Google Play Store herunterladen"},
            {"Italian", "Download di più elementi dal Google Play Store"},
            {"Spanish", "Descargar más artículos de Google Play Store"},
            {"Portuguese", "Fazendo o download de mais itens da Google Play Store"},
            {"BrPortuguese", "O download de itens adicionais a partir do Google Play Store"},
            {"Russian", "Загружаем больше монстрических предметов из Google Play Маркета..."},
        };

        /// <summary>
        /// Stays NONE until InitCoroutine sets OBB; OnAuthorisePressed moves the state only from
        /// NONE to PERMISSION.
        /// </summary>
        private enum State
        {
            NONE = 0,
            PERMISSION,
            OBB,
        }

        private AsyncOperation m_operation;
        [SerializeField]
        private Slider m_slider;
        [SerializeField]
        private Text m_text;
        [SerializeField]
        private GameObject m_authoriseButton;
        [SerializeField]
        private Font m_generalFont;
        [SerializeField]
        private Font m_russianFont;
        /// <summary>
        /// Prevents subscribing to PsdkEventSystem twice and removing handlers that were never
        /// added.
        /// </summary>
        private bool m_registeredEvents = false;
        /// <summary>
        /// Set by a restart resume event; it lets Update move on even while PsdkReady is false.
        /// </summary>
        private bool m_restartReceived = false;
        /// <summary>
        /// Set by the first LoadNextScene call, so the calls Update keeps making each frame start
        /// no second load.
        /// </summary>
        private bool m_transitioning = false;

        private Text m_authText = null;
        private State m_state = State.NONE;
        private string m_currentLanguage;

        void Start()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                LoadNextScene();
                return;
            }

            m_authText = m_authoriseButton.GetComponentInChildren<Text>();

            string language = PreciseLocale.GetLanguage();
            string region = PreciseLocale.GetRegion();
            // Language and region are combined into the single key used to look up the text
            // dictionaries.
            m_currentLanguage = LocalisationLanguages.BuildLanguageKey(language, region);

            m_authText.font = m_generalFont;
            m_text.font = m_generalFont;

            string phrase;
            if (!k_authButtonText.TryGetValue(m_currentLanguage, out phrase))
            {
                phrase = k_authButtonText[k_keyDefaultLanguage];
            }
            m_authText.text = phrase;

            if (!k_downloadingText.TryGetValue(m_currentLanguage, out phrase))
            {
                phrase = k_downloadingText[k_keyDefaultLanguage];
            }
            m_text.text = phrase;

            RegisterEventHandlers();

            m_authoriseButton.SetActive(false);

            StartCoroutine(InitCoroutine());
        }

        IEnumerator BeginLoad(string sceneName)
        {
            // Polls the async load each frame and feeds its progress to the UI; one last update
            // runs after isDone.
            m_operation = SceneManager.LoadSceneAsync(sceneName);
            while (!m_operation.isDone)
            {
                UpdateProgressUI(m_operation.progress);
                yield return null;
            }

            UpdateProgressUI(m_operation.progress);
            m_operation = null;
        }

        void UpdateProgressUI(float progress)
        {
            m_slider.value = progress;
            // Truncates to whole percent: a progress of 0.905 shows 90%.
            m_text.text = ((int)(progress * 100f)).ToString() + "%";
        }

        void Update()
        {
            // Checked every frame; the m_transitioning flag in LoadNextScene makes repeated calls
            // start only one load.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (MonoSingleton<PsdkService>.Instance.SplashShown)
                {
                    if (MonoSingleton<PsdkService>.Instance.PsdkReady || m_restartReceived)
                    {
                        LoadNextScene();
                    }
                }
            }
        }

        public void OnAuthorisePressed()
        {
            if (m_state == State.NONE)
            {
                m_state = State.PERMISSION;
                m_authoriseButton.SetActive(false);
            }
        }

        IEnumerator InitCoroutine()
        {
            m_state = State.OBB;

            string phrase;
            if (!k_downloadingText.TryGetValue(m_currentLanguage, out phrase))
            {
                phrase = k_downloadingText[k_keyDefaultLanguage];
            }
            m_text.text = phrase;
            // Waits before PSDK initialisation; a false return is only logged, which leaves Update
            // waiting on PsdkReady or a restart.
            yield return new WaitForSeconds(3);
            if (!MonoSingleton<PsdkService>.Instance.Initialise())
            {
                Debug.LogError("Unable to initialise the PSDK");
            }
        }

        void OnPsdkReady()
        {
            Debug.LogWarning("OBBDownloaderSceneController : OnPsdkReady");
        }

        void OnSplashRemoved()
        {
            Debug.LogWarning("OBBDownloaderSceneController : OnSplashRemoved");
        }

        void OnPsdkResume(AppLifeCycleResumeState resumeState)
        {
            Debug.LogWarningFormat("OBBDownloaderSceneController : OnPsdkResume - {0}", resumeState.ToString());
            // AppIsReady is called for every resume state; only ALCRS_RESTART_APP changes this
            // object's state.
            PSDKMgr.Instance.AppIsReady();

            switch (resumeState)
            {
                case AppLifeCycleResumeState.ALCRS_NONE:
                case AppLifeCycleResumeState.ALCRS_RESUME:
                case AppLifeCycleResumeState.ALCRS_NEW_SESSION:
                    break;
                case AppLifeCycleResumeState.ALCRS_RESTART_APP:
                    m_restartReceived = true;
                    break;
            }
        }

        void LoadNextScene()
        {
            if (!m_transitioning)
            {
                // Handlers are removed before the Splash load, which replaces this scene.
                DeregisterEventHandlers();
                m_transitioning = true;
                StartCoroutine(BeginLoad("Splash"));
            }
        }

        void RegisterEventHandlers()
        {
            if (!m_registeredEvents)
            {
                m_registeredEvents = true;
                PsdkEventSystem.Instance.onSplashRemoved += OnSplashRemoved;
                PsdkEventSystem.Instance.onPsdkReady += OnPsdkReady;
                PsdkEventSystem.Instance.onResumeEvent += OnPsdkResume;
            }
        }

        void DeregisterEventHandlers()
        {
            if (m_registeredEvents)
            {
                m_registeredEvents = false;
                PsdkEventSystem.Instance.onSplashRemoved -= OnSplashRemoved;
                PsdkEventSystem.Instance.onPsdkReady -= OnPsdkReady;
                PsdkEventSystem.Instance.onResumeEvent -= OnPsdkResume;
            }
        }
    }
}

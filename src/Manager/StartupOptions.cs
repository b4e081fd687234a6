/*
 * Keeps a single persistent start-screen object. Awake destroys every other StartupOptions object,
 * runs the shared slide-in, survives scene loads and records the scene it started in. The object
 * destroys itself once a different scene loads, and Return or Space advances to nextScene.
 */
using UnityEngine;

namespace Manager {
    namespace StartupMenu {
        public class StartupOptions : StartupTransition {
            string startupScene;

            public override void Awake() {
                StartupOptions[] allSOs = FindObjectsOfType<StartupOptions>();
                for (int i = 0; i < allSOs.Length; i++) {
                    if (allSOs[i] != this) {
                        Destroy(allSOs[i].gameObject);
                    }
                }

                base.Awake();
                DontDestroyOnLoad(gameObject);
                startupScene = Application.loadedLevelName;
                HQ.ApplyStartupScreenSize();
            }
            private void OnLevelWasLoaded() {
                if (Application.loadedLevelName != startupScene) {
                    Destroy(gameObject);
                }
            }

            private void Update() {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) {
                    GotoNextScene();
                }
            }
        }
    }
}

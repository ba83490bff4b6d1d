/*
 * Loading scene that collects garbage, shows a random translated hint and loads the scene named in
 * the static Level asynchronously. Level buttons set Level before loading this scene.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Slender
{
    public class LevelLoader : MonoBehaviour
    {
        public UILabel Label;
        AsyncOperation asyncLoader;

        /// <summary>
        /// Translation keys, one of which is picked at random. Random.Range with ints excludes the
        /// upper bound, so every index is valid.
        /// </summary>
        string[] Text = new string[] { 
"Hint_TakeKeys",															
"Hint_TakeAids",																
"Hint_SearchBox",																
"Hint_SeeNoiseRun",											
"Hint_CantStop",																
"Hint_BoastCollection",
"Hint_DiscoverMystery",
"Hint_CanSave",
"Hint_Only20",
"Hint_8bit",
"Hint_AidOnce",
"Hint_WantContinue",
"Hint_TryPrev",														
        };

        public static string Level = null;

        void Start()
        {
            System.GC.Collect();

            Label.text = TranslationManager.Instance.GetTranslation(Text[Random.Range(0, Text.Length)]);

            // Nothing loads when Level is null.
            if (Level != null)
                StartCoroutine(LoadLevel(Level));
        }

        IEnumerator LoadLevel(string level)
        {
            yield return Application.LoadLevelAsync(Level);
        }

        void SetFinished(bool ad_shown)
        {
            if (asyncLoader != null)
                asyncLoader.allowSceneActivation = true;
        }

        void OnDestroy()
        {

        }
    }
}

/*
 * Fills its label with the translation for Parameter when enabled, and again in Start once the
 * manager is initialized, replacing any error text set earlier.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TranslationLabel : MonoBehaviour
{
    public string Parameter;

    private void OnEnable()
    {
        GetComponent<UILabel>().text = TranslationManager.Instance.GetTranslation(Parameter);
    }

    IEnumerator Start()
    {
        while (!TranslationManager.Initialized)
        {
            yield return null;
        }
        GetComponent<UILabel>().text = TranslationManager.Instance.GetTranslation(Parameter);
    }
}

/*
 * Looks up display text in an XML table for the chosen language. Initialize picks the language,
 * parses the XML asset and sets a static flag. GetTranslation finds the root child with an
 * attribute equal to the key, then that element's child whose attribute equals the language name,
 * with English as the fallback. Failures return error strings instead of throwing.
 */
using System.Xml;
using System.Linq;
using UnityEngine;

public class TranslationManager : MonoBehaviour
{

    /// <summary>
    /// The constructor stores this object as Instance, so the last instance created is the one
    /// other code uses.
    /// </summary>
    public TranslationManager()
    {
        Instance = this;
    }

    public static TranslationManager Instance { get; private set; }
    public bool DebugTranslation;
    public SystemLanguage DebugLanguage = SystemLanguage.English;
    public bool ShowErrors = false;
    public TextAsset XmlFile;
    /// <summary>
    /// Language, table and flag are static, so every instance shares them.
    /// </summary>
    private static SystemLanguage _language;
    private static bool _initialized;
    private static XmlDocument _translationXml;

    public SystemLanguage language { get { return _language; } }

    public static bool Initialized
    {
        get { return _initialized; }
    }

    public string GetTranslation(string parameter)
    {
        if (!_initialized)
        {
            if (ShowErrors)
            {
                Debug.LogError("Transator is not initialized");
            }
            return "Err:NotInitialized";
        }
        // Any attribute's value is matched, not one named attribute, and the first matching
        // element is used; a key "start" finds an element with any attribute equal to "start".
        var nodes = _translationXml.DocumentElement.ChildNodes.OfType<XmlElement>().SelectMany(node => node.Attributes.Cast<XmlAttribute>(), (node, attr) => new { node, attr }).Where(a => a.attr.Value == parameter).Select(a => a.node).ToArray();
        if(nodes.Length==0){
            if (ShowErrors)
            {
                Debug.LogError("Parameter " + parameter + " not found");
            }
            return "Err:NoTranslationFound";
        }
        var translations =
            nodes[0].ChildNodes.OfType<XmlElement>()
                .SelectMany(node => node.Attributes.Cast<XmlAttribute>(), (node, attr) => new {node, attr})
                .Where(a => a.attr.Value == _language.ToString())
                .Select(a => a.node).ToArray();
        if (translations.Length == 0)
        {
            if (ShowErrors)
            {
                Debug.LogError("Translation for " + parameter + " not found. Using english");
            }
            translations =
            nodes[0].ChildNodes.OfType<XmlElement>()
                .SelectMany(node => node.Attributes.Cast<XmlAttribute>(), (node, attr) => new {node, attr})
                .Where(a => a.attr.Value == "English")
                .Select(a => a.node).ToArray();
        }
        if (translations.Length != 0)
        {
            return translations[0].InnerText;
        }
        if (ShowErrors)
        {
            Debug.LogError("No translation found for " + parameter);  
        }
        return "Err:NoTranslationFound";
    }

    public void Initialize()
    {
        // The debug language applies only in the editor; builds use the system language.
        _language = DebugTranslation && Application.isEditor ? DebugLanguage : Application.systemLanguage;

        _translationXml = new XmlDocument();
        _translationXml.LoadXml(XmlFile.text);
        _initialized = true;
        Debug.Log("Translation initialized. Debug: "+DebugTranslation + ". Language: "+_language);
    }

}

/*
 * Sends GET and form POST requests and reports the response text or error to a callback. Requests
 * run as coroutines on a hidden object that is created on first use and kept across scene loads.
 * Each method comes in two forms. One takes a string-only callback, which gets the error text in
 * place of the body. The other takes a flag-and-string callback that tells the two apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkRequestHelper : MonoBehaviour {
    private static NetworkRequestHelper _instance;
    /// <summary>
    /// Creates the host object lazily; DontDestroyOnLoad keeps running requests alive when scenes
    /// change.
    /// </summary>
    public static NetworkRequestHelper Instance {
        get {
            if (_instance == null) {
                var go = new GameObject("_RequestHelper");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<NetworkRequestHelper>();
            }

            return _instance;
        }
    }

    public static void Post(string url, Dictionary<string, string> parameters, Action<string> onComplete) {
        var form = new WWWForm();

        foreach (var pair in parameters) {
            form.AddField(pair.Key, pair.Value);
        }

        var www = new WWW(url, form);

        Instance.StartCoroutine(WaitForComplete(www, onComplete));
    }

    public static void Post(string url, Dictionary<string, string> parameters, Action<bool, string> onComplete) {
        var form = new WWWForm();

        foreach (var pair in parameters) {
            form.AddField(pair.Key, pair.Value);
        }

        var www = new WWW(url, form);

        Instance.StartCoroutine(WaitForComplete(www, onComplete));
    }

    public static void Get(string url, Action<string> onComplete) {
        var www = new WWW(url);

        Instance.StartCoroutine(WaitForComplete(www, onComplete));
    }

    private static System.Collections.IEnumerator WaitForComplete(WWW www, Action<string> onComplete) {
        while(!www.isDone) {
            yield return null;
        }

        if(!string.IsNullOrEmpty(www.error)){
            Debug.Log(www.error);
            if (onComplete != null) onComplete(www.error);
        }
        else if (onComplete != null) {
            // Strips every U+FEFF byte order mark character from the text before it reaches the
            // callback.
            var result = www.text.Replace('\uFEFF'.ToString(), string.Empty);
            onComplete(result);
        }
    }

    public static void Get(string url, Action<bool, string> onComplete) {
        var www = new WWW(url);

        Instance.StartCoroutine(WaitForComplete(www, onComplete));
    }

    private static System.Collections.IEnumerator WaitForComplete(WWW www, Action<bool, string> onComplete) {
        while (!www.isDone) {
            yield return null;
        }

        if(!string.IsNullOrEmpty(www.error)){
            // An error gives false with the error text, a success gives true with the cleaned
            // body, and a null callback is skipped.
            if (onComplete != null) onComplete(false, www.error);
        }
        else if (onComplete != null) {
            var result = www.text.Replace('\uFEFF'.ToString(), string.Empty);
            onComplete(true, result);
        }
    }
}

/*
 * Keeps a rolling in-memory list of log messages behind a lazily created singleton. The first
 * access to Instance builds a "Logger" GameObject marked DontDestroyOnLoad, so the same component
 * and its messages survive scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour 
{
    List<String> _messages = new List<string>();


    private int _width = 500;
    private int _height = 500;
    private int _maxMessages = 25;

    private Logger() { }

    private static Logger instance = null;
    public static Logger Instance
    {
        get
        {
            if (instance != null)
                return instance;

            instance = new GameObject("Logger").AddComponent<Logger>();

            DontDestroyOnLoad(instance.gameObject);
            return instance;
        }
    }

    /// <summary>
    /// Holds at most 25 messages: the 26th call to Log drops the oldest entry at index 0.
    /// </summary>
    public void Log(string message)
    {
        _messages.Add(message);
        if (_messages.Count > _maxMessages)
        {
            _messages.RemoveAt(0);
        }
    }

    public void Clear()
    {
        _messages = new List<string>();
    }
}

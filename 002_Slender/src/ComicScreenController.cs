/*
 * Base for comic panels that show or hide and then call an optional callback.
 */
using System;
using UnityEngine;

public abstract class ComicScreenController : MonoBehaviour
{
    public abstract void Show(Action onFinish = null);
    public abstract void Hide(Action onFinish = null);
}

/*
 * Copies the public Color field into the attached UIWidget every frame, so animating the field
 * recolors the widget.
 */
using UnityEngine;

public class MecanimUIWidgetColorWrapper : MonoBehaviour {

    public Color Color;

    UIWidget widget;

    void Awake()
    {
        widget = GetComponent<UIWidget>();
    }

    void Update()
    {
        widget.color = Color;
    }
}

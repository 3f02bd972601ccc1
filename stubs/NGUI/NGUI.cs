// Stand-in for NGUI's UILabel and UITexture: behaviours that keep their state; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UITexture : MonoBehaviour { }

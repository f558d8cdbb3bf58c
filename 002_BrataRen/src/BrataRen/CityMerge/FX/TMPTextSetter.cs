/*
 * Sets the text shown by a TextMeshPro component assigned in the inspector.
 */
using BrataRen.CityMerge.Logging;
using UnityEngine;
using TMPro;

namespace BrataRen.CityMerge.FX
{
    public class TMPTextSetter : MonoBehaviour
    {
        public TextMeshPro text;

        public void SetText(string fxText)
        {
            text.text = fxText;
        }
    }
}

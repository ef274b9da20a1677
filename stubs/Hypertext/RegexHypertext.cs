// Stand-in for Hypertext's RegexHypertext: a Text whose parts matching a pattern would be links; nothing is drawn and nothing clicks them.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hypertext
{
    public class RegexHypertext : Text
    {
        /// <summary>Would draw each match of pattern in color as a link calling onClick; no click can reach a link here.</summary>
        public void OnClick(string pattern, Color color, Action<string> onClick) { }
    }
}

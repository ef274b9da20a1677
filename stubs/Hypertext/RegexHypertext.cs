// Stand-in for Hypertext's RegexHypertext: a Text whose parts matching a pattern are links; a click on the text calls back with the link.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Hypertext
{
    public class RegexHypertext : Text, IPointerClickHandler
    {
        readonly List<(Regex pattern, Action<string> onClick)> links = new List<(Regex, Action<string>)>();

        /// <summary>Marks each match of pattern as a link (drawn in color, but nothing is drawn); clicking it calls onClick with the matched text.</summary>
        public void OnClick(string pattern, Color color, Action<string> onClick) => links.Add((new Regex(pattern), onClick));

        /// <summary>Nothing is drawn, so no glyph can be hit: a click goes to the first link in the text.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (var link in links)
            {
                var match = link.pattern.Match(text ?? "");
                if (match.Success) { link.onClick?.Invoke(match.Value); return; }
            }
        }
    }
}

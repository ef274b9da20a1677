/*
 * ExportString returns immediately and ignores its argument, so calling it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class ClipBoard
    {
        public static void ExportString(string exportData)
        {
            //NOTE:コピー機能を削除しました。 16APR2021
            return;
        }
    }
}

/*
 * Caches fonts loaded from Resources by name, so each name is loaded at most once. A load that
 * finds nothing stores null, which later calls then return.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TalroTix;

namespace EllaVik
{
    /// <summary>
    /// 使用するフォントを統括管理
    /// </summary>
    public class FontManagement
    {
        static Dictionary<string, Font> s_fontDic = new Dictionary<string, Font>();

        public static Font GetFont(string fontName)
        {
            if (!s_fontDic.ContainsKey(fontName))
            {
                // Resources.Load returns null when no Font is at that path.
                s_fontDic.Add(fontName, Resources.Load<Font>(fontName));
            }
            return s_fontDic[fontName];
        }
    }
}
